/*
 * Login contract: exposes a WPF window and decides whether the main window may open.
 */
using System.Windows;

namespace SystemFramework
{
    public interface ILogin
    {
        Window GetLoginWindow { get;}

        bool IsCanShowMainWindow();
    }
}
