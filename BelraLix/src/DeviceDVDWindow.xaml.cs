/*
 * Shows a device window with thirteen fixed command buttons plus one text button for each extra
 * command the device entity lists, and sends the chosen command to the device. Every button click
 * goes through one shared handler, which looks up the CommandEntity by the button's CommandValue
 * and passes it to ExcuteCommand. ExcuteCommand builds the command string, sends it asynchronously
 * through CommonHelper, and updates the entity's State on the UI thread when the converted reply
 * matches a resource message. The borderless window is dragged with the mouse, and a WndProc hook
 * answers WM_NCHITTEST so its four edges work as resize borders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;
using System.Windows.Interop;

namespace BelraLix
{
    /// <summary>
    /// DVD设备窗口
    /// </summary>
    public partial class DeviceDVDWindow : Window
    {

        /// <summary>
        /// WM_NCHITTEST 信息
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;

        /// <summary>
        /// hittest 给windows系统
        /// </summary>
        public enum HitTest : int
        {
            /// <summary>
            /// 错误指令
            /// </summary>
            HTERROR = -2,
            /// <summary>
            /// These values follow the Win32 hit-test codes; WndProc only returns HTLEFT, HTRIGHT,
            /// HTTOP and HTBOTTOM.
            /// </summary>
            HTTRANSPARENT = -1,
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            /// <summary>
            /// 菜单命令
            /// </summary>
            HTMENU = 5,
            /// <summary>
            /// 水平滚动条
            /// </summary>
            HTHSCROLL = 6,
            /// <summary>
            /// 垂直滚动条
            /// </summary>
            HTVSCROLL = 7,
            /// <summary>
            /// 最小化按钮
            /// </summary>
            HTMINBUTTON = 8,
            HTREDUCE = HTMINBUTTON,
            /// <summary>
            /// 最大化按钮
            /// </summary>
            HTMAXBUTTON = 9,
            HTZOOM = HTMAXBUTTON,
            /// <summary>
            /// 左方，边界上，可以进行拖放
            /// </summary>
            HTLEFT = 10,
            /// <summary>
            /// 右方
            /// </summary>
            HTRIGHT = 11,
            /// <summary>
            /// 上方
            /// </summary>
            HTTOP = 12,
            /// <summary>
            /// 上方左边个角落，可拖放
            /// </summary>
            HTTOPLEFT = 13,
            /// <summary>
            /// 上方右方的边界，可拖放
            /// </summary>
            HTTOPRIGHT = 14,
            /// <summary>
            /// 下方
            /// </summary>
            HTBOTTOM = 15,
            /// <summary>
            /// 下左方，可拖放
            /// </summary>
            HTBOTTOMLEFT = 16,
            /// <summary>
            /// 右下方，可拖放
            /// </summary>
            HTBOTTOMRIGHT = 17,
            /// <summary>
            /// HTSIZEFIRST and HTSIZELAST are aliases that mark the range of edge and corner codes,
            /// 10 to 17.
            /// </summary>
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTBORDER = 18,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21
        }
        #region  =======字段=======
        /// <summary>
        /// 设备实体
        /// </summary>
        private DeviceEntity _deviceEntity = new DeviceEntity();
        /// <summary>
        /// 通用帮助类
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();
        /// <summary>
        /// 存在的命令
        /// </summary>
        private List<string> _ExistsCommandValue = new List<string>();
        #endregion
        /// <summary>
        /// 构造方法
        /// </summary>
        public DeviceDVDWindow()
        {
            // This constructor keeps the default empty DeviceEntity; it wires no Clicked handlers
            // and adds no extra buttons here.
            InitializeComponent();
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="deviceEntity">设备实体</param>
        public DeviceDVDWindow(DeviceEntity deviceEntity)
        {
            InitializeComponent();
            // The entity is kept for the click handler and the send callback, which both read it
            // later.
            _deviceEntity = deviceEntity;
            btnCommand1.ButtonStyle = ButtonStyle.图片;
            btnCommand2.SetBackgroudImage(new System.Windows.Media.Imaging.BitmapImage(new Uri("/Image/bj/a19.png", UriKind.Relative)));
            btnCommand2.ButtonStyle = ButtonStyle.大图片;
            btnCommand3.ButtonStyle = ButtonStyle.图片;
            btnCommand4.ButtonStyle = ButtonStyle.大图片;
            btnCommand4.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand4.imgIcon.Width = 84;
            btnCommand4.imgIcon.Height = 84;
            btnCommand5.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand6.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand7.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand8.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand9.ButtonStyle = ButtonStyle.图片;
            btnCommand10.ButtonStyle = ButtonStyle.图片;
            btnCommand11.ButtonStyle = ButtonStyle.图片;
            btnCommand12.ButtonStyle = ButtonStyle.图片;
            btnCommand13.ButtonStyle = ButtonStyle.图片;
            // All fixed buttons share one handler, which tells them apart only by each button's
            // CommandValue.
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
            btnCommand11.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand12.Clicked += new RoutedEventHandler(btnCommand_Clicked);
            btnCommand13.Clicked += new RoutedEventHandler(btnCommand_Clicked);

            //默认存在
            _ExistsCommandValue.Add("1");//开关
            _ExistsCommandValue.Add("2");//暂停
            _ExistsCommandValue.Add("3");//连续
            _ExistsCommandValue.Add("4");//单曲
            _ExistsCommandValue.Add("5");//停止
            _ExistsCommandValue.Add("6");//上一个
            _ExistsCommandValue.Add("7");//下一个
            _ExistsCommandValue.Add("8");//随机
            _ExistsCommandValue.Add("9");//快退
            _ExistsCommandValue.Add("10");//快进
            _ExistsCommandValue.Add("11");//菜单
            _ExistsCommandValue.Add("12");//音量+
            _ExistsCommandValue.Add("13");//音量-
            DeviceButtonControl deviceButtonControl;
            // Only commands whose value is not one of "1" to "13" get a new text button; with
            // values "2" and "14", just "14" gets one. The list is never extended, so a value
            // listed twice gets two buttons.
            foreach (var item in _deviceEntity.CommandList)
            {
                //存在则不用添加
                if (_ExistsCommandValue.FirstOrDefault(ss => ss == item.CommandTypeValue) == null)
                {
                    deviceButtonControl = new DeviceButtonControl();
                    deviceButtonControl.CommandValue = item.CommandTypeValue;
                    deviceButtonControl.Text = item.CommandDisplayName;
                    deviceButtonControl.ButtonStyle = ButtonStyle.文本;
                    deviceButtonControl.Margin = new Thickness(2, 0, 2, 0);
                    deviceButtonControl.HorizontalAlignment = HorizontalAlignment.Left;
                    // Added buttons go through the same lookup and send path as the fixed ones.
                    deviceButtonControl.Clicked += new RoutedEventHandler(btnCommand_Clicked);
                    wpCommand.Children.Add(deviceButtonControl);
                }
            }
        }
        /// <summary>
        /// 按钮命令发送
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCommand_Clicked(object sender, RoutedEventArgs e)
        {
            // Clicks from any other kind of sender are ignored.
            var button = sender as DeviceButtonControl;
            if (button == null) return;
            // The first command with a matching value is used; if none matches, cmd is null and
            // ExcuteCommand returns at once.
            var cmd = _deviceEntity.CommandList.FirstOrDefault(ss => ss.CommandTypeValue == button.CommandValue);
            ExcuteCommand(cmd);

        }
        /// <summary>
        /// 发送命令
        /// </summary>
        /// <param name="cmd">命令参数</param>
        private void ExcuteCommand(CommandEntity cmd)
        {
            if (cmd == null)
            {
                return;
            }
            try
            {
                // Building the string and starting the send are inside the try, so any exception
                // they throw is shown in the message box.
                var commandString = CommandHelper.GenerateDeviceCommandString(_deviceEntity, cmd);
                //新建
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                // The completion handler is attached before SendAsync so that it is in place when
                // the send finishes.
                args.Completed += delegate(SocketAsyncEventArgs sae)
                {
                    // On error nothing happens: no message and no change to the entity's State.
                    if (args.Error == null)
                    {
                        // The reply handling is queued on the window's dispatcher, so the entity
                        // is changed on the UI thread; an exception thrown there does not reach
                        // the catch below.
                        Dispatcher.BeginInvoke(new System.Threading.ThreadStart(() =>
                         {
                             var reply = args.Data.ToString();
                             string statusText = App.Resource("Exec") + " " + string.Format("{0}-{1}-{2},{3}.", _deviceEntity.AreaName, _deviceEntity.DeviceName, cmd.CommandDisplayName, CommandHelper2.ReceiptMessageConverter(reply));
                             // State becomes the command's type value only when the converted
                             // reply equals the MessageDic1 resource, ignoring case.
                             if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(reply), StringComparison.OrdinalIgnoreCase))
                             {
                                 //设置房间的当前设备改变 
                                 _deviceEntity.State = cmd.CommandTypeValue;
                             }
                         }));
                    }
                };

                commonHelper.SendAsync(commandString, args);

            }
            catch (Exception exp)
            {
                // Only errors raised before SendAsync returns are reported here.
                MessageBox.Show(exp.Message);

            }
        }
        /// <summary>
        /// OnSourceInitialized
        /// </summary>
        /// <param name="e">EventArgs</param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The window handle exists only from OnSourceInitialized on, so the hook cannot be
            // added earlier, for example in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                // From here on WndProc sees each message sent to the window before WPF handles it.
                source.AddHook(WndProc);
            }
        }
        /// <summary>
        /// WndProc
        /// </summary>
        /// <param name="hwnd">IntPtr</param>
        /// <param name="msg">int</param>
        /// <param name="wParam">IntPtr</param>
        /// <param name="lParam">IntPtr</param>
        /// <param name="handled">bool</param>
        /// <returns>IntPtr</returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Other messages fall through to IntPtr.Zero with handled left false, so WPF handles
            // them as usual.
            if (msg == WM_NCHITTEST)
            {
                // lParam holds screen coordinates in device pixels, while Left, Top, Width and
                // Height are in WPF units, so the point is turned into WPF units first.
                int x = GET_X_LPARAM(lParam.ToInt32());
                int y = GET_Y_LPARAM(lParam.ToInt32());
                // The device-pixel point is turned into WPF units with the target's
                // TransformFromDevice matrix.
                Point point = HwndSource.FromHwnd(hwnd).CompositionTarget.TransformFromDevice.Transform(new Point(x, y));
                double d = point.X - this.Left;
                // Any point less than 4 units right of the left edge counts as the left border,
                // including negative distances.
                if (d < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTLEFT);
                }
                // The right edge is matched within 4 units on either side; with Left 100, Width
                // 300 and X 398, d is -2 and HTRIGHT is returned.
                d = point.X - this.Left - this.Width;
                if (Math.Abs(d) < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTRIGHT);
                }
                // Edges are tested left, right, top, bottom in that order, so a point near a
                // corner gets the left or right code and corner codes are never returned.
                d = point.Y - this.Top;
                if (d < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTTOP);
                }
                d = point.Y - this.Top - this.Height;
                if (Math.Abs(d) < 4)
                {
                    handled = true;
                    return new IntPtr((int)HitTest.HTBOTTOM);
                }
            }

            // Zero with handled false is not used as a hit-test result; the message goes on to
            // default handling.
            return IntPtr.Zero;
        }
        /// <summary>
        /// GetX
        /// </summary>
        /// <param name="lParam">int</param>
        /// <returns>int</returns>
        public static int GET_X_LPARAM(int lParam)
        {
            // The low word is read as signed, so on a monitor left of the primary a negative x
            // stays negative, for example 65526 (0xFFF6) gives -10.
            long v = (long)(((ulong)lParam) & 0xffff);
            return (short)v;
        }
        /// <summary>
        /// GetY
        /// </summary>
        /// <param name="lParam">int</param>
        /// <returns>int</returns>
        public static int GET_Y_LPARAM(int lParam)
        {
            // The arithmetic shift keeps the sign of the high word; lParam 0x00C80064 gives y 200,
            // and its low word gives x 100.
            return lParam >> 16;
        }
        /// <summary>
        /// 鼠标左键选中
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">参数</param>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws if the left button is no longer down when it runs; the empty
                // catch ignores that so the click does nothing.
                this.DragMove();
            }
            catch { }
        }
        /// <summary>
        /// 退出
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">参数</param>
        private void Image_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Closing the window leaves any send already started to finish on its own.
            this.Close();
        }
    }
}
