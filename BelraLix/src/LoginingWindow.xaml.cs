/*
 * Shows a modal wait window whose Cancel button sets IsCanceled and closes it. Login2 checks that
 * flag before acting on a reply.
 */
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;
namespace BelraLix
{
    /// <summary>
    /// LoginingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginingWindow : Window
    {
        public bool IsCanceled = false;

        public LoginingWindow()
        {
            InitializeComponent();
            this.IsCanceled = false;
        }
        void Button_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close, so a reply arriving later sees it.
            this.IsCanceled = true;
            this.Close();
        }
    }
}
