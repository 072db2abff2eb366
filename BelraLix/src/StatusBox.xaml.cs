/*
 * Shows a draggable window with the given title and text; the private parameterless constructor
 * means callers must always supply both.
 */
using System.Windows;
using System.Windows.Input;

namespace BelraLix
{
    /// <summary>
    /// StatusBox.xaml 的交互逻辑
    /// </summary>
    public partial class StatusBox : Window
    {
        private StatusBox()
        {
            InitializeComponent();
        }

        public StatusBox(string title, string content) : this()
        {
            this.Title = title;
            tbContent.Text = content;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
