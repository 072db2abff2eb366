/*
 * Provides a window for dimming one device. While the slider moves, its value (read as a 0–255
 * level) is shown as a percentage. When the mouse is released, the raw slider value is sent as a
 * device command over an asynchronous socket helper, and the reply is handled on the UI thread
 * through the Dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Data;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// ControlDimmer.xaml 的交互逻辑
    /// </summary>
    public partial class ControlDimmer : Window
    {
        private DeviceEntity _deviceEntity = null;

        private ControlDimmer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// deviceEntity must not be null, because its DeviceName is read at once for the title.
        /// </summary>
        public ControlDimmer(DeviceEntity deviceEntity)
            : this()
        {
            _deviceEntity = deviceEntity;
            this.tbTitle.Content = _deviceEntity.DeviceName;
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
        /// 拖动滑块
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double value =sdBar.Value;
            Console.Out.WriteLine("value:"+value);
            // Scales a 0–255 level to a percentage and truncates it; for example, 128 gives
            // 12800/255 = 50.19, shown as "50%".
            int intValue = (int)(((value * 100.0) / 255.0));
            lblRate.Content = intValue + "%";
        }

        /// <summary>
        /// 滑块释放
        /// </summary>
        private void sdBar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
           double value = sdBar.Value;
           int intValue = (int)(((value * 100.0) / 255.0));
           lblRate.Content = intValue + "%";
           ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
           // The command carries the raw slider value, not the percentage, together with the IMEI
           // from the shared "paramerterHelper" resource and the device's area, type and ID.
           String strMessage = CommandHelper.deviceCommand(1,helper.IMEI,  _deviceEntity.AreaID, _deviceEntity.DeviceTypeID, _deviceEntity.ID, (int)value);
           CommonHelper helperCommon = CommonHelper.Create();
           SocketAsyncEventArgs args = new SocketAsyncEventArgs();
           // Completed can run off the UI thread, so the reply is handled through
           // Dispatcher.BeginInvoke.
           args.Completed += (e1) =>
           {
               if (args.Error == null)
               {
                   //服务器转发指令是异步的，说不定什么时候能返回一个结果
                   this.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(()=>{
                           String strReceived = args.Data.ToString();
                           // Compares the converted receipt text with the "MessageDic1" resource,
                           // ignoring case.
                           if (App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(strReceived), StringComparison.OrdinalIgnoreCase))
                           {
                           }
                   }));
               }
           };
           // Receiving is started on the helper before the message is sent.
           helperCommon.StartRevice();
           helperCommon.SendAsync(strMessage, args);
        }
    }
}
