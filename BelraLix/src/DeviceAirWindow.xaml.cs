/*
 * Provides the air-conditioner dialog. The constructor turns each of the device's commands into a
 * text-style DeviceButtonControl that carries the command value. One shared handler finds that
 * command again, sends its host string through the window's CommonHelper and, on a MessageDic1
 * reply, sets the device's State on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// 空调窗口：设备的每条命令一个按钮
    /// </summary>
    public partial class DeviceAirWindow : Window
    {
        private DeviceEntity _deviceEntity;
        /// <summary>
        /// One CommonHelper is created with the window and used for every button's send.
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();

        private DeviceAirWindow()
        {
            InitializeComponent();
        }

        public DeviceAirWindow(DeviceEntity deviceEntity)
            : this()
        {
            _deviceEntity = deviceEntity;
            tbTitle.Content = deviceEntity.DeviceName;
            // The buttons are built only once, here, so commands added to CommandList later get no
            // button.
            foreach (var commandEntity in deviceEntity.CommandList)
            {
                DeviceButtonControl button = new DeviceButtonControl();
                button.CommandValue = commandEntity.CommandTypeValue;
                button.Text = commandEntity.CommandDisplayName;
                button.ButtonStyle = ButtonStyle.文本;
                button.Margin = new Thickness(2);
                button.Clicked += new RoutedEventHandler(btnCommand_Clicked);
                wpCommand.Children.Add(button);
            }
        }

        /// <summary>
        /// Sends the first command with the button's value; a MessageDic1 reply sets State.
        /// </summary>
        void btnCommand_Clicked(object sender, RoutedEventArgs e)
        {
            DeviceButtonControl button = (DeviceButtonControl)sender;
            // The buttons come from this same list, so each value is found. If several commands
            // share a value, the first one is sent.
            CommandEntity cmd = _deviceEntity.CommandList.First(ss => ss.CommandTypeValue == button.CommandValue);
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (sae) =>
            {
                if (sae.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(sae.Data.ToString()), StringComparison.OrdinalIgnoreCase))
                        {
                            _deviceEntity.State = cmd.CommandTypeValue;
                        }
                    }));
                }
            };
            try
            {
                // Only an exception from building or sending the string reaches the message box.
                // Reply errors arrive through Completed and are dropped there.
                commonHelper.SendAsync(CommandHelper.GenerateDeviceCommandString(_deviceEntity, cmd), args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is no longer pressed, and that exception is
                // swallowed here.
                DragMove();
            }
            catch { }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
