// Stand-in for WPF's PresentationFramework under Mono, which has no WPF: only the type shells that
// let the program's logic classes load in the tests (App derives from Application). Nothing here
// draws or runs a window.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Application
    {
    }
}
