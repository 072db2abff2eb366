/*
 * A borderless confirmation dialog whose Message property reads and writes the text block
 * directly. OK and Cancel close the window with DialogResult set to true or false, so a caller
 * using ShowDialog gets the choice back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraLix
{
    /// <summary>
    /// ShowMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMessage : Window
    {
        /// <summary>
        /// 要显示的消息
        /// </summary>
        public string Message
        {
            get
            {
                return this.messageTb.Text;
            }
            set
            {
                this.messageTb.Text = value;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ShowMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Message">要显示的消息</param>
        public ShowMessage(string Message)
        {
            // The component must be initialized before the Message setter runs, since the setter
            // writes to messageTb.
            InitializeComponent();
            this.Message = Message;
        }

        /// <summary>
        /// 确定按钮点击
        /// </summary>
        private void ClickOkEvent(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 取消按钮点击
        /// </summary>
        private void ClickCancelEvent(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// 获取点击位置，窗口任意位置都可拖动
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other mouse buttons are ignored
            // here.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
