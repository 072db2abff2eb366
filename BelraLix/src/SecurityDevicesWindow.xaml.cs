/*
 * A WPF window lists the security devices of one of three areas and sends arm and disarm commands
 * for the area that is currently selected. The shared field _AreaType ties it together: clicking
 * an area border sets it, QueryData filters the grid by it, new rows take it, and the command
 * strings are built from it. Adding and editing open SecurityDevicesWindowEdit as a modal dialog
 * and save the row when it returns true. An arm or disarm click builds a command string from the
 * area, mode and delay minutes, sends it asynchronously through CommonHelper, and shows the reply
 * on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Data.Entities;
using Commun;
using System.Threading;
namespace BelraLix
{
    /// <summary>
    /// SecurityDevicesWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SecurityDevicesWindow : Window
    {
        /// <summary>
        /// Bound once as the grid's ItemsSource. QueryData clears and refills this same instance,
        /// and add and delete change it in place, so the grid follows without being rebound to a
        /// new list.
        /// </summary>
        private ObservableCollection<SecurityDevicesClass> _listData = new ObservableCollection<SecurityDevicesClass>();

        /// <summary>
        /// Holds the area number taken from the clicked border's Tag. It starts at 1 to match the
        /// first area, which the constructor loads.
        /// </summary>
        private int _AreaType = 1;//区域启用范围

        /// <summary>
        /// One helper is created per window and is used only by SecurityCommand to send commands.
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();

        #region
        public SecurityDevicesWindow()
        {
            InitializeComponent();
            this.rbImmediately1.IsChecked = true;
            this._AreaType = 1;
            // Loads the rows of area 1 before the delay lists are built.
            this.QueryData(_AreaType);

            //延时报警
            List<int> allYear = new List<int>();
            List<int> allMonth = new List<int>();
            List<int> allDay = new List<int>();
            List<int> allHour = new List<int>();

            List<int> allMinute = new List<int>();

            List<int> allSecond = new List<int>();

            // One loop fills all lists through their own bounds: years from the current year to
            // nine years later, months 1 to 12, days 1 to 31, hours 0 to 23, and minutes and
            // seconds 0 to 59. At i = 60 no list grows.
            for (int i = 0; i <= 60; i++)
            {
                if (i < 10)
                {
                    allYear.Add(DateTime.Now.Year + i);
                }
                if (i < 12)
                {
                    allMonth.Add(i + 1);
                }
                if (i < 31)
                {
                    allDay.Add(i + 1);
                }

                if (i < 24)
                {
                    allHour.Add(i);
                }
                if (i < 60)
                {
                    allMinute.Add(i);
                    allSecond.Add(i);
                }
            }
            // Where(true).ToList() only copies a list, so each ComboBox gets its own list
            // instance.
            var tempHour = allHour.Where(ss => true).ToList();
            var tempMinute = allMinute.Where(ss => true).ToList();
            var tempSecond = allSecond.Where(ss => true).ToList();

            var tempHour2 = allHour.Where(ss => true).ToList();
            var tempMinute2 = allMinute.Where(ss => true).ToList();
            var tempSecond2 = allSecond.Where(ss => true).ToList();

            var tempHour3 = allHour.Where(ss => true).ToList();
            var tempMinute3 = allMinute.Where(ss => true).ToList();
            var tempSecond3 = allSecond.Where(ss => true).ToList();

            // Only the minute delay is offered, which is why SecurityCommand receives null for the
            // hour and second boxes and keeps them at zero.
            this.cbbDelay_Minute1.ItemsSource = tempMinute;

            this.cbbDelay_Minute2.ItemsSource = tempMinute2;

            this.cbbDelay_Minute3.ItemsSource = tempMinute3;

            this.rbImmediately1.IsChecked = true;
        }

        private void QueryData(int AreaType)
        {
            this._listData.Clear();
            var t = new SecurityDevicesClass();
            // A new SecurityDevicesClass is used only to call QueryData. The rows are then
            // filtered to the requested area and sorted by INDEX.
            var temp = t.QueryData().Where(ss => ss.AreaType == AreaType).OrderBy(ss => ss.INDEX).ToList();
            foreach (var v in temp)
            {
                this._listData.Add(v);
            }
            // This assigns the same collection instance again, so the grid keeps its binding.
            this.dgData.ItemsSource = this._listData;
            this.rbImmediately1.IsChecked = true;
        }
        #endregion

        #region 主面板事件

        #region 事件：切换区域事件
        /// <summary>
        /// Each area border carries its area number as text in Tag. int.Parse throws if the Tag is
        /// missing or is not an integer. All three highlights are cleared before the clicked border
        /// turns orange.
        /// </summary>
        private void border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.border1.Background = new SolidColorBrush(Colors.Transparent);
            this.border2.Background = new SolidColorBrush(Colors.Transparent);
            this.border3.Background = new SolidColorBrush(Colors.Transparent);
            var t = sender as Border;
            if (t != null)
            {
                this._AreaType = int.Parse(t.Tag.ToString());//区域启用范围

                t.Background = new SolidColorBrush(Colors.Orange);
                this.QueryData(_AreaType);

                this.spCommand1.Visibility = System.Windows.Visibility.Hidden;
                this.spCommand2.Visibility = System.Windows.Visibility.Hidden;
                this.spCommand3.Visibility = System.Windows.Visibility.Hidden;

                // Only the command panel of the chosen area is shown, and its Immediately option
                // is reset. Area 3 also hides txtCommand. Any value other than 1 to 3 leaves every
                // panel hidden.
                switch (this._AreaType)
                {
                    case 1:
                        this.spCommand1.Visibility = System.Windows.Visibility.Visible;
                        this.rbImmediately1.IsChecked = true;
                        this.txtCommand.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        this.spCommand2.Visibility = System.Windows.Visibility.Visible;
                        this.rbImmediately2.IsChecked = true;

                        this.txtCommand.Visibility = Visibility.Visible;
                        break;
                    case 3:
                        this.spCommand3.Visibility = System.Windows.Visibility.Visible;
                        this.txtCommand.Visibility = Visibility.Hidden;
                        this.rbImmediately3.IsChecked = true;
                        break;
                }

            }
        }
        #endregion

        #region 事件：增加行
        /// <summary>
        /// The new row is given the current area first, so that after a save it belongs to the
        /// filtered list it is added to. It reaches the grid only if SaveRow succeeds. Otherwise
        /// the row's ErrorMessage is shown.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var t = new SecurityDevicesClass();
            t.AreaType = this._AreaType;
            SecurityDevicesWindowEdit se = new SecurityDevicesWindowEdit(t);
            se.Owner = this;
            if (se.ShowDialog().Value)
            {
                if (!t.SaveRow())
                {
                    MessageBox.Show(t.ErrorMessage);
                }
                else
                {
                    this._listData.Add(t);
                }
            }
        }
        #endregion

        #region 事件：删除行
        /// <summary>
        /// A selected row is needed. After OK is confirmed, the row leaves the grid only when
        /// DeleteRow returns true. A false result shows no message.
        /// </summary>
        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            var v = this.dgData.SelectedItem as SecurityDevicesClass;
            if (v == null)
            {
                MessageBox.Show(App.Resource("SecurityDevice_SelectDeleteRow"));
                return;
            }

            if (MessageBox.Show(App.Resource("SecurityDevice_MSG_Delete") + "【" + v.NAME + "】?", "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                if (v.DeleteRow())
                {
                    this._listData.Remove(v);
                }
            }
        }
        #endregion

        #region 事件：修改行
        /// <summary>
        /// The selected object itself goes to the edit dialog, so the grid row is not reloaded or
        /// replaced after SaveRow.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var v = this.dgData.SelectedItem as SecurityDevicesClass;
            if (v == null)
                return;
            SecurityDevicesWindowEdit se = new SecurityDevicesWindowEdit(v);
            se.Owner = this;

            if (se.ShowDialog().Value)
            {
                if (!v.SaveRow())
                {
                    MessageBox.Show(v.ErrorMessage);
                }
            }
        }
        #endregion

        #endregion

        #region  设防和撤防命令
        //设防和撤防命令
        private void SecuritySetting_Click1(object sender, RoutedEventArgs e)
        {
            // Each area's handler passes only its own radio buttons, minute box and buttons, so
            // one SecurityCommand serves all three panels.
            this.SecurityCommand(sender, this.rbImmediately1, this.rbDelay1, null, this.cbbDelay_Minute1, null, this.btnALARM1, this.btnDISALARM1);
        }
        private void SecuritySetting_Click2(object sender, RoutedEventArgs e)
        {
            this.SecurityCommand(sender, this.rbImmediately2, this.rbDelay2, null, this.cbbDelay_Minute2, null, this.btnALARM2, this.btnDISALARM2);
        }
        private void SecuritySetting_Click3(object sender, RoutedEventArgs e)
        {
            this.SecurityCommand(sender, this.rbImmediately3, this.rbDelay3, null, this.cbbDelay_Minute3, null, this.btnALARM3, this.btnDISALARM3);
        }

        private void SecurityCommand(object sender, RadioButton rbImmediately, RadioButton rbDelay, ComboBox cbbDelay_Hour, ComboBox cbbDelay_Minute, ComboBox cbbDelay_Second, Button btnALARM, Button btnDISALARM)
        {
            // Immediate mode sends Mode 0 with Time 0. Delay mode sends Mode 1 with Time set to
            // the chosen minutes.
            int Mode = 0;//0、立即 1、延时
            int Time = 0;
            DateTime DelayTime = DateTime.Now;
            if (rbImmediately.IsChecked == true)
            {
                Mode = 0;
                DelayTime = DateTime.Now;
                Time = 0;
            }
            else if (rbDelay.IsChecked == true)
            {
                Mode = 1;
                int Hour = 0;
                int Minute = 0;
                int Second = 0;
                try
                {
                    // If no minute is selected, SelectedItem is null and ToString throws. The
                    // catch shows a prompt and no command is sent.
                    Minute = int.Parse(cbbDelay_Minute.SelectedItem.ToString());
                }
                catch (Exception)
                {
                    MessageBox.Show(App.Resource("SecurityControl_Minute"));
                    return;
                }
                // For example, choosing 15 gives DelayTime of today at 00:15:00 and Time 15.
                DelayTime = DateTime.Now.Date.Add(new TimeSpan(Hour, Minute, Second));
                Time = Minute;
            }
            else
            {
                // If neither radio button is checked, the user is asked to choose a mode and
                // nothing is sent.
                MessageBox.Show(App.Resource("SecurityControl_Mode"));
                return;
            }
            string commandName = string.Empty;
            string command = string.Empty;
            // The sender is compared with this area's own arm and disarm buttons. The match picks
            // both the label shown in the reply and the CommandHelper generator.
            if (sender.Equals(btnALARM))
            {
                commandName = App.Resource("On");

                command = CommandHelper.GenerateALARMString(this._AreaType, Mode, Time);
            }
            else if (sender.Equals(btnDISALARM))
            {
                commandName = App.Resource("Off");

                command = CommandHelper.GenerateDISALARMString(this._AreaType, Mode, Time);

            }
            // The completion handler goes through the window's Dispatcher before it shows
            // anything, so it can run on a thread other than the UI thread. It is attached before
            // SendAsync so that no completion is missed.
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += new SocketAsyncEventArgs.CompletedHander(
                (seg) =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string reply = args.Data.ToString();
                            // The reply text is converted by
                            // CommandHelper2.ReceiptMessageConverter and shown as the SetValue
                            // text followed by "label,converted reply.".
                            string message = App.Resource("SetValue") + string.Format("{0},{1}.", commandName, CommandHelper2.ReceiptMessageConverter(reply));
                            MessageBox.Show(message);
                        }));
                    }
                    else
                    {
                        // When the send fails, only the error's message is shown and no reply is
                        // read.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() => MessageBox.Show(args.Error.Message)));
                    }
                });
            commonHelper.SendAsync(command, args);
        }
        #endregion
    }
}
