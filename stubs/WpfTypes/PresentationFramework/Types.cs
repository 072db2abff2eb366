// Stand-in for WPF's PresentationFramework under Mono, which has no WPF: only the type shells that
// let the program's logic classes load in the tests (App derives from Application). Nothing here
// draws or runs a window.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Application
    {
        // Commun's MessageDic reads resources through these; no application runs under the tests.
        public static Application Current { get { return null; } }

        public object TryFindResource(object resourceKey) { return null; }
    }

    // App.CurrentMainWindow's type.
    public class Window
    {
    }
}
