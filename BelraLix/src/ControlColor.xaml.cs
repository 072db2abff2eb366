/*
 * Lets the user pick a color for one device, sends it to the device as a packed integer and
 * previews it. A click on a Border swatch or on imgColorPicker stores the choice in
 * _SelectedColor. Releasing the opacity slider also leads to ShowColor. ShowColor builds the
 * device command, sends it asynchronously through CommonHelper and recolors gridColor without
 * waiting for the reply.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Commun;
using Data;
using BelraLix.Control;

namespace BelraLix
{
    /// <summary>
    /// ControlColor.xaml 的交互逻辑
    /// </summary>
    public partial class ControlColor : Window
    {
        private DeviceEntity _deviceEntity;

        /// <summary>
        /// Kept private so the window can only be opened for a device; the public constructor
        /// chains here so InitializeComponent runs before tbTitle is used.
        /// </summary>
        private ControlColor()
        {
            InitializeComponent();
        }

        public ControlColor(DeviceEntity deviceEntity)
            : this()
        {
            this._deviceEntity = deviceEntity;
            this.tbTitle.Content = this._deviceEntity.DeviceName;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private Color _SelectedColor;

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as Border;
            if (item == null)
                return;

            // A solid brush's string form is #AARRGGBB, which ColorConverter parses back into a
            // Color; the alpha channel is not used by the packing below.
            this._SelectedColor = (Color)ColorConverter.ConvertFromString(item.Background.ToString());

            ShowColor();
        }

        private void imgColorPicker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this._SelectedColor = this.imgColorPicker.SelectedColor;
            ShowColor();
        }

        private void ShowColor()
        {
            // Truncated to an int, so the scale moves in whole steps. Before any pick,
            // _SelectedColor is the default Color, whose channels are zero, so the value sent is
            // 0.
            var opacity = (int)sliderOpacity.Value;
            // Packs B into bits 16–23, R into 8–15 and G into 0–7, each channel scaled by the slider
            // (0–100) before it is shifted, so no fraction spills into the next byte. Pure red at
            // 100 gives 255*256 = 65280.
            var colorValue = this._SelectedColor.B * opacity / 100 * (int)Math.Pow(2, 16) + this._SelectedColor.R *
                      opacity / 100 * (int)Math.Pow(2, 8) + this._SelectedColor.G * opacity / 100 * (int)Math.Pow(2, 0);

            var paramerterHelper = System.Windows.Application.Current.Resources["paramerterHelper"] as ParameterHelper;

            string sendMessage = CommandHelper.deviceCommand(1, paramerterHelper.IMEI, this._deviceEntity.AreaID, this._deviceEntity.DeviceTypeID, this._deviceEntity.ID, colorValue);

            var common = CommonHelper.Create();
            var args = new SocketAsyncEventArgs();
            // The reply is examined inside Dispatcher.BeginInvoke so it runs on the window's
            // thread; when args.Error is set, nothing happens.
            args.Completed += (e1) =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                            {
                                var receiveString = args.Data.ToString();
                                if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(receiveString), StringComparison.OrdinalIgnoreCase))
                                {

                                }
                            }));
                    }
                };


            common.StartRevice();
            common.SendAsync(sendMessage, args);


            // Unpacks the value that was sent, so the preview matches what the device receives:
            // red 255 at slider 50 gives 127 in R. Alpha stays 255, so a lower slider shows a
            // darker color, not a see-through one.
            var color = new Color();
            color.A = 255;
            color.B = (byte)((colorValue >> 16) & 255);
            color.R = (byte)((colorValue >> 8) & 255);
            color.G = (byte)(colorValue & 255);

            gridColor.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// Fires on mouse release, so one command is sent per drag rather than one per value
        /// change.
        /// </summary>
        private void sliderOpacity_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ShowColor();
        }
    }
}
