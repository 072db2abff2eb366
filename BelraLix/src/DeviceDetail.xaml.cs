/*
 * Edits one DeviceEntity in a modal WPF window and manages the lock users stored for that device.
 * Area and device-type combo boxes are filled from DataManager, and user choices are written
 * straight into the entity's AreaID, DeviceTypeID, ImgIco and command lists. Saving checks the IR
 * module number and closes with DialogResult true. Lock users are read and written through SQL
 * built here, and two toolbars are swapped by storyboards whose Completed handlers flip their
 * visibility. Network requests run on background threads and report back through the Dispatcher,
 * and isInit stays true until the public constructor finishes, so device-type selections made
 * during loading are ignored.
 */
using Commun;
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace BelraLix
{
    public partial class DeviceDetail : Window
    {
        #region 工具栏1和栏2的数据以及动画

        /// <summary>
        /// 工具栏1很栏2的动画控制
        /// </summary>
        Storyboard ToolBar1Storyboard
        {
            get { return _toolBar1Storyboard; }
            set { _toolBar1Storyboard = value; }
        }
        /// <summary>
        /// Played when any toolbar-2 button is clicked; its Completed handler hides toolBar2 and
        /// shows toolBar1 again.
        /// </summary>
        Storyboard ToolBar2Storyboard
        {
            get { return _toolBar2Storyboard; }
            set { _toolBar2Storyboard = value; }
        }
        /// <summary>
        /// Started when a finger value is requested, while fingerBorder is shown over the form.
        /// </summary>
        Storyboard FingerBorderStoryboard
        {
            get { return _fingerBorderStoryboard; }
            set { _fingerBorderStoryboard = value; }
        }

        /// <summary>
        /// 门锁用户数据
        /// </summary>
        LockUserEntity LockUserModel
        {
            get { return _lockUserModel; }
            set { _lockUserModel = value; }
        }
        /// <summary>
        /// 门锁用户工具栏1状态
        /// </summary>
        string ToolBar1State
        {
            // Holds the Tag of the last toolbar-1 button ("Add", "Modify" or "Delete");
            // ClickToolBar2Event reads it to choose between INSERT and UPDATE.
            get { return _toolBar1State; }
            set { _toolBar1State = value; }
        }
        /// <summary>
        /// 门锁用户工具栏2状态
        /// </summary>
        string ToolBar2State
        {
            // Holds the Tag of the last toolbar-2 button; "Quit" leaves without writing anything.
            get { return _toolBar2State; }
            set { _toolBar2State = value; }
        }
        /// <summary>
        /// 加载页面数据
        /// </summary>
        bool isInit
        {
            get { return _isInit; }
            set { _isInit = value; }
        }

        /// <summary>
        /// 取消选定
        /// </summary>
        public System.Windows.Input.ICommand CancelSelectCommand
        {
            get
            {
                // A new CmdDelegate is built on every get; clearing the lock-user selection makes
                // ModifyDeal and DeleteDeal refuse to act until a row is picked again.
                return new CmdDelegate((p) =>
                {
                    lockUserView.SelectedIndex = -1;
                });
            }
        }
        private Storyboard _toolBar1Storyboard;
        private Storyboard _toolBar2Storyboard;
        private Storyboard _fingerBorderStoryboard;
        private LockUserEntity _lockUserModel;
        private string _toolBar1State;
        private string _toolBar2State;
        private bool _isInit;
        #endregion
        /// <summary>
        /// Areas as loaded by LoadBaseData; the combo shows a sorted copy, not this list.
        /// </summary>
        private List<AreaEntity> _ListArea = new List<AreaEntity>();
        private List<DeviceTypeGrpEntity> _ListDeviceTypeGrp = new List<DeviceTypeGrpEntity>();
        /// <summary>
        /// Holds only enabled types, so a device whose type is disabled finds no match in
        /// LoadBaseData and keeps the first group selected.
        /// </summary>
        private List<DeviceTypeEntity> _ListDeviceTypeCfg = new List<DeviceTypeEntity>();
        /// <summary>
        /// The device being edited; after the public constructor runs with a non-null entity it is
        /// the same object as DataContext.
        /// </summary>
        private DeviceEntity _entity = new DeviceEntity();
        private bool isLoaded = false;

        /// <summary>
        /// Loads the three storyboards before anything else touches them; FindResource throws if a
        /// key is missing. The widths set the starting layout, with the lock-user content panel
        /// collapsed to zero width.
        /// </summary>
        private DeviceDetail()
        {
            InitializeComponent();
            ToolBar1Storyboard = this.FindResource("ToolBar1Storyboard") as Storyboard;
            // The swap happens on Completed, so toolBar1 stays visible while its animation plays.
            ToolBar1Storyboard.Completed += (x, y) =>
            {
                toolBar1.Visibility = System.Windows.Visibility.Collapsed;
                toolBar2.Visibility = System.Windows.Visibility.Visible;
            };
            ToolBar2Storyboard = this.FindResource("ToolBar2Storyboard") as Storyboard;
            ToolBar2Storyboard.Completed += (x, y) =>
            {
                toolBar2.Visibility = System.Windows.Visibility.Collapsed;
                toolBar1.Visibility = System.Windows.Visibility.Visible;
            };
            FingerBorderStoryboard = this.FindResource("FingerBorderStoryboard") as Storyboard;
            contentBorder.Width = 0;
            gridBorder.Width = 790;
            isInit = true;    //控件事件数据预处理
        }
        public DeviceDetail(DeviceEntity entity)
            : this()
        {
            // A null entity leaves the default DeviceEntity in place, skips all loading and
            // returns with isInit still true.
            if (entity == null)
                return;
            _entity = entity;

            //先移除防止重复
            entity.CommandList.Clear();

            if (entity.DeviceTypeID > 0)
            {
                // The device's own commands; a new device (ID 0) starts with its type's.
                DataManager.AddDeviceCommands(entity, entity.ID);


                // Builds a query fragment; for device ID 12 it reads " And DevID=12".
                string where = string.Format(" And DevID={0}", entity.ID);
                entity.ListComcmd = DataManager.GetComcmdEntityList(where, string.Empty);
                // Bound to the list itself here; the add and delete handlers later bind a copy so
                // the view refreshes.
                lvComcmd.ItemsSource = entity.ListComcmd;
            }
            // Must run after _entity is set, since it reads AreaID and DeviceTypeID, and before
            // isInit is cleared, so selecting the stored type does not reset ImgIco or the
            // commands.
            LoadBaseData();
            // DataContext and _entity are one object, so handlers that read either one change the
            // same device.
            this.DataContext = entity;

            #region 门锁用户设置项

            // The lock-user panel gets its own data context, separate from the device bound to the
            // window.
            LockUserModel = new LockUserEntity();
            this.contentBorder.DataContext = LockUserModel;

            // These texts serve both as combo labels and as the values GetLockDeviceViewData
            // writes into grid rows; ModifyDeal later matches rows back by the same text.
            string yes = App.Resource("Message24_DeviceDetail");
            string no = App.Resource("Message25_DeviceDetail");
            string enabled = App.Resource("Message26_DeviceDetail");
            string disabled = App.Resource("Message27_DeviceDetail");

            //场景布局
            LockUserModel.ModeIds = new List<SceneIds>();


            //最终离开自动布防布局
            LockUserModel.AutoDisArms = new List<AutoDisArmClass>()
            {
                new AutoDisArmClass(){AutoDisArm=1,AutoDisArmDisplay=yes},
                new AutoDisArmClass(){AutoDisArm=0,AutoDisArmDisplay=no}
            };


            //启用布局
            LockUserModel.Enables = new List<EnableClass>()
            {
                new EnableClass(){Enable=1,EnableDisplay=enabled},
                new EnableClass(){Enable=0,EnableDisplay=disabled}
            };


            //推送事件布局
            LockUserModel.PushEvents = new List<PushEventClass>()
            {
                new PushEventClass(){PushEvent=1,PushEventDisplay=yes},
                new PushEventClass(){PushEvent=0,PushEventDisplay=no}
            };


            // Each combo's SelectedValue flows into a Text property of LockUserModel, and those
            // Text values are what the INSERT and UPDATE statements write.
            LockUserModel.SetBinding(LockUserEntity.ModeIdTextProperty, new System.Windows.Data.Binding("SelectedValue") { Source = this.sceneComboBox });
            LockUserModel.SetBinding(LockUserEntity.AutoDisArmTextProperty, new System.Windows.Data.Binding("SelectedValue") { Source = this.autoDisArmComboBox });
            LockUserModel.SetBinding(LockUserEntity.EnableTextProperty, new System.Windows.Data.Binding("SelectedValue") { Source = this.enableComboBox });
            LockUserModel.SetBinding(LockUserEntity.PushEventTextProperty, new System.Windows.Data.Binding("SelectedValue") { Source = this.pushEventComboBox });


            // Gives the menu item this window as its DataContext, which puts CancelSelectCommand
            // within reach of its bindings.
            this.cancelSelectMenuItem.DataContext = this;
            // Fills the lock-user grid; it needs AutoDisArms, Enables and PushEvents set above to
            // turn stored numbers into display text.
            GetLockDeviceViewData();
            #endregion

            isInit = false;//控件事件数据预处理
        }//end

        #region 设备时间事件

        /// <summary>
        /// 加载区域和设备配置类型数据
        /// </summary>
        private void LoadBaseData()
        {
            _ListArea = DataManager.GetAreaEntityList(string.Empty, string.Empty);
            // Areas are shown ordered by their Index field, not in query order.
            this.cbbArea.ItemsSource = _ListArea.OrderBy(ss => ss.Index).ToList();

            // Setting the selection fires cbbArea_SelectionChanged, so a device without an area
            // takes the AreaID of the first sorted area.
            if (_entity.AreaID > 0)
            {
                cbbArea.SelectedValue = _entity.AreaID;
            }
            else
            {
                cbbArea.SelectedIndex = 0;
            }

            _ListDeviceTypeGrp = DataManager.GetDeviceTypeGrpEntityList(string.Empty, string.Empty);
            _ListDeviceTypeCfg = DataManager.GetDeviceTypeEntityList(" And Enabled=1 ", string.Empty);

            List<DeviceTypeGrpEntity> grpList = _ListDeviceTypeGrp.OrderBy(ss => ss.Index).ToList();
            this.cbbDeviceTypeParent.ItemsSource = grpList;

            // Defaults to the first group after sorting, which decides the type list shown for a
            // device that has no type yet.
            int deviceGRPID = 0;
            if (grpList.Count > 0)
            {
                deviceGRPID = grpList[0].ID;
            }

            // A device without a type starts with the brands panel hidden.
            if (_entity.DeviceTypeID <= 0)
            {
                this.brandsGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                var curEntity = _ListDeviceTypeCfg.FirstOrDefault(ss => ss.ID == _entity.DeviceTypeID);
                if (curEntity != null)
                {
                    var curParentModel = _ListDeviceTypeGrp.FirstOrDefault(ss => ss.ID == curEntity.DeviceGRPID);
                    if (curParentModel != null)
                    {
                        // TabIndex 99 marks the next SelectionChanged as coming from this code:
                        // the handler then skips refilling the type list and resetting it to the
                        // first type, and clears the mark back to 0.
                        this.cbbDeviceTypeParent.TabIndex = 99;
                        this.cbbDeviceTypeParent.SelectedValue = curParentModel.ID;
                        deviceGRPID = curParentModel.ID;
                        
                        // Group ID 5 is the one that shows the camera button;
                        // cbbDeviceTypeParent_SelectionChanged applies the same rule.
                        if (curParentModel.ID == 5)
                        {
                            btnCamera.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            btnCamera.Visibility = System.Windows.Visibility.Collapsed;
                        }

                        // The brands panel depends on GrpID, not ID; a group with GrpID 10 shows
                        // it, the same test as in the group handler.
                        if (curParentModel.GrpID == 10)
                            brandsGrid.Visibility = System.Windows.Visibility.Visible;
                        else
                            brandsGrid.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }

            // Only types of the chosen group are listed; a type in group 3 lists every enabled
            // type whose DeviceGRPID is 3.
            cbbDeviceType.ItemsSource = _ListDeviceTypeCfg.Where(ss => ss.DeviceGRPID == deviceGRPID).ToList();

            if (_entity.DeviceTypeID > 0)
            {
                // This selection fires cbbDeviceType_SelectionChanged, which returns early while
                // isInit is true, so the brand list is loaded directly on the next line.
                cbbDeviceType.SelectedValue = _entity.DeviceTypeID;
                SetBrandsComboItemSource(_entity.DeviceTypeID);
            }
        }

        #endregion
        #region 保存和取消保存
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            

            // The module number is checked only while the brands panel is shown; an empty or blank
            // value becomes "1".
            if (brandsGrid.Visibility == System.Windows.Visibility.Visible)
            {
                if (string.IsNullOrWhiteSpace(_entity.IrdaModule))
                {
                    _entity.IrdaModule = "1";
                }
                else
                {
                    // Only the trimmed copy is checked, so " 12 " passes while the stored value
                    // keeps its spaces; a failed check shows the message and leaves the window
                    // open.
                    if (!StringValueIsNum(_entity.IrdaModule.Trim()))
                    {
                        MessageBox.Show("无法保存数据,因为模组号内容只能为全部数字。");
                        return;
                    }
                }
            }
            else
            {
                // With the panel hidden the device is cut loose from any IR library and module.
                _entity.IrdaID = null;
                _entity.IrdaModule = string.Empty;
            }

            // Setting DialogResult closes the modal window and makes ShowDialog return true to the
            // caller.
            this.DialogResult = true;
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless window be moved by dragging; DragMove works only while the left
            // button is down, which this handler guarantees.
            this.DragMove();
        }
        /// <summary>
        /// 选择图片按钮
        /// </summary>
        /// <param name="sender">myimage</param>
        /// <param name="e"></param>
        private void ClickChangeImageEvent(object sender, RoutedEventArgs e)
        {
            // The chosen icon's Name becomes the device's ImgIco only when the picker returns
            // true.
            SelectIcon s = new SelectIcon("d");
            if (s.ShowDialog().Value)
            {
                (this.DataContext as DeviceEntity).ImgIco = s.Result.Name;
            }
        }
        private void selectImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Same behaviour as ClickChangeImageEvent, reached by clicking the image itself.
            SelectIcon s = new SelectIcon("d");
            if (s.ShowDialog().Value)
            {
                (this.DataContext as DeviceEntity).ImgIco = s.Result.Name;
            }
        }
        #endregion
        #region 区域和设备类型事件
        private void cbbArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the area's AreaID, not its position in the sorted list; this also runs for
            // the selections made in LoadBaseData.
            _entity.AreaID = (cbbArea.SelectedItem as AreaEntity).AreaID;
        }
        private void cbbDeviceTypeParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped when LoadBaseData set the 99 mark, so the stored type is not replaced by the
            // group's first type.
            if (cbbDeviceTypeParent.TabIndex != 99)
            {
                int deviceGRPID = (cbbDeviceTypeParent.SelectedItem as DeviceTypeGrpEntity).ID;

                this.cbbDeviceType.ItemsSource = _ListDeviceTypeCfg.Where(ss => ss.DeviceGRPID == deviceGRPID).ToList();
                // Picking the first type fires cbbDeviceType_SelectionChanged, which updates
                // DeviceTypeID, ImgIco and, for an unsaved device, its commands.
                this.cbbDeviceType.SelectedIndex = 0;
                if (deviceGRPID == 5)//摄像头特殊处理
                {
                    btnCamera.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnCamera.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            // Clears the mark, so later user changes to the group refill the type list.
            cbbDeviceTypeParent.TabIndex = 0; //避免双击

            //---------------品牌-------------
            if (this.cbbDeviceTypeParent.SelectedItem == null)
            {
                // No group selected means no brands panel.
                brandsGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                // GrpID 10 shows the brands panel, matching the rule in LoadBaseData.
                DeviceTypeGrpEntity gtype = (DeviceTypeGrpEntity)this.cbbDeviceTypeParent.SelectedItem;
                if (gtype.GrpID == 10)
                    brandsGrid.Visibility = System.Windows.Visibility.Visible;
                else
                    brandsGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

        }
        private void cbbDeviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored while loading, and when refilling the list leaves no selection.
            if (cbbDeviceType.SelectedItem == null || isInit) return;
            // mod is the same object as _entity, so mod.DeviceTypeID below already holds the type
            // just chosen.
            var mod = this.DataContext as DeviceEntity;

            _entity.DeviceTypeID = (cbbDeviceType.SelectedItem as DeviceTypeEntity).ID;
            // Changing the type replaces any icon picked earlier with the new type's icon.
            _entity.ImgIco = (cbbDeviceType.SelectedItem as DeviceTypeEntity).ImgIco;
            // A device not yet saved takes the picked type's commands, to be saved as its own.
            if (_entity.ID == 0)
            {
                _entity.CommandList.Clear();
                DataManager.AddDeviceCommands(_entity, 0);
                // Rebinding is needed because CommandList was cleared and refilled.
                lvCMD.ItemsSource = _entity.CommandList;
            }

            //---------------品牌-------------
            SetBrandsComboItemSource(mod.DeviceTypeID);
        }
        #endregion
        #region 设备命令事件
        private void NewCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                var mod = this.DataContext as DeviceEntity;
                // Commands can be added only to a device that already has an ID.
                if (mod.ID == 0)
                {
                    MessageBox.Show(App.Resource("MSG_SaveAndInsert"));
                    return;
                }

                // The new Index is one past the highest; indexes 1, 2 and 5 give 6, and an empty
                // list gives 1.
                int newIndex = mod.CommandList.Count == 0 ? 1 : mod.CommandList.Max(f => f.Index) + 1;
                CommandEntity com = new CommandEntity();
                // DeviceName takes the group combo's text, not the device's name.
                com.DeviceName = cbbDeviceTypeParent.Text;
                com.DeviceTypeID = mod.DeviceTypeID;
                com.DeviceTypeName = mod.DeviceTypeName;
                com.CommandDisplayName = "";
                com.CommandName = "";
                com.Enabled = true;
                com.Index = newIndex;
                string value = "1";


                // Takes the highest numeric CommandTypeValue plus one: "3" and "7" give "8". An
                // empty list or any non-integer value makes Max or Parse throw, and the value
                // stays "1".
                try
                {
                    value = (mod.CommandList.Max(ss => Int32.Parse(ss.CommandTypeValue)) + 1).ToString();
                }
                catch
                {
                }

                com.CommandTypeValue = value;

                //红外设备命令特殊处理
                if (mod.DeviceTypeID == 6 || mod.DeviceTypeName == App.Resource("CommandDetail_Infrared"))
                {
                    // For type ID 6 or a type named as the infrared resource, DataManager picks
                    // the value from the existing ones instead.
                    com.CommandTypeValue = DataManager.GetCommandValueForIR(mod.CommandList.Select(F => F.CommandTypeValue).ToList());
                }
                CommandDetail cd = new CommandDetail(com);
                // The command joins the list only when its dialog returns true.
                if (cd.ShowDialog().Value)
                {
                    mod.CommandList.Add(com);
                }

            }
            catch (Exception e)
            {
                // Shown to the user and also written to the log.
                MessageBox.Show(e.Message);
                Logs.LogWrite(e);
            }
        }
        private void EditCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {


                // Relies on the edit button being enabled only while a row is selected.
                CommandEntity c = (lvCMD.SelectedItem as CommandEntity);
                // DeviceName is set before the dialog opens, so it stays changed even when the
                // dialog is cancelled.
                c.DeviceName = cbbDeviceTypeParent.Text; //这里是添加的mod是前台添加和修改设备的数据源

                CommandDetail cd = new CommandDetail(c);
                if (cd.ShowDialog().Value)
                { }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        private void DeleteCommand_Click(object sednder, RoutedEventArgs args)
        {
            try
            {
                var mod = this.DataContext as DeviceEntity;

                CommandEntity c = (lvCMD.SelectedItem as CommandEntity);
                if (c != null)
                {
                    MessageBoxResult result = MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // Removes the command from the in-memory list only; unlike
                        // DeleteComcmd_Click, nothing is deleted from the database here.
                        mod.CommandList.Remove(c);
                    }
                }

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// 学习
        /// </summary>
        private void Study_Click(object sednder, RoutedEventArgs args)
        {
            // Without a ParameterHelper in the app resources the click does nothing and the button
            // stays enabled.
            var helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            if (helper == null)
                return;
            Button btn = (Button)sednder;
            // The button stays disabled until the finally block on the worker thread enables it
            // again through the Dispatcher.
            btn.IsEnabled = false;


            new System.Threading.Thread(() =>
            {
                try
                {
                    // The request carries the IMEI and the device's area, type and ID as they are
                    // when the thread runs.
                    string cmd = Commun.CommandHelper.deviceCMDStudy(1, helper.IMEI, this._entity.AreaID, this._entity.DeviceTypeID, this._entity.ID);
                    var result = Commun.TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, cmd);
                    // A failed request shows its error; the finally block still runs after the
                    // return.
                    if (!result.Result)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(result.ErrorMessage);
                        }));
                        return;
                    }

                    //解析数据
                    string[] strArray = result.StringValue.Split('*');
                    // The reply is split on '*' and needs at least six fields; "a*b*c*d*e*12ab#"
                    // makes Addr "12AB".
                    if (strArray.Length > 5)
                    {
                        var ret = strArray[5].ToUpper().Replace("#", "");
                        _entity.Addr = ret;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show("获取数据失败。");
                        }));
                    }
                }
                catch (Exception e)
                {
                    // Message box and log write both run on the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(e.Message);
                        Logs.LogWrite(e.Message);
                    }));
                }
                finally
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        btn.IsEnabled = true;
                    }));
                }
            })
            {
                // A background thread does not keep the process alive if the window and app close
                // first.
                IsBackground = true
            }.Start();

        }
        #endregion
        #region 电话指纹通知和视频防区
        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ImportCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                // Works on the DataContext device; unlike NewCommand_Click it does not check for
                // an unsaved device.
                var mod = this.DataContext as DeviceEntity;

                MessageBoxResult result = MessageBox.Show(App.Resource("MSG_Remove"), "", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
                if (result == MessageBoxResult.Yes)
                {
                    mod.CommandList.Clear();
                }

                // Yes clears the current commands. No keeps them. Cancel leaves without change.
                // Either way the type's commands are then added, to be saved as the device's own,
                // and the list is rebound to CommandList.
                DataManager.AddDeviceCommands(mod, 0);
                lvCMD.ItemsSource = mod.CommandList;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        private void NewComcmd_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                var mod = this.DataContext as DeviceEntity;
                ComcmdEntity mc = new ComcmdEntity();
                // An unsaved device passes DevID 0.
                mc.DevID = mod.ID;
                ComcmdDetail cd = new ComcmdDetail(mc, mod);
                if (cd.ShowDialog().Value)
                {
                    // The entry joins the list only when its dialog returns true.
                    _entity.ListComcmd.Add(mc);
                    // Binding a fresh copy makes the ListView rebuild its items, since assigning
                    // the same list again would not refresh it.
                    lvComcmd.ItemsSource = _entity.ListComcmd.ToList();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        private void EditComcmd_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                var mod = this.DataContext as DeviceEntity;
                ComcmdEntity c = (lvComcmd.SelectedItem as ComcmdEntity);
                // The dialog works on the selected entry; its result is not used here.
                ComcmdDetail cd = new ComcmdDetail(c, mod);
                if (cd.ShowDialog().Value)
                { }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        private void DeleteComcmd_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                ComcmdEntity mc = (lvComcmd.SelectedItem as ComcmdEntity);
                if (mc != null)
                {
                    MessageBoxResult result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        // The row is deleted from the database at once, so cancelling this window
                        // afterwards does not bring it back.
                        DataManager.DeleteComcmdEntity(mc.ID);
                        _entity.ListComcmd.Remove(mc);
                        lvComcmd.ItemsSource = _entity.ListComcmd.ToList();
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        #endregion
        #region 按钮状态和选择变动操作
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edit and delete are allowed only while a command row is selected, which the command
            // handlers rely on.
            if (lvCMD.SelectedItem != null)
            {
                btnEditCmd.IsEnabled = true;
                btnDeleteCmd.IsEnabled = true;
            }
            else
            {
                btnDeleteCmd.IsEnabled = false;
                btnEditCmd.IsEnabled = false;
            }
        }
        private void ListComcmd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same rule for the Comcmd list and its buttons.
            if (lvComcmd.SelectedItem != null)
            {
                btnEditComcmd.IsEnabled = true;
                btnDeleteComcmd.IsEnabled = true;
            }
            else
            {
                btnEditComcmd.IsEnabled = false;
                btnDeleteComcmd.IsEnabled = false;
            }
        }
        #endregion
        #region 摄像配置界面视图
        private void Camera_Click(object sender, RoutedEventArgs e)
        {
            // Opens the camera settings for this device as a modal window; its dialog result is
            // not checked.
            DeviceDetailCameraSettings ddcs = new DeviceDetailCameraSettings(_entity);
            ddcs.ShowDialog();
        }
        #endregion

        #region 获取防区值对应的数据
        /// <summary>
        /// 获取防区值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickGetFingerValuEvent(object sender, RoutedEventArgs e)
        {
            // The overlay, animation and half-faded disabled button signal a request in progress
            // until the worker finishes.
            fingerBorder.Visibility = System.Windows.Visibility.Visible;
            fingerBtn.IsEnabled = false;
            fingerBtn.Opacity = 0.5;
            FingerBorderStoryboard.Begin();
            new System.Threading.Thread(() =>
            {
                try
                {
                    var areaId = this._entity.AreaID.ToString();
                    var deviceTypeId = this._entity.DeviceTypeID.ToString();
                    var deviceId = this._entity.ID.ToString();
                    // The IDs are read from _entity on the worker thread, as they are when the
                    // thread starts.
                    var cmd = DeviceOrderCode.GetFingerValueOrder(areaId, deviceTypeId, deviceId);
                    var result = Commun.TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, cmd);
                    // All control and model updates happen inside this Invoke on the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (result.Result)
                        {
                            var ary = result.StringValue.Split('*');
                            // Keeps the last '*' field without its final character; a reply
                            // "x*y*1234#" gives "1234".
                            var ret = ary[ary.Length - 1];
                            ret = ret.Substring(0, ret.Length - 1);
                            LockUserModel.FingerValuE = ret;
                        }
                        else
                        {
                            // The log entry rebuilds the same order code so the text sent to the
                            // device can be seen.
                            Logs.LogWrite(result.ErrorMessage + "\r\n发给设备的码为:" + DeviceOrderCode.GetFingerValueOrder(areaId, deviceTypeId, deviceId));
                            string error = App.Resource("Message28_DeviceDetail");
                            // On failure the error text is put into FingerValuE itself, and it is
                            // saved with the lock user if the form is submitted.
                            LockUserModel.FingerValuE = error;
                        }
                        // The overlay is hidden here on both reply paths; the finally block only
                        // restores the button.
                        fingerBorder.Visibility = System.Windows.Visibility.Collapsed;
                    }));
                }
                catch (Exception ex)
                {
                    Logs.LogWrite(ex);
                }
                finally
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        fingerBtn.IsEnabled = true;
                        fingerBtn.Opacity = 1;
                    }));
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        #endregion


        #region 门锁用户操作
        private void ClickToolBar1Event(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // The Tag picks the action; an unknown Tag still updates ToolBar1State but runs
            // nothing.
            ToolBar1State = btn.Tag.ToString();
            Action action = null;
            if (ToolBar1State == "Add")
            {
                // AddDeal starts the toolbar swap itself, while ModifyDeal starts it only after
                // its checks and DeleteDeal never does.
                action = AddDeal;
            }
            if (ToolBar1State == "Modify")
            {
                action = ModifyDeal;
            }
            if (ToolBar1State == "Delete")
            {
                action = DeleteDeal;
            }
            if (action != null)//添加非空判断
                action();
        }
        private void ClickToolBar2Event(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            ToolBar2State = btn.Tag.ToString();
            // The swap back starts before any check, so toolBar1 returns whether the save works,
            // fails or is quit.
            ToolBar2Storyboard.Begin();
            if (ToolBar2State == "Quit")
            {
                return;
            }
            else
            {
                // LockDevIdText is null until AddDeal or ModifyDeal has set it.
                if (LockUserModel.LockDevIdText == null)
                {
                    string s = App.Resource("Message29_DeviceDetail");
                    MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                }
                else
                {
                    // ToolBar1State, not the toolbar-2 button, chooses INSERT or UPDATE; any other
                    // state writes nothing.
                    if (ToolBar1State == "Add")
                    {
                        // LockDevID is written unquoted as a number while the other values are
                        // quoted; Name and FingerValuE have their quotes doubled, so O'Neil
                        // becomes 'O''Neil', and a null scene becomes ''.
                        string sqlString = string.Format(
                            @"
                                Insert Into LockUser 
                                    (
                                    	[LockDevID],
                                    	[Name],
                                    	[FingerValuE],
                                    	[ModeID],
                                    	[AutoDisArm],
                                    	[Enable],
                                    	[PushEvent]
                                    )
                                Values
                                	(
                                		{0},
                                		'{1}',
                                		'{2}',
                                		'{3}',
                                		'{4}',
                                		'{5}',
                                		'{6}'
                                	);",
                            new object[] 
                                {
                                    LockUserModel.LockDevIdText,
                                    EscapeSqlText(LockUserModel.Name),
                                    EscapeSqlText(LockUserModel.FingerValuE),
                                    LockUserModel.ModeIdText == null ? string.Empty : LockUserModel.ModeIdText,
                                    LockUserModel.AutoDisArmText,
                                    LockUserModel.EnableText,
                                    LockUserModel.PushEventText
                                }
                            );

                        IDataHelper dataHelper = DataHelper.GetDataHelper();
                        // A result above zero counts as success and reloads the grid.
                        int result = dataHelper.ExecuteCommand(sqlString);
                        if (result > 0)
                        {
                            string s = App.Resource("Message30_DeviceDetail");
                            MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                            GetLockDeviceViewData();
                        }
                        else
                        {
                            string s = App.Resource("Message31_DeviceDetail");
                            MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                        }
                    }
                    else if (ToolBar1State == "Modify")
                    {
                        // The row to update is the grid's SelectedValue, the same ID column
                        // DeleteDeal casts to Int64.
                        string sqlString = string.Format(
                                @"
                                Update LockUser
                                Set
                                 [LockDevID] = {0},
                                 [Name] = '{1}',
                                 [FingerValuE] = '{2}',
                                 [ModeID] = '{3}',
                                 [AutoDisArm] = '{4}',
                                 [Enable] = '{5}',
                                 [PushEvent] = '{6}'
                                Where
                                	[ID]={7};",
                            new object[]
                                {
                                    LockUserModel.LockDevIdText,
                                    EscapeSqlText(LockUserModel.Name),
                                    EscapeSqlText(LockUserModel.FingerValuE),
                                    LockUserModel.ModeIdText == null ? string.Empty : LockUserModel.ModeIdText,
                                    LockUserModel.AutoDisArmText,
                                    LockUserModel.EnableText,
                                    LockUserModel.PushEventText,
                                    this.lockUserView.SelectedValue
                                }
                            );
                        IDataHelper dataHelper = DataHelper.GetDataHelper();
                        int result = dataHelper.ExecuteCommand(sqlString);
                        if (result > 0)
                        {
                            string s = App.Resource("Message32_DeviceDetail");
                            MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                            GetLockDeviceViewData();
                        }
                        else
                        {
                            string s = App.Resource("Message33_DeviceDetail");
                            MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Null becomes an empty string, and each single quote is doubled: "it's" becomes
            // "it''s".
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        private void AddDeal()
        {
            ToolBar1Storyboard.Begin();
            // Reloads the scenes so the scene combo lists the current ones before the form is
            // filled.
            GetSceneData();

            // The new lock user belongs to this device by its ID; an unsaved device gives 0.
            LockUserModel.LockDevIdText = this._entity.ID;
            LockUserModel.Name = string.Empty;
            LockUserModel.FingerValuE = string.Empty;
            sceneComboBox.SelectedIndex = -1;
            // Index 0 selects the first entry of each list, the ones with value 1.
            autoDisArmComboBox.SelectedIndex = 0;
            enableComboBox.SelectedIndex = 0;
            pushEventComboBox.SelectedIndex = 0;
        }
        private void ModifyDeal()
        {
            // Needs rows in the grid and a selected one before the form opens.
            if (!(lockUserView.Items.Count > 0))
            {
                string s = App.Resource("Message34_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                return;
            }
            if (lockUserView.SelectedIndex == -1)
            {
                string s = App.Resource("Message35_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                return;
            }
            ToolBar1Storyboard.Begin();
            GetSceneData();
            // Items come from the DataView built in GetLockDeviceViewData, so each one is a
            // DataRowView.
            System.Data.DataRowView selectDataView = (System.Data.DataRowView)lockUserView.SelectedItem;
            LockUserModel.LockDevIdText = (long)selectDataView["LockDevID"];
            LockUserModel.Name = (string)selectDataView["Name"];
            LockUserModel.FingerValuE = (string)selectDataView["FingerValuE"];
            
            var curModeID = selectDataView["ModeID"].ToString();
            if (!string.IsNullOrEmpty(curModeID))
            {
                // Scenes are matched by ID; if none matches, the scene combo keeps its earlier
                // selection.
                var curModeIdEntity = this.LockUserModel.ModeIds.Where(p =>p.SceneId == Convert.ToInt32(curModeID));
                if (curModeIdEntity.Count() > 0)
                {
                    sceneComboBox.SelectedIndex = this.LockUserModel.ModeIds.IndexOf(curModeIdEntity.First());
                }
            }

            var curAutoDisArm = selectDataView["AutoDisArm"].ToString();
            if (!string.IsNullOrEmpty(curAutoDisArm))
            {
                // Grid rows already hold display text, so the match is by text: a row showing the
                // "yes" text selects index 0.
                var curAutoEntity = this.LockUserModel.AutoDisArms.Where(p => p.AutoDisArmDisplay == curAutoDisArm);
                if (curAutoEntity.Count() > 0)
                {
                    autoDisArmComboBox.SelectedIndex = this.LockUserModel.AutoDisArms.IndexOf(curAutoEntity.First());
                }
            }

            var curEnable = selectDataView["Enable"].ToString();
            if (!string.IsNullOrEmpty(curEnable))
            {
                // Matched by display text, as above.
                var curEnableEntity = this.LockUserModel.Enables.Where(p => p.EnableDisplay == curEnable);
                if (curEnableEntity.Count() > 0)
                {
                    enableComboBox.SelectedIndex = this.LockUserModel.Enables.IndexOf(curEnableEntity.First());
                }
            }

            var curPushEvent = selectDataView["PushEvent"].ToString();
            if (!string.IsNullOrEmpty(curPushEvent))
            {
                // Matched by display text, as above.
                var curPushEntity = this.LockUserModel.PushEvents.Where(p => p.PushEventDisplay == curPushEvent);
                if (curPushEntity.Count() > 0)
                {
                    pushEventComboBox.SelectedIndex = this.LockUserModel.PushEvents.IndexOf(curPushEntity.First());
                }
            }
        }
        private void DeleteDeal()
        {
            if (!(lockUserView.Items.Count > 0))
            {
                string s = App.Resource("Message36_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                return;
            }
            if (lockUserView.SelectedIndex == -1)
            {
                string s = App.Resource("Message37_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                return;
            }
            string confrim = App.Resource("Message38_DeviceDetail");
            // No is the default button, and No leaves without change.
            MessageBoxResult messResult = MessageBox.Show(confrim, App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (messResult == MessageBoxResult.No) return;
            // SelectedValue is the row's ID and must be an Int64 for this cast.
            Int64 IDValue = (Int64)lockUserView.SelectedValue;
            string sqlString = string.Format(" delete from  LockUser where ID={0};", IDValue);

            IDataHelper dataHelper = DataHelper.GetDataHelper();
            int result = dataHelper.ExecuteCommand(sqlString);
            if (result > 0)
            {
                string s = App.Resource("Message39_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
                // After a delete the grid is reloaded from the database.
                GetLockDeviceViewData();
            }
            else
            {
                string s = App.Resource("Message40_DeviceDetail");
                MessageBox.Show(s, App.Resource("MessageTilp_Common"));
            }
        }
        /// <summary>
        /// 数据绑定
        /// </summary>
        private void GetLockDeviceViewData()
        {
            // The LEFT JOIN keeps lock users whose ModeID matches no scene, leaving
            // SceneDisplayName empty for them.
            string sql1 =
                string.Format(
                @"SELECT
                                	ID,
                                	LockDevID,
                                	Name,
                                	FingerValuE,
                                	ModeID,
                                	SceneDisplayName,
                                	AutoDisArm,
                                	Enable,
                                	PushEvent
                                FROM
                                	(
                                		SELECT
                                			*
                                		FROM
                                			LockUser
                                		WHERE
                                			LockUser.LockDevID = {0}
                                	) AS A
                                LEFT JOIN Scene
                                ON
                                	A.ModeID = Scene.SceneID",
                this._entity.ID);
            IDataHelper dataHelper = DataHelper.GetDataHelper();
            System.Data.DataSet datset = dataHelper.GetDateSet(sql1);
            if (datset.Tables.Count > 0)
            {
                //遍历手动转换显示
                for (int i = 0; i < datset.Tables[0].Rows.Count; i++)
                {
                    var row = datset.Tables[0].Rows[i];
                    // Stored 1/0 values are swapped for display text in the DataTable only; the
                    // database keeps the numbers. First needs a match, so a stored number must be
                    // 1 or 0.
                    if (row["AutoDisArm"] != DBNull.Value)
                    {
                        var curEntity = this.LockUserModel.AutoDisArms.Where(p => p.AutoDisArm == Convert.ToInt32(row["AutoDisArm"]));
                        row["AutoDisArm"] = curEntity.First().AutoDisArmDisplay;
                    }
                    if (row["Enable"] != DBNull.Value)
                    {
                        var curEntity = this.LockUserModel.Enables.Where(p => p.Enable == Convert.ToInt32(row["Enable"]));
                        row["Enable"] = curEntity.First().EnableDisplay;
                    }
                    if (row["PushEvent"] != DBNull.Value)
                    {
                        var curEntity = this.LockUserModel.PushEvents.Where(p => p.PushEvent == Convert.ToInt32(row["PushEvent"]));
                        row["PushEvent"] = curEntity.First().PushEventDisplay;
                    }
                }
                // The DataView's DataRowView items are what ModifyDeal reads.
                lockUserView.ItemsSource = System.Data.DataTableExtensions.AsDataView(datset.Tables[0]);
            }
        } 
        /// <summary>
        /// 获取场景数据
        /// </summary>
        private void GetSceneData()
        {
            string sqlString = string.Format(" Select SceneID,SceneDisplayName From Scene ");
            IDataHelper dataHelper = DataHelper.GetDataHelper();
            System.Data.DataSet ds = dataHelper.GetDateSet(sqlString);
            if (ds.Tables.Count > 0)
            {
                // The existing list is emptied and refilled, not replaced, and only when the query
                // returns a table.
                LockUserModel.ModeIds.Clear();
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Column 0 gives the Int64 scene ID and column 1 the name.
                    var scene = new SceneIds()
                    {
                        SceneId = Convert.ToInt64(ds.Tables[0].Rows[i][0]),
                        SceneName = ds.Tables[0].Rows[i][1].ToString()
                    };
                    LockUserModel.ModeIds.Add(scene);
                }
            }
        } 
        #endregion
        #region 品牌
        /// <summary>
        /// 设置字段
        /// </summary>
        /// <param name="DeviceTypeId"></param>
        private void SetBrandsComboItemSource(int DeviceTypeId)
        {
            // Lists the enabled IR library entries for the given device type.
            String sql = string.Format("Select Id,Name From IrdaLib Where TypeId={0} And Enabled=1 ", DeviceTypeId);
            Data.DataTableResult result = Data.DbHelper.GetDataTable(sql);

            // A failed query leaves the brand combo with its previous items.
            if (!result.Result) return;
            var irdaLibs = new List<IrdaLibEntity>();
            var tbl = result.DataTableValue;
            for (int i = 0; i < tbl.Rows.Count; i++)
            {
                var irdaLib = new IrdaLibEntity();
                irdaLib.Id = Convert.ToInt32(tbl.Rows[i][0]);
                irdaLib.Name = tbl.Rows[i][1].ToString();
                irdaLibs.Add(irdaLib);
            }
            brandsCombo.ItemsSource = irdaLibs;
        }
        #endregion
        /// <summary>
        /// Accepts only ASCII digits 0 to 9, so "-5", "1.5" and full-width digits fail; an empty
        /// string passes, but SaveButton_Click handles blank input before calling this.
        /// </summary>
        private Boolean StringValueIsNum(String Str)
        {
            for (int i = 0; i < Str.Length; i++)
            {
                char code = Str[i];  //取字符中第i个字符
                if (code < '0' || code > '9')
                    return false;
            }
            return true;
        }
    }
}
