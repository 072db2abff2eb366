/*
 * Shows one area's devices, scenes and tasks, and lets the user add, edit, delete, reorder, sort,
 * group and operate them. LoadData is the entry point: it fills the three lists from DataManager,
 * asks the host over TCP for each device's current state and turns that state into icon names. The
 * constructor subscribes to CommonHelper's status event, and that handler keeps the same
 * ListDeviceSource entries current as messages arrive. Picking a row in deviceListView stores it
 * in CurrentSelectedItem, and the context-menu actions work on that stored item. A control
 * button's short width animation ends by opening a control dialog chosen from the device's
 * commands and type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Data;
using Commun;
using System.Threading;

namespace BelraLix
{
    /// <summary>
    /// AreaDeviceList.xaml 的交互逻辑
    /// </summary>
    public partial class AreaDeviceList : UserControl, IMaxAndNormalState, ITranslateMove
    {
        #region 属性

        /// <summary>
        /// 选择的区域Id
        /// </summary>
        private int CurAreaId { get; set; }

        /// <summary>
        /// 当前区域设备资源.
        /// </summary>
        public List<DeviceEntity> ListDeviceSource { get; set; }

        /// <summary>
        /// 当前区域场景资源.
        /// </summary>
        public List<SceneEntity> ListSceneSource { get; private set; }

        /// <summary>
        /// 当前区域任务资源.
        /// </summary>
        public List<TaskEntity> ListTaskSource { get; private set; }

        /// <summary>
        /// 窗口变大效果动画
        /// </summary>
        private Storyboard MaxStateStoryboard { get; set; }

        /// <summary>
        /// 窗口回到最小状态动画
        /// </summary>
        private Storyboard NormalStateStoryboard { get; set; }

        /// <summary>
        /// 打开控制按钮动画
        /// </summary>
        private DoubleAnimation OpenBtnAnimation { get; set; }

        /// <summary>
        /// 关闭控制按钮动画
        /// </summary>
        private DoubleAnimation CloseBtnAnimation { get; set; }

        /// <summary>
        /// Played on a clicked control button: shrinks its width to zero and back, and its
        /// Completed handler opens the device's control dialog.
        /// </summary>
        private DoubleAnimation ControlBtnAnimation { get; set; }
        /// <summary>
        /// 保存当前点击了控制按钮的设备实体.
        /// </summary>
        private DeviceEntity SelectCurDeviceEntity { get; set; }



        /// <summary>
        /// Taken from SelectedIndex just before the list's selection is cleared; nothing shown here
        /// reads it afterwards.
        /// </summary>
        private int CurrentSelectedIndex { get; set; }

        /// <summary>
        /// The device row the user last picked, kept here because
        /// DeviceListViewSelectionChangedEvent clears the ListView's own selection; the edit,
        /// delete and move actions read it.
        /// </summary>
        private object CurrentSelectedItem { get; set; }

        /// <summary>
        /// 平移变换属性
        /// </summary>
        private TranslateTransform CurRt { get; set; }

        /// <summary>
        /// 公共方法类.
        /// </summary>
        private CommonHelper curCommonHelper { get; set; }

        /// <summary>
        /// 设备状态值.
        /// </summary>
        private List<string> DeviceSatue { get; set; }

        /// <summary>
        /// True means the device list is shown without grouping; LoadData and HeadOrderClickEvent
        /// read it to decide whether to call DeleteGroup or AddGroup.
        /// </summary>
        private bool IsSelectGroup { get; set; }

        /// <summary>
        /// Device type ids whose deletion also sends a delete order to the host, besides removing
        /// the database rows.
        /// </summary>
        private List<int> DeleteDeviceTypeID { get; set; }

        #endregion


        /// <summary>
        /// 默认构造
        /// </summary>
        public AreaDeviceList()
        {
            // Must run first: the storyboards below come from the control's resources and the
            // handlers use named elements such as deviceListView.
            this.InitializeComponent();

            this.CurAreaId = 0;
            // This shared helper raises ReceiveStatueDataEvent, which the handler subscribed at
            // the end of the constructor consumes.
            this.curCommonHelper = CommonHelper.Create();
            this.IsSelectGroup = true;
            // The state handlers compare these strings with the device type id turned into text,
            // for example type 14 becomes "14".
            this.DeviceSatue = new List<string>() { "11", "14", "15", "22", "51", "53", "69", "70" };
            //初始化窗口变换动画.
            this.MaxStateStoryboard = this.FindResource("MaxStateStoryboard") as Storyboard;
            // FindResource throws when a key is missing, so the "as" cast gives null only when the
            // resource has another type; SetWindowMaxWidth and SetWindowNormalWidth check for null
            // before Begin.
            this.NormalStateStoryboard = this.FindResource("NormalStateStoryboard") as Storyboard;
            //初始化开关控制按钮动画.
            this.OpenBtnAnimation = new DoubleAnimation();
            // Target width 33 reached over 600 ms; the close animation below goes to 0 over the
            // same time.
            this.OpenBtnAnimation.To = 33;
            this.OpenBtnAnimation.Duration = TimeSpan.FromMilliseconds(600);
            this.CloseBtnAnimation = new DoubleAnimation();
            this.CloseBtnAnimation.To = 0;
            this.CloseBtnAnimation.Duration = TimeSpan.FromMilliseconds(600);
            this.CurRt = new TranslateTransform();
            // The control's RenderTransform is this one instance, so TranslateMove can animate its
            // X directly.
            this.RenderTransform = this.CurRt;
            this.DeleteDeviceTypeID = new List<int>() { 69, 70 };

            //初始化展开面板动画.
            this.ControlBtnAnimation = new DoubleAnimation();
            this.ControlBtnAnimation.To = 0;
            // With AutoReverse the button shrinks to width 0 and grows back, 200 ms each way, and
            // Completed fires only after the return trip.
            this.ControlBtnAnimation.AutoReverse = true;
            this.ControlBtnAnimation.Duration = TimeSpan.FromMilliseconds(200);
            this.ControlBtnAnimation.Completed += (x, y) =>
            {
                // Null when the clicked button's DataContext was not a DeviceEntity; then no
                // dialog opens.
                if (SelectCurDeviceEntity == null) return;
                var device = SelectCurDeviceEntity;
               // Loads the type-level commands, those stored with DeviceID=0, for the clicked
               // device's type.
               string  wherestr = string.Format("and DeviceTypeID={0} and DeviceID=0", device.DeviceTypeID);
                List<CommandEntity> listCommand = DataManager.GetCommandEntityList(wherestr,string.Empty);
                // A type with exactly two commands, one with value "255" and one with "0", gets
                // the on/off dialog; for example, a type with commands 255, 0 and 128 has three
                // and falls through to the switch.
                if (listCommand.Count == 2)
                {
                    CommandEntity open = listCommand.FirstOrDefault(p => p.CommandTypeValue == "255");
                    CommandEntity close = listCommand.FirstOrDefault(p => p.CommandTypeValue == "0");
                    if (open != null && close != null)
                    {
                        new ControlSwitch(device).ShowDialog();
                        return;
                    }
                }
                // Types 13 and 14 get the dimmer, 15 the colour dialog, 31 and 33 the curtain, 63
                // the music dialog, and any other type the infrared dialog.
                switch (device.DeviceTypeID)
                {
                    case 13:
                    case 14:
                        new ControlDimmer(device).ShowDialog();
                        break;
                    case 15:
                        new ControlColor(device).ShowDialog();
                        break;
                    case 31:
                    case 33:
                        new ControlCurtain(device).ShowDialog();
                        break;
                    case 63:
                        new ControlMusic(device).ShowDialog();
                        break;
                    default:
                        new ControlInfrared(device).ShowDialog();
                        break;
                }
            };
            //接受Socket信息事件
            this.curCommonHelper.ReceiveStatueDataEvent += new CommonHelper.ReceiveStatueData(curCommonHelper_ReceiveStatueDataEvent);
        }

        /// <summary>
        /// 加载指定的区域.
        /// </summary>
        /// <param name="AreaId"></param>
        public AreaDeviceList(int AreaId)
            : this()
        {
            // Runs only after the chained default constructor, so the helper, the animations and
            // the status subscription are ready before data loads.
            this.LoadData(AreaId);
        }

        /// <summary>
        /// Reloads everything for AreaId: devices, their live state from the host, scenes and
        /// tasks; the add, edit-free menu actions and moves all come back through here.
        /// </summary>
        public void LoadData(int AreaId)
        {
            this.CurAreaId = AreaId;
            // Zero or negative ids return before any list is touched, so the lists keep showing
            // the previous area.
            if (this.CurAreaId <= 0)
                return;
            // The list is bound anew below, so an earlier selection no longer shows; edit, delete
            // and the moves act only on a device picked after this.
            this.CurrentSelectedItem = null;
            //1:绑定设备资源.
            string wherestr = string.Format(" And AreaID={0}", CurAreaId);
            string sortstr = "[Index]";
            // Sorted by [Index] so the list order matches the stored order the move actions swap.
            this.ListDeviceSource = DataManager.GetDeviceEntityList(wherestr, sortstr);
            if (this.ListDeviceSource.Count > 0)
            {
                this.deviceListView.ItemsSource = this.ListDeviceSource;
                // A new ItemsSource gets a new default view without grouping, so the grouping
                // choice is set again here.
                if (IsSelectGroup)
                {
                    this.DeleteGroup();
                }
                else
                {
                    this.AddGroup();
                }
            }
            else
            {
                // An empty area clears the binding rather than binding an empty list.
                this.deviceListView.ItemsSource = null;
            }
            string areaDeviceStateOrder = DeviceOrderCode.GetAreaDeviceState(this.CurAreaId.ToString());
            // A synchronous request to the host on the calling thread; when Result is false the
            // state step is skipped and the icons stay as loaded.
            StringResult result = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, areaDeviceStateOrder);
            if (result.Result)
            {
                string resualt = string.Empty;
                var strstate = result.StringValue.Split('*');
                // Only the text after the last '*' holds the states, as "id:value;" pairs; for
                // example "x*5:0;7:255;" leaves "5:0;7:255;".
                resualt = strstate[strstate.Length - 1];
                string[] states = resualt.Split(';');
                // The loop stops one short because the reply ends with ';', whose split leaves an
                // empty last entry; "5:0;7:255;" yields "5:0", "7:255" and "", and only the first
                // two are read.
                for (int i = 0; i < states.Length - 1; i++)
                {
                    string device = states[i].Split(':')[0];
                    string value = states[i].Split(':')[1];
                    // The host reports devices by database ID as text; an ID not in this area's
                    // list is ignored.
                    var de = ListDeviceSource.Where(p => p.ID.ToString() == device).FirstOrDefault<DeviceEntity>();
                    if (de != null)
                    {
                        int indexDevIco = ListDeviceSource.IndexOf(de);
                        ListDeviceSource[indexDevIco].State = value;
                        // For the listed types only state "0" changes the icon, by adding the
                        // "close_" prefix; any other value keeps the stored icon.
                        if (DeviceSatue.Contains(de.DeviceTypeID.ToString()))
                        {
                            if (value == "0")
                            {
                                ListDeviceSource[indexDevIco].ImgIco = "close_" + de.ImgIco;
                            }
                        }
                        // Type 32 takes one of three fixed icons: "d15.png" for "0", "d17.png" for
                        // "255" and "d16.png" for any other value.
                        if (de.DeviceTypeID == 32)
                        {
                            if (value == "0")
                            {
                                ListDeviceSource[indexDevIco].ImgIco = "d15.png";
                            }
                            else if (value == "255")
                            {
                                ListDeviceSource[indexDevIco].ImgIco = "d17.png";
                            }
                            else
                            {
                                ListDeviceSource[indexDevIco].ImgIco = "d16.png";
                            }

                        }
                    }
                }
            }
            // Scenes and tasks load after the device states and whether or not the host replied.
            wherestr = string.Format("And Scene.AreaID={0}", this.CurAreaId);
            sortstr = string.Empty;
            ListSceneSource = DataManager.GetSceneList(wherestr, sortstr);
            // A null or empty list clears the ListBox binding.
            if (ListSceneSource != null && ListSceneSource.Count > 0)
                sceneListBox.ItemsSource = ListSceneSource;
            else
            {
                sceneListBox.ItemsSource = null;
            }
            wherestr = string.Format("And task.AreaID={0}", this.CurAreaId);
            sortstr = string.Empty;
            ListTaskSource = DataManager.GetTaskList(wherestr, sortstr);
            if (ListTaskSource != null && ListTaskSource.Count > 0)
                taskListBox.ItemsSource = ListTaskSource;
            else
            {
                taskListBox.ItemsSource = null;
            }
        }

        #region IMaxAndNormalState接口实现

        /// <summary>
        /// 设置窗口变大。
        /// </summary>
        public void SetWindowMaxWidth()
        {
            // Null when the resource was not a Storyboard; then the call does nothing.
            if (this.MaxStateStoryboard != null)
                this.MaxStateStoryboard.Begin();
        }

        /// <summary>
        /// 设置窗口恢复正常。
        /// </summary>
        public void SetWindowNormalWidth()
        {
            if (this.NormalStateStoryboard != null)
                this.NormalStateStoryboard.Begin();
        }

        #endregion

        #region UI事件代理

        /// <summary>
        /// UserControl加载事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControlLoadedEvent(object sender, RoutedEventArgs e)
        {
            //必须安装这个UserControl加载事件来查找ScrollViewer.
            var devicebd = this.deviceListView.Template.FindName("Bd", this.deviceListView) as Border;

            // Requires the template to contain a Border named "Bd" whose direct child is the
            // ScrollViewer; the same holds for the scene and task lists below.
            ScrollViewer deviceScrollViewer = (ScrollViewer)devicebd.Child;
            // The scroll bar appears only while the pointer is over the list and hides again when
            // it leaves.
            this.deviceListView.MouseEnter += (x, y) =>
            {
                deviceScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            };
            this.deviceListView.MouseLeave += (x, y) =>
            {
                deviceScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            };
            var scenebd = this.sceneListBox.Template.FindName("Bd", this.sceneListBox) as Border;
            ScrollViewer sceneScrollViewer = (ScrollViewer)scenebd.Child;
            this.sceneListBox.MouseEnter += (x, y) =>
            {
                sceneScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            };
            this.sceneListBox.MouseLeave += (x, y) =>
            {
                sceneScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            };
            var taskbd = this.taskListBox.Template.FindName("Bd", this.taskListBox) as Border;

            ScrollViewer taskScrollViewer = (ScrollViewer)taskbd.Child;
            this.taskListBox.MouseEnter += (x, y) =>
            {
                taskScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            };
            this.taskListBox.MouseLeave += (x, y) =>
            {
                taskScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            };

        }


        /// <summary>
        /// 右键菜单点击事件代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RightMenuItemClickEvent(object sender, RoutedEventArgs e)
        {
            // Other items in the menu, such as separators, can raise the routed Click too; only a
            // MenuItem goes on.
            if (!(e.OriginalSource is MenuItem))
                return;
            var menuItem = e.OriginalSource as MenuItem;

            //3:添加设备.
            if (menuItem.Name == "add")
            {
                AreaEntity area = new AreaEntity();
                area.AreaID = this.CurAreaId;
                // The new device belongs to the current area and starts with Index 1; its type is
                // copied only when the list's selected item is a DeviceTypeEntity.
                DeviceEntity entity = new DeviceEntity();
                entity.AreaID = area.AreaID;
                entity.AreaName = area.AreaName;
                entity.Enabled = true;
                entity.Index = 1;
                if (this.deviceListView.SelectedItem is DeviceTypeEntity)
                {
                    entity.DeviceTypeID = (this.deviceListView.SelectedItem as DeviceTypeEntity).ID;
                    entity.DeviceTypeName = (this.deviceListView.SelectedItem as DeviceTypeEntity).DeviceTypeName;
                }
                DeviceDetail deviceWin = new DeviceDetail(entity);
                // Nothing is written unless the dialog returns true.
                if (deviceWin.ShowDialog().Value)
                {
                    // The insert returns the new ID, which the command, video and custom-command
                    // rows below need as their link.
                    entity.ID = DataManager.InsertDeviceEntity(entity);
                    // The commands DeviceDetail gave it (its type's) become the device's own.
                    DataManager.SaveDeviceCommands(entity);
                    if (entity.Video != null)
                    {
                        entity.Video.NAME = entity.DeviceName;
                        DataManager.InsertVedioEntity(entity.ID, entity.Video);
                    }
                    // Each custom command is stamped with the device ID, then saved to get its own
                    // ID, which is in turn stamped into its detail rows before they are saved.
                    for (int i = 0; i < entity.ListComcmd.Count; i++)
                    {
                        entity.ListComcmd[i].DevID = entity.ID;
                        entity.ListComcmd[i].ID = DataManager.InsertOrUpdateComcmdEntity(entity.ListComcmd[i]);
                        for (int j = 0; j < entity.ListComcmd[i].ListComcmdDetail.Count; j++)
                        {
                            entity.ListComcmd[i].ListComcmdDetail[j].ComCmdID = entity.ListComcmd[i].ID;
                            DataManager.InsertOrUpdateComcmdDetailEntity(entity.ListComcmd[i].ListComcmdDetail[j]);
                        }
                    }
                    ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                    helper.IsDisplayDeviceType = helper.IsDisplayDeviceType;
                    helper.ChangeDataVersion();
                    // Reloading brings the new device into the list with its state from the host.
                    LoadData(CurAreaId);
                    MessageBox.Show(App.Resource("Save_AreaDeviceList"));
                }
            }
            //5:编辑设备.
            else if (menuItem.Name == "edit")
            {
                // Acts on the stored selection only; with no device picked the click does nothing.
                if (!(this.CurrentSelectedItem is DeviceEntity))
                    return;
                DeviceEntity entity = (DeviceEntity)this.CurrentSelectedItem;
                DeviceDetail deviceWin = new DeviceDetail(entity);
                if (deviceWin.ShowDialog().Value)
                {
                    // The device's stored commands are deleted and then saved again, so they match
                    // what the dialog left on the entity.
                    DataManager.UpdateDeviceEntity(entity);
                    DataManager.DeleteCommandEntityList(entity.ID);
                    DataManager.SaveDeviceCommands(entity);
                    if (entity.Video != null)
                    {
                        entity.Video.NAME = entity.DeviceName;
                        DataManager.InsertVedioEntity(entity.ID, entity.Video);
                    }
                    // Custom commands are updated as they are; each detail row takes the ID
                    // already on its parent command.
                    for (int i = 0; i < entity.ListComcmd.Count; i++)
                    {
                        DataManager.InsertOrUpdateComcmdEntity(entity.ListComcmd[i]);
                        for (int j = 0; j < entity.ListComcmd[i].ListComcmdDetail.Count; j++)
                        {
                            entity.ListComcmd[i].ListComcmdDetail[j].ComCmdID = entity.ListComcmd[i].ID;
                            DataManager.InsertOrUpdateComcmdDetailEntity(entity.ListComcmd[i].ListComcmdDetail[j]);
                        }
                    }
                    // The list is not reloaded here; Refresh on the entity is what is left to
                    // update the edited row.
                    entity.Refresh();
                    MessageBox.Show(App.Resource("Save_AreaDeviceList"));
                }
            }
            //6:删除选中项.
            else if (menuItem.Name == "delete")
            {
                if (this.CurrentSelectedItem == null)
                    return;
                var result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                // Answering No leaves the stored selection and the data as they were.
                if (result == MessageBoxResult.No)
                    return;
                //7:删除区域.
                if (this.CurrentSelectedItem is AreaEntity)
                {
                    AreaEntity entity = (AreaEntity)this.CurrentSelectedItem;
                    DataManager.DeleteAreaEntity(entity.AreaID);
                    ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                    helper.ChangeDataVersion();
                    (this.deviceListView.ItemsSource as ObservableCollection<AreaEntity>).Remove(entity);
                    MessageBox.Show("删除成功.");
                }
                //8:删除设备.
                if (this.CurrentSelectedItem is DeviceEntity)
                {
                    DeviceEntity entity = (DeviceEntity)this.CurrentSelectedItem;
                    // The device row, its scene commands and its task conditions are removed
                    // together through one call to DbHelper.ExecuteNonQuery.
                    string conmand1 = string.Format(" Delete From Devices where Id={0}", entity.ID);
                    string conmand2 = string.Format(" Delete From SceneCommands Where DeviceID={0} ", entity.ID);
                    string conmand3 = string.Format(" Delete From TaskCondition Where DevID={0} ", entity.ID);
                    var deleteResult = DbHelper.ExecuteNonQuery(new List<string>() { conmand1, conmand2, conmand3 });
                    // On failure the error is logged and shown, and the host is not told.
                    if (!deleteResult.BoolValue)
                    {
                        Logs.LogWrite(deleteResult.ErrorMessage);
                        MessageBox.Show("删除失败.+\r\n 原因" + deleteResult.ErrorMessage);
                    }
                    else
                    {
                        ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                        helper.ChangeDataVersion();
                        // Only the listed types also send a delete order to the host; deleting any
                        // other type shows no message.
                        if (DeleteDeviceTypeID.Contains(entity.DeviceTypeID))
                        {
                            string delOrder = DeviceOrderCode.GetDeleteDeviceTypeIdOrder(entity.ID.ToString());
                            // The host request runs on a background thread so the dialog does not
                            // wait on the network; IsBackground lets the app exit while it runs.
                            new Thread(() =>
                            {
                                StringResult data = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, delOrder);
                                string message = "删除成功.";
                                if (data.Result)
                                {

                                }
                                else
                                {
                                    Logs.LogWrite(data.ErrorMessage);
                                    message += "但是与主机通信失败.";
                                }
                                // MessageBox is shown through the Dispatcher so it opens on the
                                // control's UI thread, reporting success, or success with a failed
                                // host exchange.
                                this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        MessageBox.Show(message);
                                    }));
                            })
                            {
                                IsBackground = true
                            }.Start();
                        }
                    }
                }
                // Runs after either branch, so the list reflects the database whatever the result.
                LoadData(CurAreaId);
            }
            else if (menuItem.Name == "alldelete")
            {
                var result = MessageBox.Show(App.Resource("AllDelete1_AreaDeviceList"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                    return;
                // Deletes every Devices row of the current area in one statement; this branch does
                // not touch scene commands, task conditions or the host.
                string sqlcommand = string.Format(" Delete From Devices where areaid={0}", CurAreaId);
                var reuslt = DbHelper.ExecuteNonQuery(sqlcommand);
                if (!reuslt.Result)
                {
                    Logs.LogWrite(reuslt.ErrorMessage);
                    MessageBox.Show(reuslt.ErrorMessage);
                }
                // Reloads even after a failure, so the list shows what the database holds.
                LoadData(CurAreaId);
            }
            else if (menuItem.Name == "group")
            {
                // Reads IsChecked before flipping it at the end; a checked item turns grouping
                // off, and an unchecked one turns it on.
                this.IsSelectGroup = menuItem.IsChecked;
                if (this.IsSelectGroup)
                {
                    this.DeleteGroup();
                    // The header names the action the next click will take: with grouping off it
                    // offers to group.
                    menuItem.Header = App.Resource("SelectGroup_AreaDeviceList");
                }
                else
                {
                    this.AddGroup();
                    menuItem.Header = App.Resource("CancelSelectGroup_AreaDeviceList");
                }
                // Flipped by hand, so the next click reads the opposite value and the two branches
                // alternate.
                menuItem.IsChecked = !menuItem.IsChecked;
            }
            else if (menuItem.Name == "upMove")
            {
                if (this.CurrentSelectedItem == null)
                    return;
                var dev = this.CurrentSelectedItem as DeviceEntity;
                if (dev == null)
                    return;
                // The position in ListDeviceSource, not in the view, decides the neighbour;
                // position 0 stops with a message.
                var indexnow = this.ListDeviceSource.IndexOf(dev);
                if (indexnow == 0)
                {
                    MessageBox.Show("已经是顶行。");
                    return;
                }
                var devobject = this.ListDeviceSource[indexnow - 1];
                // The two rows swap their Index values; for example the device at position 2 with
                // Index 5 and its neighbour with Index 3 end with 3 and 5.
                var tem = dev.Index;
                dev.Index = devobject.Index;
                devobject.Index = tem;
                List<string> ListSqlCommand = new List<string>();
                ListSqlCommand.Add(string.Format("Update Devices set [Index]={0} where ID={1} ", dev.Index, dev.ID));
                ListSqlCommand.Add(string.Format("Update Devices set [Index]={0} where ID={1} ", devobject.Index, devobject.ID));
                // Both updates go to the database in one ExecuteNonQuery call; the list is
                // reordered only when it reports success.
                var updateResult = DbHelper.ExecuteNonQuery(ListSqlCommand);
                if (!updateResult.Result)
                {
                    MessageBox.Show("更新数据失败.");
                }
                else
                {
                    // OrderBy builds a new list, so ItemsSource is set again to show the new
                    // order.
                    this.ListDeviceSource = this.ListDeviceSource.OrderBy(p => p.Index).ToList();
                    this.deviceListView.ItemsSource = this.ListDeviceSource;
                }
            }
            else if (menuItem.Name == "downMove")
            {
                if (this.CurrentSelectedItem == null)
                    return;
                var dev = this.CurrentSelectedItem as DeviceEntity;
                if (dev == null)
                    return;
                // The mirror of upMove: the last position stops with a message, and otherwise the
                // next row's Index is swapped.
                var indexnow = this.ListDeviceSource.IndexOf(dev);
                if (indexnow == this.ListDeviceSource.Count - 1)
                {
                    MessageBox.Show("已经是末行。");
                    return;
                }
                var devobject = this.ListDeviceSource[indexnow + 1];
                var tem = dev.Index;
                dev.Index = devobject.Index;
                devobject.Index = tem;
                List<string> ListSqlCommand = new List<string>();
                ListSqlCommand.Add(string.Format("Update Devices set [Index]={0} where ID={1} ", dev.Index, dev.ID));
                ListSqlCommand.Add(string.Format("Update Devices set [Index]={0} where ID={1} ", devobject.Index, devobject.ID));
                var updateResult = DbHelper.ExecuteNonQuery(ListSqlCommand);
                if (!updateResult.Result)
                {
                    MessageBox.Show("更新数据失败.");
                }
                else
                {
                    this.ListDeviceSource = this.ListDeviceSource.OrderBy(p => p.Index).ToList();
                    this.deviceListView.ItemsSource = this.ListDeviceSource;
                }
            }
            else if (menuItem.Name == "sortIndex")
            {
                // Puts the list back in stored Index order, undoing a sort by name or type from
                // the column headers.
                this.ListDeviceSource = this.ListDeviceSource.OrderBy(p => p.Index).ToList();
                this.deviceListView.ItemsSource = this.ListDeviceSource;
            }
        }


        /// <summary>
        /// 列标题排序点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeadOrderClickEvent(object sender, RoutedEventArgs e)
        {
            // Header sorting works on the bound list only when it is a List<DeviceEntity>; with no
            // devices bound it does nothing.
            var list = this.deviceListView.ItemsSource as List<DeviceEntity>;
            if (list == null)
                return;
            Button btn = (Button)sender;
            string btnName = btn.Name;
            // The Tag holds the next direction: "0" sorts ascending and stores "1", any other
            // value sorts descending and stores "0", so clicks alternate.
            string tag = btn.Tag.ToString();
            if (btnName == "nameBtn")
            {
                if (tag == "0")
                {
                    list = list.OrderBy(p => p.DeviceName).ToList();
                    btn.Tag = "1";
                }
                else
                {
                    list = list.OrderByDescending(p => p.DeviceName).ToList();
                    btn.Tag = "0";
                }
            }
            if (btnName == "typeBtn")
            {
                if (tag == "0")
                {
                    list = list.OrderBy(p => p.DeviceTypeName).ToList();
                    btn.Tag = "1";
                }
                else
                {
                    list = list.OrderByDescending(p => p.DeviceTypeName).ToList();
                    btn.Tag = "0";
                }
            }
            // The sorted copy is bound, but ListDeviceSource keeps its Index order for the move
            // actions.
            this.deviceListView.ItemsSource = list;
            // The new list gets a new default view, so the grouping choice is applied to it again.
            if (this.IsSelectGroup)
            {
                this.DeleteGroup();
            }
            else
            {
                this.AddGroup();
            }

        }

        /// <summary>
        /// 控制按钮单项点击事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContolButtonClickEvent(object sender, RoutedEventArgs e)
        {
            Button deviceControlBtn = (Button)sender;
            // Stored before the animation starts so its Completed handler knows which device to
            // open.
            this.SelectCurDeviceEntity = deviceControlBtn.DataContext as DeviceEntity;
            // The animation object is shared by all control buttons; starting it on a button plays
            // the shrink-and-return and then opens the dialog.
            deviceControlBtn.BeginAnimation(Button.WidthProperty, ControlBtnAnimation);
        }

        /// <summary>
        /// 控制按钮单项鼠标移动进入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlBtnMouseEnterEvent(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// 控制按钮单项鼠标移动离开事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlBtnMouseLeaveEvent(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// 设备列表选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceListViewSelectionChangedEvent(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedIndex at the end raises this event again with no selection; this
            // return ends that second call.
            if (this.deviceListView.SelectedItem == null)
                return;
            int Count = (this.deviceListView.ItemsSource as List<DeviceEntity>).Count;
            // Every row whose container exists gets a transparent background; rows without a
            // container are skipped.
            for (int i = 0; i < Count; i++)
            {
                var ListItem = (ListViewItem)this.deviceListView.ItemContainerGenerator.ContainerFromIndex(i);
                if (ListItem == null)
                    continue;
                GetSelectBackground(ListItem, Colors.Transparent);
            }

            var item = (ListViewItem)this.deviceListView.ItemContainerGenerator.ContainerFromItem(this.deviceListView.SelectedItem);
            // The picked row is painted red through its template's "SelectBackground" Border
            // instead of the ListView's own selection look.
            GetSelectBackground(item, Colors.Red);

            this.CurrentSelectedIndex = this.deviceListView.SelectedIndex;
            this.CurrentSelectedItem = this.deviceListView.SelectedItem;
            // Clearing the selection lets the same row raise SelectionChanged again when clicked
            // next time.
            this.deviceListView.SelectedIndex = -1;
        }

        /// <summary>
        /// ListView显示右坍菜单时事件代理。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceListViewOpeningContextMenuEvent(object sender, ContextMenuEventArgs e)
        {
            // Selection is cleared after each pick, so this usually goes on; with a selected item
            // the menu keeps its previous enabled state.
            if (this.deviceListView.SelectedItem != null)
                return;
            ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            ListView listView = sender as ListView;
            foreach (FrameworkElement fw in listView.ContextMenu.Items)
            {
                if (!(fw is MenuItem)) continue;
                // Each MenuItem is enabled only for a current user with IsAdmin; with no current
                // user every item is disabled.
                if (helper.CurrentUser != null && helper.CurrentUser.IsAdmin)
                {
                    fw.IsEnabled = true;
                }
                else
                {
                    fw.IsEnabled = false;
                }
            }

        }

        /// <summary>
        /// 场景执行事件点击代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSceneExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                SceneEntity scene = btn.DataContext as SceneEntity;
                ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                // The last argument is 1 here and 2 in the forced variant below; otherwise the two
                // handlers build the same scene command.
                string comman = CommandHelper.sceneCommand(1, helper.IMEI, scene.SceneID, 1);
                // A helper separate from the one whose status events update the device list.
                CommonHelper common = CommonHelper.Create();

                var args = new Commun.SocketAsyncEventArgs();
                // The reply is only written to the console; the UI does not change.
                args.Completed += (e1) =>
                {
                    var msg = args.Data.ToString();
                    Console.WriteLine("reMessage:" + msg);
                };
                // Receiving is started before the send, so a reply can come in.
                common.StartRevice();
                common.SendAsync(comman, args);

            }
            catch (Exception ex)
            {
                // The error is shown and logged; the forced variant below only shows it.
                MessageBox.Show(ex.Message);
                Logs.LogWrite(ex);
            }
        }
        /// <summary> 
        /// 场景强制执行事件点击代理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSceneForceExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                SceneEntity scene = btn.DataContext as SceneEntity;
                ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                string comman = CommandHelper.sceneCommand(1, helper.IMEI, scene.SceneID, 2);
                CommonHelper common = CommonHelper.Create();

                var args = new Commun.SocketAsyncEventArgs();
                args.Completed += (e1) =>
                {
                    var msg = args.Data.ToString();
                    Console.WriteLine("reMessage:" + msg);
                };
                common.StartRevice();
                common.SendAsync(comman, args);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 任务Off事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickOffEvent(object sender, MouseButtonEventArgs e)
        {
            // Clicking the Off image switches the task's images to show On and sends the task
            // order "ON" to the host.
            TaskEntity curTask = ((Image)sender).DataContext as TaskEntity;
            curTask.OffVisibility = System.Windows.Visibility.Collapsed;
            curTask.OnVisibility = System.Windows.Visibility.Visible;
            string order = CommandHelper.taskCommand(1, App.ParameterHelper.IMEI, curTask.ID, "ON");
            // A synchronous request on the UI thread; a failed request is logged and shown, and
            // the images keep their new visibility.
            StringResult result = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, order);
            if (!result.Result)
            {
                Logs.LogWrite(result.ErrorMessage);
                MessageBox.Show(result.ErrorMessage);
            }
        }

        /// <summary>
        /// 任务On事件.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickOnEvent(object sender, MouseButtonEventArgs e)
        {
            // The mirror of ClickOffEvent: the On image switches to Off and sends "OFF".
            TaskEntity curTask = ((Image)sender).DataContext as TaskEntity;
            curTask.OnVisibility = System.Windows.Visibility.Collapsed;
            curTask.OffVisibility = System.Windows.Visibility.Visible;
            string order = CommandHelper.taskCommand(1, App.ParameterHelper.IMEI, curTask.ID, "OFF");
            StringResult result = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, order);
            if (!result.Result)
            {
                Logs.LogWrite(result.ErrorMessage);
                MessageBox.Show(result.ErrorMessage);
            }
        }
        #endregion

        #region 事件订阅

        /// <summary>
        /// Handles one status message of the form "id:value;...": the text before ':' is the device
        /// ID and the text between ':' and the first ';' is the value.
        /// </summary>
        private void curCommonHelper_ReceiveStatueDataEvent(string Message)
        {
            string[] message = Message.Split(':');
            // Expects a ':' in Message; without one message[1] does not exist and the split
            // throws.
            string[] message1 = message[1].Split(';');
            string device = message[0];
            string value = message1[0];

            var de = ListDeviceSource.Where(p => p.ID.ToString() == device).FirstOrDefault<DeviceEntity>();
            if (de == null)
                return;
            // A value equal to the stored state changes nothing, so repeated reports leave the
            // icon alone.
            if (de.State == value)
                return;
            var indexDevIco = ListDeviceSource.IndexOf(de);
            // For the listed types the icon and state toggle from the stored state, not from the
            // received value: "255" becomes "0" and any other becomes "255".
            if (DeviceSatue.Contains(de.DeviceTypeID.ToString()))
            {
                if (de.State == "255")
                {
                    // For example, stored state "255" with icon "d3.png" becomes "close_d3.png"
                    // and state "0".
                    ListDeviceSource[indexDevIco].ImgIco = "close_" + de.ImgIco;
                    ListDeviceSource[indexDevIco].State = "0";
                }
                else
                {
                    // Takes the part after the first '_', so "close_d3.png" becomes "d3.png"; the
                    // icon must hold a '_' for state[1] to exist.
                    string[] state = ListDeviceSource[indexDevIco].ImgIco.Split('_');
                    ListDeviceSource[indexDevIco].ImgIco = state[1];
                    ListDeviceSource[indexDevIco].State = "255";
                }
            }
            // Type 32 follows the received value: "0" gives "d15.png", "255" gives "d17.png" and
            // anything else "d16.png", and the value is stored as the state.
            if (de.DeviceTypeID == 32)
            {
                if (value == "0")
                {
                    ListDeviceSource[indexDevIco].ImgIco = "d15.png";
                    ListDeviceSource[indexDevIco].State = value;
                }
                else if (value == "255")
                {
                    ListDeviceSource[indexDevIco].ImgIco = "d17.png";
                    ListDeviceSource[indexDevIco].State = value;
                }
                else
                {
                    ListDeviceSource[indexDevIco].ImgIco = "d16.png";
                    ListDeviceSource[indexDevIco].State = value;
                }

            }
        }

        #endregion

        /// <summary>
        /// 为设备列表的背景赋值。
        /// </summary>
        /// <param name="Item"></param>
        /// <param name="SelectColor"></param>
        private void GetSelectBackground(ListViewItem Item, Color SelectColor)
        {
            // Finds the row's ContentPresenter, then the "SelectBackground" Border inside its data
            // template; the template must contain that Border.
            var ContentPresent = Commun.CommonMethod.FindVisualChild<ContentPresenter>(Item);
            var ContentTemplate = ContentPresent.ContentTemplate;
            var Background = ContentTemplate.FindName("SelectBackground", ContentPresent) as Border;
            Background.Background = new SolidColorBrush(SelectColor);
        }
        #region ITranslateMove接口实现

        /// <summary>
        /// 实现动画平移移动效果
        /// </summary>
        public void TranslateMove(MoveDirection Direction)
        {
            // Slides only when the parent is a Grid that has been laid out, since the parent's
            // width sets how far the control travels.
            var parent = this.Parent as Grid;
            if (parent == null)
                return;
            if (parent.ActualWidth <= 0)
                return;
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.Duration = TimeSpan.FromMilliseconds(800);
            // Bounces once, with high bounciness, as it comes to rest at 0 at the end of 800 ms.
            doubleAnimation.EasingFunction = new BounceEase() { Bounces = 1, Bounciness = 50 };
            if (Direction == MoveDirection.LeftDirection)
            {
                // Moving left starts one parent width to the right; any other direction starts one
                // width to the left, and both end at 0.
                doubleAnimation.From = parent.ActualWidth;
                doubleAnimation.To = 0;
            }
            else
            {
                doubleAnimation.From = -parent.ActualWidth;
                doubleAnimation.To = 0;
            }
            // Animates the transform assigned in the constructor, so only the rendered position
            // moves, not the layout.
            this.CurRt.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
        }
        /// <summary>
        /// 设置分组。
        /// </summary>
        private void AddGroup()
        {
            // The default view belongs to the bound collection, so each new ItemsSource needs its
            // grouping set again.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(this.deviceListView.ItemsSource);
            // An area without devices leaves ItemsSource null, and so no view; LoadData groups the
            // list once it has devices.
            if (view != null && view.CanGroup == true)
            {
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("DeviceTypeID");
                // Cleared first so repeated calls keep a single grouping by DeviceTypeID.
                view.GroupDescriptions.Clear();
                view.GroupDescriptions.Add(groupDescription);
            }
        }
        /// <summary>
        /// 取消分组。
        /// </summary>
        private void DeleteGroup()
        {
            // Null when nothing is bound; then there is no grouping to remove.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(this.deviceListView.ItemsSource);
            if (view != null)
                view.GroupDescriptions.Clear();
        }
        #endregion
    }
}
