/*
 * A command button whose look is switched by ButtonStyle. Its inner button's clicks are re-raised
 * as the bubbling Clicked routed event, with this control as the source. Setting ButtonStyle
 * resizes the inner button and shows or hides the background image, icon and text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelraLix
{
    /// <summary>
    /// 设备按钮的外观
    /// </summary>
    public enum ButtonStyle
    {
        图片,
        大图片,
        无背景图片,
        文本
    }

    /// <summary>
    /// 设备窗口的命令按钮：CommandValue 是它发送的命令值，点击时引发 Clicked。
    /// </summary>
    public partial class DeviceButtonControl : UserControl
    {
        /// <summary>
        /// Because the event bubbles, a parent element can handle Clicked for every button inside
        /// it, and e.Source names the button that was clicked.
        /// </summary>
        public static readonly RoutedEvent ClickedEvent = EventManager.RegisterRoutedEvent(
            "Clicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DeviceButtonControl));

        private ButtonStyle _ButtonStyle;

        public DeviceButtonControl()
        {
            InitializeComponent();
            // The constructor applies 图片, so a new button starts at 48x48 with the background
            // image shown.
            ButtonStyle = ButtonStyle.图片;
        }

        public event RoutedEventHandler Clicked
        {
            add { AddHandler(ClickedEvent, value); }
            remove { RemoveHandler(ClickedEvent, value); }
        }

        /// <summary>
        /// The command value the window looks up in the device's commands.
        /// </summary>
        public string CommandValue { get; set; }

        public string Text
        {
            get { return tbText.Text; }
            set { tbText.Text = value; }
        }

        /// <summary>
        /// 图片 48x48 and 大图片 96x96 over the background image, 无背景图片 the image alone,
        /// 文本 the text alone.
        /// </summary>
        public ButtonStyle ButtonStyle
        {
            get { return _ButtonStyle; }
            set
            {
                _ButtonStyle = value;
                bool text = value == ButtonStyle.文本;
                bool background = value == ButtonStyle.图片 || value == ButtonStyle.大图片;
                // NaN is Auto in WPF layout, so 无背景图片 and 文本 size the button to its content.
                double size = value == ButtonStyle.大图片 ? 96 : value == ButtonStyle.图片 ? 48 : double.NaN;
                button.Width = size;
                button.Height = size;
                // For 图片, 大图片 and 文本, clearing the local values restores the button's styled
                // background and border. 无背景图片 sets them to transparent and zero.
                if (background || text)
                {
                    button.ClearValue(BackgroundProperty);
                    button.ClearValue(BorderThicknessProperty);
                }
                else
                {
                    button.Background = Brushes.Transparent;
                    button.BorderThickness = new Thickness(0);
                }
                imgBackground.Visibility = background ? Visibility.Visible : Visibility.Collapsed;
                imgIcon.Visibility = text ? Visibility.Collapsed : Visibility.Visible;
                tbText.Visibility = text ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void SetBackgroudImage(ImageSource image)
        {
            imgBackground.Source = image;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickedEvent, this));
        }
    }
}
