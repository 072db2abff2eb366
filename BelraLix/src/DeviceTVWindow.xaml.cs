/*
 * Shows a control panel for one device and sends that device's commands when its buttons are
 * pressed. The constructor styles ten fixed buttons, routes all of them to one click handler, and
 * adds a text button for each listed command whose type value is not "1" to "10". A click looks up
 * the command matching the button's CommandValue, builds the message with CommandHelper, and sends
 * it through CommonHelper. The reply is handled on the UI thread and may update the device's
 * State. A window hook answers edge hit tests so the window can be resized, and mouse handlers
 * drag and close it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Data;
using Commun;
namespace BelraLix
{

    /// <summary>
    /// DeviceTVWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceTVWindow : Window
    {
        /// <summary>
        /// Windows message id for the non-client hit test, the only message WndProc reacts to.
        /// </summary>
        const int WM_NCHITTEST = 0x0084;

        /// <summary>
        /// Replaced by the entity passed to the second constructor; the parameterless constructor
        /// keeps this default.
        /// </summary>
        private DeviceEntity _deviceEntity = new DeviceEntity();
        private CommonHelper commonHelper = CommonHelper.Create();
        public DeviceTVWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Command type values excluded from dynamic button creation; filled in the constructor
        /// before the command loop reads it.
        /// </summary>
        private List<String> _ExistsCommandValue = new List<String>();
        public DeviceTVWindow(DeviceEntity deviceEntity)
        {
            InitializeComponent();
            _deviceEntity = deviceEntity;
            btnCommand8.ButtonStyle = ButtonStyle.图片;
            btnCommand9.ButtonStyle = ButtonStyle.大图片;
            btnCommand9.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand9.imgIcon.Width = 84;
            btnCommand9.imgIcon.Height = 84;
            btnCommand5.SetBackgroudImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("/Image/bj/a19.png", UriKind.Relative)));
            btnCommand5.ButtonStyle = ButtonStyle.大图片;
            btnCommand1.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand4.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand3.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand2.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand6.ButtonStyle = ButtonStyle.图片;
            btnCommand7.ButtonStyle = ButtonStyle.图片;
            btnCommand10.ButtonStyle = ButtonStyle.图片;
            // Every button, fixed or dynamic, shares btnCommand_Clicked, which tells them apart
            // only by their CommandValue.
            btnCommand1.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand2.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand3.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand4.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand5.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand6.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand7.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand8.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand9.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand10.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            _ExistsCommandValue.Add("1");
            _ExistsCommandValue.Add("2");
            _ExistsCommandValue.Add("3");
            _ExistsCommandValue.Add("4");
            _ExistsCommandValue.Add("5");
            _ExistsCommandValue.Add("6");
            _ExistsCommandValue.Add("7");
            _ExistsCommandValue.Add("8");
            _ExistsCommandValue.Add("9");
            _ExistsCommandValue.Add("10");
            foreach (var commandEntity in deviceEntity.CommandList)
            {
                // FirstOrDefault gives null when the value is not in the list, so a command with
                // value "11" gets a new text button while one with value "3" is skipped.
                if (_ExistsCommandValue.FirstOrDefault(ss => ss == commandEntity.CommandTypeValue) == null)
                {
                    DeviceButtonControl button = new DeviceButtonControl();
                    button.CommandValue = commandEntity.CommandTypeValue;
                    button.Text = commandEntity.CommandDisplayName;
                    button.ButtonStyle = ButtonStyle.文本;
                    button.Margin = new Thickness(2, 0, 2, 0);
                    button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    button.Clicked += new RoutedEventHandler(btnCommand_Clicked);

                    // Buttons are appended in CommandList order, so the panel shows them in the
                    // same order as the list.
                    wpCommand.Children.Add(button);
                }
            }
        }

        void btnCommand_Clicked(object sender, RoutedEventArgs e)
        {
            DeviceButtonControl button = sender as DeviceButtonControl;
            if (button == null)
            {
                return;
            }
            // The first command whose type value equals the button's CommandValue is used; if none
            // matches, cmd is null and ExcuteCommand returns without sending.
            var cmd = _deviceEntity.CommandList.FirstOrDefault(ss => ss.CommandTypeValue == button.CommandValue);
            ExcuteCommand(cmd);
        }

        void ExcuteCommand(CommandEntity cmd)
        {
            if (cmd == null)
            {
                return;
            }
            // Only message building and the send call are guarded here; anything thrown later
            // inside the completion callback is outside this try.
            try
            {
                string msg = CommandHelper.GenerateDeviceCommandString(_deviceEntity, cmd);
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                // A reply that comes back with an Error is dropped with no message and no state
                // change.
                args.Completed += (sae) =>
                {
                    if (sae.Error == null)
                    {
                        // The reply is handed to the window's Dispatcher, so the state change runs
                        // on the UI thread.
                        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                        {
                            var receipt = sae.Data.ToString();
                            string showMessage = string.Format(App.Resource("Exec") + " {0}-{1}-{2}" + App.Resource("Command") + ",{3}。",
                             this._deviceEntity.AreaName, this._deviceEntity.DeviceName, cmd.CommandDisplayName,
                             CommandHelper2.ReceiptMessageConverter(receipt));
                            // The converted receipt is compared with the "MessageDic1" resource,
                            // ignoring case; only on a match does the device's State take this
                            // command's type value.
                            if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(receipt), StringComparison.OrdinalIgnoreCase))
                            {
                                this._deviceEntity.State = cmd.CommandTypeValue;
                            }
                        }));
                    }
                };
                commonHelper.SendAsync(msg, args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The HwndSource exists only once the native window has been created, which is why the
            // hook is added here and not in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_NCHITTEST)
            {
                // lParam holds the cursor's screen position, with x in the low 16 bits and y in
                // the high 16 bits.
                int x = GET_X_LPARAM(lParam.ToInt32());
                int y = GET_Y_LPARAM(lParam.ToInt32());

                // Any x less than 4 units right of Left counts as the left edge, so this check
                // runs before the right, top and bottom checks.
                double v = x - Left;
                if (v < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTLEFT);
                }
                // Math.Abs accepts x within 4 units on either side of Left + Width; for example
                // Left 100, Width 300 and x 398 gives v = -2, which returns HTRIGHT.
                v = x - Left - this.Width;
                if (Math.Abs(v) < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTRIGHT);
                }
                v = y - Top;
                if (v < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTTOP);
                }
                v = y - Top - this.Height;
                if (Math.Abs(v) < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTBOTTOM);
                }
            }
            // Setting handled = true in the branches above tells WPF not to process the message
            // further; here handled stays false and default processing decides the hit.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Keeps the low 16 bits; for lParam 0x00C80064 this gives 100.
        /// </summary>
        public static int GET_X_LPARAM(int lParam)
        {
            return lParam & 0xFFFF;
        }
        /// <summary>
        /// Shifts out the low 16 bits; for lParam 0x00C80064 this gives 200.
        /// </summary>
        public static int GET_Y_LPARAM(int lParam)
        {
            return lParam >> 16;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer down, and the empty catch
                // swallows that exception.
                DragMove();
            }
            catch { }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Hit test the border of window. <msdn>Hit-Testing in the Non-Client Area</msdn>
        /// </summary>
        public enum HitTest
        {
            /// <summary>
            /// WndProc returns only HTLEFT, HTRIGHT, HTTOP and HTBOTTOM from this list.
            /// </summary>
            HTERROR = (-2),
            HTTRANSPARENT = (-1),
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            /// <summary>
            /// HTSIZE, HTREDUCE, HTZOOM, HTSIZEFIRST and HTSIZELAST are aliases that share their
            /// value with the member they name.
            /// </summary>
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTMAXBUTTON = 9,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTREDUCE = HTMINBUTTON,
            HTZOOM = HTMAXBUTTON,
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21,
        }
    }
}
