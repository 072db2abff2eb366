/*
 * Sets up the main window with a view model that receives the window and serves as its binding
 * source, and offers a static way to show modal messages over the app's main window.
 */
using System.Windows;

namespace BelraLix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindowViewModel ViewModel { get; private set;}
        public MainWindow()
        {
            InitializeComponent();
            ViewModel = new MainWindowViewModel(this);
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// 在主窗体上弹出提示消息
        /// </summary>
        public static void ShowMessage(string message)
        {
            // Owner ties the dialog to the app's current main window, and ShowDialog blocks until
            // it closes.
            new BelraLix.ShowMessage(message) { Owner = App.CurrentMainWindow }.ShowDialog();
        }
    }
}
