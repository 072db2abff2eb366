/*
 * Contract exposing the WPF window that Run shows once login allows it.
 */
using System.Windows;

namespace SystemFramework
{
    public interface IMainWindow
    {
        Window GetMainWindow { get;  }
      
    }
}
