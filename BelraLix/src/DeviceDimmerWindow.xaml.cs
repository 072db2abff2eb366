/*
 * A WPF window picks a colour, dims it and sends it to a device as one packed integer command. The
 * constructor takes the device's first command whose value is not "0" as the colour command and
 * paints its current value. The colour picker, the swatch borders and the opacity slider all go
 * through ShowColor. ShowColor scales the colour, writes the packed value into that command, sends
 * it and repaints the preview. ExcuteCommand sends asynchronously and posts the reply back through
 * the Dispatcher. A window-procedure hook makes a thin strip along each edge act as a resize
 * border, and pressing on the grid drags the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Commun;
using System.Windows.Threading;
using System.Threading;
using Data;

namespace BelraLix
{
    /// <summary>
    /// DeviceDimmerWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceDimmerWindow : Window
    {
        /// <summary>
        /// Windows sends this message to ask which part of the window is under the cursor; WndProc
        /// answers it.
        /// </summary>
        private const Int32 WM_NCHITTEST = 0x0084;
        /// <summary>
        /// Width, in WPF units, of the strip along each edge that WndProc reports as a resize
        /// border.
        /// </summary>
        private const double BorderWidth = 4;
        /// <summary>
        /// Hit-test results for WM_NCHITTEST; WndProc returns only HTLEFT, HTRIGHT, HTTOP and
        /// HTBOTTOM from this set.
        /// </summary>
        public enum HitTest : int
        {
            HTERROR = (-2),
            HTTRANSPARENT = (-1),
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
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

        /// <summary>
        /// Colour from the picker or a swatch, kept before dimming so that a slider move rescales
        /// the chosen colour rather than an already dimmed one.
        /// </summary>
        private Color _SelectedColor;
        /// <summary>
        /// The colour command, found once when the window opens: ShowColor may write "0" into its
        /// value, after which a lookup by value would no longer find it.
        /// </summary>
        private CommandEntity _colorCommand;
        /// <summary>
        /// With this constructor _deviceEntity stays the empty instance and _colorCommand stays
        /// null, so ShowColor only repaints the preview and sends nothing.
        /// </summary>
        public DeviceDimmerWindow()
        {
            InitializeComponent();
        }

        public DeviceDimmerWindow(DeviceEntity deviceEntity)
        {
            InitializeComponent();
            _deviceEntity = deviceEntity;

            btnCommand9.ButtonStyle = ButtonStyle.大图片;
            btnCommand9.ButtonStyle = ButtonStyle.无背景图片;
            btnCommand9.imgIcon.Width = 84;
            btnCommand9.imgIcon.Height = 84;
            btnCommand9.Clicked += new RoutedEventHandler(btnCommand_Clicked);

            CommandEntity cmdEntity = _deviceEntity.CommandList.FirstOrDefault(ss => ss.CommandValue != "0");
            _colorCommand = cmdEntity;
            if (cmdEntity != null)
            {
                // The stored value is decoded with the same byte layout ShowColor writes; for
                // example 6553600 >> 16 gives B=100, with R and G both 0. A value that is not a
                // number makes Convert.ToInt32 throw here.
                int colorValue = Convert.ToInt32(cmdEntity.CommandValue);
                Color myColor = new Color();
                myColor.A = 255;
                myColor.B = (byte)(((colorValue) >> 16) & 0xFF);
                myColor.R = (byte)(((colorValue) >> 8) & 0xFF);
                myColor.G = (byte)((colorValue) & 0xFF);
                gridColor.Background = new SolidColorBrush(myColor);
                _SelectedColor = myColor;
            }
        }

        void btnCommand_Clicked(object sender, RoutedEventArgs e)
        {
            // The clicked button's CommandValue selects the command; if no command matches, cmd is
            // null and ExcuteCommand returns at once.
            DeviceButtonControl button = sender as DeviceButtonControl;
            if (button == null) return;
            CommandEntity cmd = _deviceEntity.CommandList.FirstOrDefault(ss => ss.CommandValue == button.CommandValue);
            ExcuteCommand(cmd);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="cmd"></param>
        private void ExcuteCommand(CommandEntity cmd)
        {
            if (cmd == null) return;
            try
            {
                // Building the command string sits inside the try, so a failure there is shown in
                // a message box rather than sent.
                var cmdString = CommandHelper.GenerateDeviceCommandString(_deviceEntity, cmd);
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                args.Completed +=
                    sae =>
                    {
                        if (args.Error == null)
                        {
                            // Both outcomes are posted through Dispatcher.BeginInvoke, so the
                            // message and the State change run on the window's thread.
                            Dispatcher.BeginInvoke(new ThreadStart(() =>
                            {
                                string receiptMessage = args.Data.ToString();
                                string mes = string.Format(
                                    App.Resource("Exec") + " {0}-{1}-{2}" + App.Resource("Command") + ",{3}。",
                                    _deviceEntity.AreaName, _deviceEntity.DeviceName,
                                    cmd.CommandDisplayName,
                                    CommandHelper2.ReceiptMessageConverter(receiptMessage));
                                MainWindow.ShowMessage(mes);
                                // State changes only when the converted receipt equals the
                                // "MessageDic1" resource text, ignoring case; any other receipt is
                                // only reported.
                                if (App.Resource("MessageDic1").Equals(
                                    CommandHelper2.ReceiptMessageConverter(receiptMessage),
                                    StringComparison.OrdinalIgnoreCase))
                                {
                                    _deviceEntity.State = cmd.CommandValue;
                                }
                            }));
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(new ThreadStart(() => MainWindow.ShowMessage(args.Error.Message)));
                        }
                    };
                // SendAsync returns before any reply arrives, so a send that fails later surfaces
                // through args.Error and not through the catch below.
                commonHelper.SendAsync(cmdString, args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window's HwndSource exists only from this point on, so the hook cannot be added
            // in the constructor.
            base.OnSourceInitialized(e);
            var hwndTarget = PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource;
            if (hwndTarget != null)
            {
                hwndTarget.AddHook(this.WndProc);
            }
        }

        private CommonHelper commonHelper = CommonHelper.Create();
        private DeviceEntity _deviceEntity = new DeviceEntity();
        private List<string> _ExistsCommandValue = new List<string>();

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Edges are checked in the order left, right, top, bottom, and the first match wins,
            // so a corner is reported as left or right. For example, with Left=100 and Width=300,
            // point.X=398 gives dgap=-2, and since |-2| < 4 the result is HTRIGHT. Any other
            // message or point returns zero with handled left false, so Windows does its default
            // processing.
            if (msg == WM_NCHITTEST)
            {
                int xPos = DeviceDimmerWindow.GET_X_LPARAM(lParam.ToInt32());
                int yPos = DeviceDimmerWindow.GET_Y_LPARAM(lParam.ToInt32());
                // lParam is in device pixels; Left, Top, Width and Height are in WPF units.
                Point point = System.Windows.Interop.HwndSource.FromHwnd(hwnd).CompositionTarget.TransformFromDevice.Transform(new Point(xPos, yPos));
                double dgap = point.X - this.Left;
                if (dgap < BorderWidth)
                {
                    handled = true;
                    return new System.IntPtr((int)DeviceDimmerWindow.HitTest.HTLEFT);
                }
                dgap = point.X - this.Left - this.Width;
                if (Math.Abs(dgap) < BorderWidth)
                {
                    handled = true;
                    return new System.IntPtr((int)DeviceDimmerWindow.HitTest.HTRIGHT);
                }
                dgap = point.Y - this.Top;
                if (dgap < BorderWidth)
                {
                    handled = true;
                    return new System.IntPtr((int)DeviceDimmerWindow.HitTest.HTTOP);
                }
                dgap = point.Y - this.Top - this.Height;
                if (Math.Abs(dgap) < BorderWidth)
                {
                    handled = true;
                    return new System.IntPtr((int)DeviceDimmerWindow.HitTest.HTBOTTOM);
                }
            }

            return System.IntPtr.Zero;
        }

        public static int GET_X_LPARAM(int lParam)
        {
            // The low word of lParam holds the screen x coordinate, signed so that it stays
            // negative on a monitor left of the primary one.
            return (short)(lParam & 0xFFFF);
        }

        public static int GET_Y_LPARAM(int lParam)
        {
            // The arithmetic shift of the int keeps the sign of the high word, so a y above the
            // primary monitor stays negative.
            return lParam >> 16;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer down; the empty catch leaves the
            // window where it is in that case.
            try
            {
                this.DragMove();
            }
            catch
            {
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing the window does not undo any colour already sent to the device.
            this.Close();
        }

        private void imgColorPicker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _SelectedColor = imgColorPicker.SelectedColor;
            ShowColor(_SelectedColor);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            if (border == null) return;
            // The swatch's brush is turned back into a Color through its string form, which also
            // carries its alpha.
            _SelectedColor = (Color)ColorConverter.ConvertFromString(border.Background.ToString());
            ShowColor(_SelectedColor);
        }

        private void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Each slider move calls ShowColor, which sends a fresh command to the device.
            ShowColor(_SelectedColor);
        }

        private void ShowColor(Color color)
        {
            // The cast truncates the slider value, so 49.9 counts as 49.
            Int32 dimming = (Int32)sliderOpacity.Value;
            // Each channel is scaled by (100 - dimming) / 100, with the slider giving dimming from
            // 0 to 100, before it is shifted, so no fraction spills into the next byte. B goes to
            // bits 16-23, R to 8-15 and G to 0-7. For example, B=200 with dimming=50 gives
            // 200*50/100*65536 = 6553600, which is B=100.
            int colorValue = color.B * (100 - dimming) / 100 * (int)(Math.Pow(2, 16)) + color.R * (100 - dimming) / 100 * (int)(Math.Pow(2, 8)) + color.G * (100 - dimming) / 100 * (int)(Math.Pow(2, 0));
            // The colour command found when the window opened; it keeps being used even after
            // black or full opacity writes "0" into its value.
            CommandEntity cmdEntity = _colorCommand;
            // Null when no command with a value other than "0" existed at construction; the
            // preview is still repainted.
            if (cmdEntity != null)
            {
                cmdEntity.CommandValue = colorValue.ToString();
                ExcuteCommand(cmdEntity);
            }

            // The preview is decoded from the dimmed colorValue, so it shows what was sent, with
            // alpha forced to 255.
            Color myColor = new Color();
            myColor.A = 255;
            myColor.B = (byte)(((colorValue) >> 16) & 0xFF);
            myColor.R = (byte)(((colorValue) >> 8) & 0xFF);
            myColor.G = (byte)((colorValue) & 0xFF);
            gridColor.Background = new SolidColorBrush(myColor);
        }
    }
}
