/*
 * Provides the curtain's control dialog. The constructor loads the commands stored for this
 * device. Each button click finds one of them by name, builds the host string and sends it. When
 * the reply converts to the MessageDic1 text, the command's value is written into the device's
 * State on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// ControlCurtain.xaml 的交互逻辑：窗帘的开、停、关
    /// </summary>
    public partial class ControlCurtain : Window
    {
        private DeviceEntity _deviceEntity;

        /// <summary>
        /// The curtain's own commands; each button sends the one named by its Tag.
        /// </summary>
        private List<CommandEntity> _commandList;

        private ControlCurtain()
        {
            this.InitializeComponent();
        }

        public ControlCurtain(DeviceEntity deviceEntity)
            : this()
        {
            _deviceEntity = deviceEntity;
            tbTitle.Content = _deviceEntity.DeviceName;
            // The filter needs both the type and the device id. If no rows match, the list is
            // empty and every button returns without sending.
            _commandList = DataManager.GetCommandEntityList(" and DeviceTypeID=" + _deviceEntity.DeviceTypeID + " and DeviceID=" + _deviceEntity.ID, "");
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Sends the command whose CommandName is the button's Tag (OPEN, STOP or CLOSE, any
        /// case); a type without that command sends nothing. A MessageDic1 reply sets State.
        /// </summary>
        private void BtnCommand_Click(object sender, RoutedEventArgs e)
        {
            string name = (sender as Button).Tag.ToString();
            // The Tag is compared without regard to case. If several commands share a name, the
            // first stored one is sent.
            CommandEntity command = _commandList.FirstOrDefault(c => name.Equals(c.CommandName, StringComparison.OrdinalIgnoreCase));
            if (command == null)
                return;
            string strcmd = CommandHelper.GenerateDeviceCommandString(_deviceEntity, command);

            CommonHelper clientHelper = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            // The reply check and the State write are queued on this window's Dispatcher, so the
            // entity changes on the UI thread. A reply carrying an Error is dropped.
            args.Completed += (e1) =>
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(args.Data.ToString()), StringComparison.OrdinalIgnoreCase))
                        {
                            _deviceEntity.State = command.CommandTypeValue;
                        }
                    }));
                }
            };
            clientHelper.StartRevice();
            clientHelper.SendAsync(strcmd, args);
        }
    }
}
