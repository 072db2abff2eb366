/*
 * Runs the security view: arming and disarming the alarm, and listing and editing detectors. On
 * load it sends an asynchronous query for the current alarm state and enables the arm and disarm
 * buttons from the reply. It also fills the hour, minute and second pickers and reads the
 * detectors from the database into an observable collection that the list view shows. Arming or
 * disarming sends a command built from the chosen mode and time, shows the reply and, on an OK
 * receipt, toggles the two buttons. Detector add, edit and delete go through DataManager and the
 * shared collection; they are admin-only, and every socket callback touches controls only through
 * the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using Commun;
using Data;
using System.Threading;

namespace BelraLix
{
    /// <summary>
    /// SecurityControl.xaml 的交互逻辑
    /// </summary>
    public partial class SecurityControl : UserControl
    {
        /// <summary>
        /// Taken from the application resources; the as cast yields null if the entry is not a
        /// ParameterHelper, and the constructor would then fail on the event subscription.
        /// </summary>
        ParameterHelper paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
        /// <summary>
        /// Bound as the list view's ItemsSource, so Add and Remove here update the visible list
        /// without rebinding.
        /// </summary>
        private ObservableCollection<DetectorEntity> _entityList = new ObservableCollection<DetectorEntity>();
        CommonHelper commonHelper = CommonHelper.Create();
        public SecurityControl()
        {
            InitializeComponent();
            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // Keeps the three detector buttons in step with the logged-in user: they are enabled
            // only for a non-null user with a non-empty name and the admin flag.
            paramerterHelper.PropertyChanged += (o, propery) =>
                 {
                     if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                     {
                         if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
                         {
                             btnAdd.IsEnabled = true;
                             btnDelete.IsEnabled = true;
                             btnView.IsEnabled = true;
                         }
                         else
                         {
                             btnAdd.IsEnabled = false;
                             btnDelete.IsEnabled = false;
                             btnView.IsEnabled = false;
                         }
                     }
                 };

            // State query, picker filling and detector loading wait for Loaded, when the named
            // controls exist and are in the tree.
            this.Loaded += new RoutedEventHandler(SecurityControl_Loaded);
        }

        void SecurityControl_Loaded(object sender, RoutedEventArgs e)
        {
            SecurityCheckState();
            // Same admin rule as the PropertyChanged handler, applied here because that handler
            // runs only when CurrentUser changes, not for a user already set.
            if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
            {
                btnAdd.IsEnabled = true;
                btnDelete.IsEnabled = true;
                btnView.IsEnabled = true;
            }
            else
            {
                btnAdd.IsEnabled = false;
                btnDelete.IsEnabled = false;
                btnView.IsEnabled = false;
            }
            List<int> listYear = new List<int>();
            List<int> listMonth = new List<int>();
            List<int> listDay = new List<int>();
            List<int> listHour = new List<int>();
            List<int> listMinute = new List<int>();
            List<int> listSecond = new List<int>();
            // One loop over 0 to 60 fills every list, each guarded by its own bound, so hours get
            // 0 to 23 and minutes and seconds 0 to 59.
            for (int i = 0; i <= 60; i++)
            {
                if (i < 10)
                {
                    listYear.Add(DateTime.Now.Year + i);
                }
                if (i < 12)
                {
                    listMonth.Add(i + 1);
                }
                if (i < 31)
                {
                    listDay.Add(i + 1);
                }
                if (i < 24)
                {
                    listHour.Add(i);
                }
                if (i < 60)
                {
                    listMinute.Add(i);
                    listSecond.Add(i);
                }
            }
            cbbDelay_Hour.ItemsSource = listHour;
            cbbDelay_Minute.ItemsSource = listMinute;
            cbbDelay_Second.ItemsSource = listSecond;
            LoadDetector();
        }

        /// <summary>
        /// Returns at once; the buttons change only later, when the reply arrives in the Completed
        /// callback.
        /// </summary>
        public void SecurityCheckState()
        {
            var data = CommandHelper.GenerateALARMCheckString();
            var args = new SocketAsyncEventArgs();
            args.Completed += delegate(SocketAsyncEventArgs seg)
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        // The reply is reduced to its bare value by removing the fixed check
                        // prefix and the closing '#'. A reply such as
                        // "*EVLEBEX*SECURITY*CHECK*255#" becomes "255".
                        string dataStr = args.Data.ToString().Replace("*EVLEBEX*SECURITY*CHECK*", "").Replace("#", "");
                        // Exact matches only: "0" leaves only arming possible, "255" only
                        // disarming, and any other reply enables both.
                        if (dataStr == "0")
                        {
                            btnALARM.IsEnabled = true;
                            btnDISALARM.IsEnabled = false;
                        }
                        else if (dataStr == "255")
                        {
                            btnALARM.IsEnabled = false;
                            btnDISALARM.IsEnabled = true;
                        }
                        else
                        {
                            btnALARM.IsEnabled = true;
                            btnDISALARM.IsEnabled = true;
                        }
                    }));
                }
                else
                {
                    // A failed query brings no state, which is treated as an unknown value: both
                    // buttons are enabled, on the UI thread.
                    this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        btnALARM.IsEnabled = true;
                        btnDISALARM.IsEnabled = true;
                    }));
                }
            };
            // The Completed handler is attached before sending so the reply cannot be missed.
            commonHelper.SendAsync(data, args);
        }

        private void LoadDetector()
        {
            // Both filters are passed as empty strings.
            List<DetectorEntity> list = DataManager.GetDetectorList(string.Empty, string.Empty);
            // Cleared first, since Loaded fires each time the control re-enters the visual tree.
            _entityList.Clear();
            list.ForEach(f => _entityList.Add(f));
            // Assigning the same collection again is harmless, because it is the one already
            // cleared and refilled.
            this.lvDetector.ItemsSource = _entityList;
        }


        private void SecuritySetting_Click(object sender, RoutedEventArgs e)
        {
            // Immediate mode sends flag 0 with the current time; delay mode sends flag 1 with a
            // time of day.
            int switchFlag = 0;
            DateTime enableTime = DateTime.Now;
            if (rbImmediately.IsChecked == true)
            {
                switchFlag = 0;
                enableTime = DateTime.Now;
            }
            else if (rbDelay.IsChecked == true)
            {
                switchFlag = 1;
                int hour = 0;
                int minute = 0;
                int second = 0;
                try
                {
                    // With no hour chosen SelectedItem is null, so ToString throws, the catch
                    // shows the message and the method returns before any command is built or
                    // sent; minute and second follow the same path.
                    hour = int.Parse(cbbDelay_Hour.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(App.Resource("SecurityControl_Hour"));
                    return;
                }
                try
                {
                    minute = int.Parse(cbbDelay_Minute.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(App.Resource("SecurityControl_Minute"));
                    return;
                }
                try
                {
                    second = int.Parse(cbbDelay_Second.SelectedItem.ToString());
                }
                catch (Exception ex)
                {
                    MessageBox.Show(App.Resource("SecurityControl_Second"));
                    return;
                }
                // The delay is a clock time today, not an offset from now: choosing 14, 30 and 0
                // gives today's date at 14:30:00.
                enableTime = DateTime.Now.Date.Add(new TimeSpan(hour, minute, second));
            }
            else
            {
                MessageBox.Show(App.Resource("SecurityControl_Mode"));
                return;
            }

            string commandName = string.Empty;
            string data = string.Empty;
            // The button that raised the click decides whether the arm or the disarm command is
            // generated.
            if (sender.Equals(btnALARM))
            {
                commandName = App.Resource("On");
                data = CommandHelper.GenerateALARMString(switchFlag, enableTime);
            }
            else if (sender.Equals(btnDISALARM))
            {
                commandName = App.Resource("Off");
                data = CommandHelper.GenerateDISALARMString(switchFlag, enableTime);
            }

            var args = new SocketAsyncEventArgs();
            args.Completed += delegate(SocketAsyncEventArgs seg)
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                    {
                        string str_Content = args.Data.ToString();
                        // The user always sees the receipt text, prefixed by the command name,
                        // whether or not it was an OK receipt.
                        string str_Message = App.Resource("SetValue") + string.Format("{0},{1}.", commandName, CommandHelper2.ReceiptMessageConverter(str_Content));
                        MainWindow.ShowMessage(str_Message);
                        // Only an OK receipt changes the state: the button that was pressed becomes
                        // disabled and the other one enabled, which mirrors the state
                        // SecurityCheckState would show afterwards.
                        if (!App.Resource("MessageDic1").Equals(CommandHelper2.ReceiptMessageConverter(str_Content), StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                        // The captured sender tells the callback which button started this
                        // command.
                        if (sender.Equals(btnALARM))
                        {
                            btnALARM.IsEnabled = false;
                            btnDISALARM.IsEnabled = true;
                        }
                        else if (sender.Equals(btnDISALARM))
                        {

                            btnALARM.IsEnabled = true;
                            btnDISALARM.IsEnabled = false;
                        }
                    }));
                }
                else
                {
                    // The command failed, so the state stays as it was and only the error is
                    // shown, on the UI thread.
                    this.Dispatcher.BeginInvoke((ThreadStart)(() => MainWindow.ShowMessage(args.Error.Message)));
                }
            };
            commonHelper.SendAsync(data, args);
        }

        private int GetNewDetectorIndex()
        {
            // An empty list starts numbering at 1.
            if (_entityList == null || _entityList.Count <= 0)
            {
                return 1;
            }
            else
            {
                // The new index follows the highest one in use, not the count: indices 1, 2 and 5
                // give 6, so gaps left by deletions are not refilled.
                var maxIndex = _entityList.Select(item => item.Index).Max();
                return maxIndex + 1;
            }
        }

        private void BtnDetector_Click(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(btnAdd))
            {
                // Filled with defaults, a running index and a generated name before the dialog,
                // which edits this object directly.
                DetectorEntity entity = new DetectorEntity();
                entity.Index = GetNewDetectorIndex();
                entity.Enabled = true;
                entity.Name = App.Resource("SecurityControl_Device") + entity.Index;
                entity.ImgIco = "default";

                DetectorDetail detail = new DetectorDetail(entity);
                if ((bool)detail.ShowDialog())
                {
                    // The row is inserted only after the dialog returns true; the returned ID is
                    // stored on the entity so a later delete can find the row.
                    entity.ID = DataManager.InsertDetectorEntity(entity);
                    paramerterHelper.ChangeDataVersion();
                    // Adding to the bound collection makes the new row appear without reloading
                    // from the database.
                    _entityList.Add(entity);
                }
            }
            else if (sender.Equals(btnView))
            {
                // Does nothing when no row is selected.
                if (lvDetector.SelectedItem is DetectorEntity)
                {
                    var entity = lvDetector.SelectedItem as DetectorEntity;
                    DetectorDetail detail = new DetectorDetail(entity);
                    if ((bool)detail.ShowDialog())
                    {
                        // The dialog has already changed the listed entity, so that same object is
                        // written back.
                        DataManager.UpdateDetectorEntity(entity);
                        paramerterHelper.ChangeDataVersion();
                    }
                    else
                    {
                        // Cancelled edits stay on the listed entity, so the list is read again
                        // from the database.
                        LoadDetector();
                    }
                }
            }
            else if (sender.Equals(btnDelete))
            {
                // Deletion needs a selected row; otherwise a message is shown and nothing changes.
                if (lvDetector.SelectedItem == null)
                {
                    MessageBox.Show(App.Resource("SecurityControl_Delete"));
                    return;
                }
                var result = MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.YesNo);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    var entity = lvDetector.SelectedItem as DetectorEntity;
                    // The row is removed from the database by ID first, then from the bound
                    // collection so the list view drops it.
                    DataManager.DeleteDetectorEntity(entity.ID);
                    paramerterHelper.ChangeDataVersion();
                    _entityList.Remove(entity);
                }
            }
        }

        private void lvDetector_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click reuses the View path, including its check that the selection is a
            // DetectorEntity, and only while View is enabled, that is for an admin.
            if (btnView.IsEnabled)
            {
                // Event args are passed as null, which the click handler never reads.
                BtnDetector_Click(btnView, null);
            }
        }
    }
}
