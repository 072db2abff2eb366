// Stand-in for WPF's PresentationCore under Mono, which has no WPF: only the type shells that let
// the program's data and logic classes load in the tests. Nothing here draws or runs a window.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
