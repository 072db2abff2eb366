/*
 * Writes every exception that reaches the WPF dispatcher unhandled to the log and marks it
 * handled, so the application keeps running.
 */
using System.Windows;

namespace AutoProgram
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Logs.LogWrite(e.Exception);
            e.Handled = true;
        }
    }
}
