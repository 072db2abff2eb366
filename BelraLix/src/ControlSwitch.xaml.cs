/*
 * Shows a small window for one switch device, titled with its device type name, with buttons that
 * switch the device off or on. Each button builds a device command from the shared
 * ParameterHelper's IMEI and the device's area, type and ID, with a level of 0 for off or 0xFF for
 * on. The command is sent through a newly created CommonHelper client after receiving is started.
 * The reply is converted on the UI thread and compared, ignoring case, with a localized resource
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Data;
using System.Windows.Threading;
using System.Threading;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// ControlSwitch.xaml 的交互逻辑
    /// </summary>
    public partial class ControlSwitch : Window
    {
        DeviceEntity _deviceEntity;
        /// <summary>
        /// The parameterless constructor only loads the XAML; the device constructor chains to it
        /// so the controls exist before tbTitle is set.
        /// </summary>
        public ControlSwitch()
        {
            this.InitializeComponent();
        }

        public ControlSwitch(DeviceEntity deviceEntity)
            : this()
        {
            _deviceEntity = deviceEntity;
            tbTitle.Content = _deviceEntity.DeviceTypeName;
        }

        /// <summary>
        /// 点击窗口可以拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnOff_Click(object sender, RoutedEventArgs e)
        {
            // Off passes level 0, cast to int, in the same parameter where the on button passes
            // 0xFF.
            double percent = 0;

            var paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string strcmd = CommandHelper.deviceCommand(1, paramer.IMEI, _deviceEntity.AreaID, _deviceEntity.DeviceTypeID, _deviceEntity.ID, (int)percent);

            CommonHelper clientHelper = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                // Only a reply without an error is read, and the reading is moved to the UI thread
                // through the Dispatcher.
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {

                        String value = args.Data.ToString();
                        if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(value), StringComparison.OrdinalIgnoreCase))
                        {

                        }

                    }));
                }
            };
            clientHelper.StartRevice();
            clientHelper.SendAsync(strcmd, args);
        }

        private void BtnOn_Click(object sender, RoutedEventArgs e)
        {
            // On differs from off only in this level, 0xFF (255); the rest of the command and the
            // reply handling are the same.
            double percent = 0xFF;

            var paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string strcmd = CommandHelper.deviceCommand(1, paramer.IMEI, _deviceEntity.AreaID, _deviceEntity.DeviceTypeID, _deviceEntity.ID, (int)percent);

            CommonHelper clientHelper = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {

                        String value = args.Data.ToString();
                        if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(value), StringComparison.OrdinalIgnoreCase))
                        {

                        }

                    }));
                }
            };
            clientHelper.StartRevice();
            clientHelper.SendAsync(strcmd, args);
        }
    }
}
