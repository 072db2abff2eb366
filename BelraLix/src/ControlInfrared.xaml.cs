/*
 * Provides a window that lists the stored commands for one infrared device and sends the command
 * behind whichever row button is clicked. The list is loaded once in the constructor from
 * DataManager, filtered by the device's type and ID. Each send builds a device command from the
 * row's CommandTypeValue and sends it asynchronously. Any reply is checked on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Data;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// ControlInfrared.xaml 的交互逻辑
    /// </summary>
    public partial class ControlInfrared : Window
    {
        private DeviceEntity _deviceEntity = null;

        public ControlInfrared()
        {
            InitializeComponent();
        }

        public ControlInfrared(DeviceEntity deviceEntity)
            : this()
        {
            _deviceEntity = deviceEntity;
            this.tbTitle.Content = _deviceEntity.DeviceName;
            // The first argument is a condition fragment starting with " and ", built from the
            // device's numeric type ID and ID.
            this.dgCommand.ItemsSource = DataManager.GetCommandEntityList(" and DeviceTypeID=" + _deviceEntity.DeviceTypeID + " and DeviceID=" + _deviceEntity.ID, "");
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        #region 按钮事件

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region 执行遥控命令
        
        /// <summary>
        /// 执行命令
        /// </summary>
        private void BtnExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each row's button has that row's CommandEntity as its DataContext, which tells
                // the handler which command to send.
                Button btn = sender as Button;
                CommandEntity command = btn.DataContext as CommandEntity;
                ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                // CommandTypeValue must parse as an int; a non-numeric value throws, and the catch
                // below shows the message.
                String strMsg = CommandHelper.deviceCommand(1,helper.IMEI,_deviceEntity.AreaID, _deviceEntity.DeviceTypeID, _deviceEntity.ID, int.Parse(command.CommandTypeValue));
                CommonHelper helperCommon = CommonHelper.Create();
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                // Socket completion may arrive on another thread, so reading the reply is
                // marshalled back to the UI thread.
                args.Completed += (e1) =>
                {
                    if (args.Error == null)
                    {
                        //服务器转发指令是异步的，说不定什么时候能返回一个结果
                        this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(()=>{
                            String strReceived = args.Data.ToString();
                            if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(strReceived), StringComparison.OrdinalIgnoreCase))
                            {
                            }
                        }));
                    }
                };
                helperCommon.StartRevice();
                helperCommon.SendAsync(strMsg, args);


            }
            catch (Exception eEx)
            {
                // Any failure while building or sending is shown as a message box instead of
                // closing the window.
                MessageBox.Show(eEx.Message);
            }
        }

        #endregion


    }
}
