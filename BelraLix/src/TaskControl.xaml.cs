/*
 * Shows the task list in a list box, loaded from DataManager when the control is loaded outside
 * the designer. Administrators get a context menu to add, edit and delete tasks, and each change
 * is written to the database and followed by ChangeDataVersion on the shared ParameterHelper.
 * Clicking a task's on or off image flips its visibility flags at once and sends an ON or OFF
 * command through CommonHelper; an OK reply stores the new state in the Task table. RefreshStatus
 * sends a task status request, and the ReceivedEvent handler moves to the UI thread to set each
 * listed task's on/off images. The control needs an application resource keyed "paramerterHelper"
 * that holds a ParameterHelper before it is constructed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading;
using Data;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// TaskControl.xaml 的交互逻辑
    /// </summary>
    public partial class TaskControl : UserControl
    {
        #region 私有属性
        /// <summary>
        /// Instance from CommonHelper.Create whose ReceivedEvent carries the task status replies
        /// this control turns into on/off images.
        /// </summary>
        private CommonHelper commonHelper;
        /// <summary>
        /// Last non-null item selected in the list box; Edit and Delete act on it, and it is reset
        /// to null only after a successful delete.
        /// </summary>
        private object _selectedEntity;
        /// <summary>
        /// 用的任务的list
        /// </summary>
        private ObservableCollection<TaskEntity> ListTaskEntity;
        /// <summary>
        /// Application-wide parameters: its CurrentUser decides whether the context menu is
        /// attached, and ChangeDataVersion is called on it after every saved add, edit or delete.
        /// </summary>
        private ParameterHelper paramerterHelper;
        #endregion
        public TaskControl()
        {
            //此调用是必需的
            InitializeComponent();
            commonHelper = CommonHelper.Create();
           
            ListTaskEntity = new ObservableCollection<TaskEntity>();
            // If the resource is missing or is another type, the as cast gives null and the
            // subscription below throws, so the control cannot be built without it.
            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // The context menu is attached when an administrator logs in and removed when the user
            // changes to a non-administrator.
            paramerterHelper.PropertyChanged += (o, propery) =>
                {
                    //判断是否需要重新加载
                    if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                    {
                        //如果是管理员，则可以进行操作。
                        if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName)
                            && paramerterHelper.CurrentUser.IsAdmin)
                        {
                            // The menu comes from this control's own resources; if it is not found
                            // there, the list box keeps whatever menu it already had.
                            var contextMenu = Resources["contextMenu"] as ContextMenu;
                            if (contextMenu != null)
                            {
                                lbTask.ContextMenu = contextMenu;
                            }
                        }
                        else
                        {
                            lbTask.ContextMenu = null;
                        }
                    }
                }; 
            // Data is loaded on Loaded rather than here, so the list is filled only once the
            // control is in a live window.
            this.Loaded += new RoutedEventHandler(TaskControl_Loaded);
            // The handler is subscribed once for the control's lifetime and receives every message
            // raised by this CommonHelper instance.
            commonHelper.ReceivedEvent += new ReceivedEventHandler(commonHelper_ReceivedEvent);
        }

        #region 界面加载事件

        void TaskControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the database and the application resources are not reached, so
            // nothing is loaded there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                //加载数据
                ListTaskEntity.Clear();
                // The returned list is added item by item into the ObservableCollection, so later
                // Add and Remove calls on ListTaskEntity show up in the list box without
                // rebinding.
                var taskList = DataManager.GetTaskList(string.Empty, string.Empty);
                taskList.ForEach(item => ListTaskEntity.Add(item));
                // Clear above keeps the list from doubling if Loaded fires again, since WPF raises
                // it each time the control re-enters a visual tree.
                this.lbTask.ItemsSource = ListTaskEntity;

                // PropertyChanged fires only when CurrentUser changes, so an administrator who
                // logged in before this control was created gets the menu here instead.
                if (paramerterHelper.CurrentUser != null && paramerterHelper.CurrentUser.IsAdmin)
                {
                    var contextMenu = Resources["contextMenu"] as ContextMenu;
                    if (contextMenu != null)
                    {
                        lbTask.ContextMenu = contextMenu;
                    }
                }
            }
        }
        #endregion

        #region 列表右键菜单的打开操作件
        private void lbTask_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox.ContextMenu == null)
            {
                return;
            }
            // Items are taken by position (0, 2 and 3), so the order of entries in the XAML menu
            // must keep Edit at 2 and Delete at 3.
            var menuAdd = listbox.ContextMenu.Items.GetItemAt(0) as MenuItem;
            var menuEdit = listbox.ContextMenu.Items.GetItemAt(2) as MenuItem;
            var menuDel = listbox.ContextMenu.Items.GetItemAt(3) as MenuItem;
            // Edit and Delete are enabled only while a task is remembered from a selection; the
            // Add item is left as it is.
            if (this._selectedEntity != null)
            {
                menuEdit.IsEnabled = true;
                menuDel.IsEnabled = true;
                menuEdit.IsEnabled = true;
                menuDel.IsEnabled = true;
            }
            else
            {
                menuEdit.IsEnabled = false;
                menuDel.IsEnabled = false;
                menuEdit.IsEnabled = false;
                menuDel.IsEnabled = false;
            }
        }
        #endregion

        #region 列表选择项发生改变

        private void lbTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection keeps the previously selected task, so Edit and Delete still act
            // on the last task the user chose, until that task is deleted.
            if (lbTask.SelectedItem != null)
            {
                this._selectedEntity = lbTask.SelectedItem;
            }
        }
        #endregion

        #region 右键菜单的各个点击操作
        /// <summary>
        /// One handler serves every context menu item and picks the action by the MenuItem's Name;
        /// any exception, including a database error, ends in a message box.
        /// </summary>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuitem = sender as MenuItem;
                switch (menuitem.Name)
                {
                    case "menuAdd":
                        //添加任务
                        TaskEntity taskEntity = new TaskEntity();
                        // The index is one more than the highest in the list, e.g. existing
                        // indexes 1, 4 and 2 give 5.
                        taskEntity.Index = this.GetNewTaskIndex();
                        taskEntity.Enabled = true;
                        taskEntity.ImgIco = string.Empty;
                        var windowAdd = new TaskDetail(taskEntity);
                        //调用弹出窗
                        if (windowAdd.ShowDialog().Value)
                        {
                            // The task row is inserted first because its returned ID must be
                            // stamped on each condition and time before they are saved.
                            taskEntity.ID = DataManager.InsertTaskEntity(taskEntity);
                            paramerterHelper.ChangeDataVersion();
                            foreach (var item in taskEntity.listTaskCondition)
                            {
                                item.TaskID = taskEntity.ID;
                                DataManager.InsertOrUpdataTaskConditionEntity(item);
                            }
                            foreach (var item in taskEntity.listTaskTime)
                            {
                                item.TaskID = taskEntity.ID;
                                DataManager.InsertOrUpdataTaskTimeEntity(item);
                            }
                            // The task joins the displayed collection only after its conditions
                            // and times have been saved.
                            ListTaskEntity.Add(taskEntity);
                        }
                        break;
                    case "menuEdit":
                        if (this._selectedEntity is TaskEntity)
                        {
                            var taskEntity2 = this._selectedEntity as TaskEntity;
                            // The dialog edits the selected object in place, so that same object
                            // is what gets saved below and what the list already shows.
                            var windowTaskDetail = new TaskDetail(taskEntity2);
                            //调用弹出窗
                            if (windowTaskDetail.ShowDialog().Value)
                            {
                                // Conditions and times go through the insert-or-update calls, so
                                // rows added in the dialog are inserted and existing ones updated.
                                DataManager.UpdateTaskEntity(taskEntity2);
                                foreach (var item in taskEntity2.listTaskCondition)
                                {
                                    item.TaskID = taskEntity2.ID;
                                    DataManager.InsertOrUpdataTaskConditionEntity(item);
                                }
                                foreach (var item in taskEntity2.listTaskTime)
                                {
                                    item.TaskID = taskEntity2.ID;
                                    DataManager.InsertOrUpdataTaskTimeEntity(item);
                                }
                                paramerterHelper.ChangeDataVersion();
                            }
                        }
                        break;
                    case "menuDel":
                        if (this._selectedEntity is TaskEntity)
                        {
                            // Nothing is deleted unless the user answers Yes.
                            var result = MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.YesNo);
                            if (MessageBoxResult.Yes == result)
                            {
                                var taskEntity3 = this._selectedEntity as TaskEntity;
                                //删除该对象,同时删除该任务中包含的、时间任务和条件任务
                                string sqlText1 = string.Format(" Delete From Task where ID={0}", taskEntity3.ID);
                                string sqlText2 = string.Format(" Delete From TaskCondition where TaskID={0}", taskEntity3.ID);
                                string sqlText3 = string.Format(" Delete From TaskTime where TaskID={0}", taskEntity3.ID);
                                // The three deletes remove the task together with its conditions
                                // and times; Result reports success, and ErrorMessage is logged
                                // when it fails.
                                var boolResult = DbHelper.ExecuteNonQuery(new List<string>() { sqlText1, sqlText2, sqlText3 });
                                string str = "删除成功.";
                                if (boolResult.Result)
                                {
                                    // On success the task leaves the list and the remembered
                                    // selection is cleared, so Edit and Delete are disabled the
                                    // next time the menu opens.
                                    ListTaskEntity.Remove(taskEntity3);
                                    this._selectedEntity = null;
                                    paramerterHelper.ChangeDataVersion();
                                }
                                else
                                {
                                    str = "删除失败.";
                                    Logs.LogWrite(boolResult.ErrorMessage);
                                }
                                // The message box appears in both cases, with the success or
                                // failure text set above.
                                MessageBox.Show(str);
                            }
                        }
                        break;
                    case "menuReName":
                        break;
                    case "menuTop":
                        break;
                    case "menuBotton":
                        break;
                    case "menuUp":
                        break;
                    case "menuDown":
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        #endregion

        #region socket数据返回事件
        private void commonHelper_ReceivedEvent(object sender, ReceivedEventArgs e)
        {
            //此处返回的是不同线程
            this.Dispatcher.Invoke(new ThreadStart(() =>
            {
                // Only the task state reply ("...*TASK*STATE*...#") is handled here; other traffic
                // on the shared CommonHelper, including the OK replies to on/off commands and the
                // devices' "*STATE*id:value#" pushes, is passed over by this handler.
                if (!string.IsNullOrEmpty(e.ReceivedMessage))
                {
                    // For example, "...*TASK*STATE*3:1;5:0#" sets task 3 to on and task 5 to off.
                    if (e.ReceivedMessage.Contains("TASK*STATE"))
                    {
                        //此处要求回的是任务的状态，当返回值是STATE时
                        if (this.ListTaskEntity != null && this.ListTaskEntity.Count > 0)
                        {
                            var message = e.ReceivedMessage;
                            // From the last '*' onward, with '*' and '#' stripped: "*3:1;5:0#"
                            // becomes "3:1;5:0", which is split on ';' into "3:1" and "5:0".
                            string pairs = message.Substring(message.LastIndexOf("*")).Replace("*", "").Replace("#", "");
                            var records = pairs.Split(new char[] { ';' });
                            if (records.Length == 0) return;
                            foreach (var result in records)
                            {
                                // A trailing ';' leaves an empty record, which is skipped here.
                                if (string.IsNullOrEmpty(result))
                                {
                                    continue;
                                }
                                var status = result.Split(new char[] { ':' });
                                // A record without a ':' is skipped, so one malformed pair does
                                // not stop the rest.
                                if (status.Length < 2)
                                {
                                    continue;
                                }
                                // IDs are compared as text, so "3" matches task 3 but "03" matches
                                // nothing; pairs for tasks that are not listed are ignored.
                                var task = ListTaskEntity.FirstOrDefault(ss => ss.ID.ToString() == status[0]);
                                if (task != null)
                                {
                                    // Only "1" means on; any other value shows the off image.
                                    if (status[1] == "1")
                                    {
                                        task.OnVisibility = Visibility.Visible;
                                        task.OffVisibility = Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        task.OnVisibility = Visibility.Collapsed;
                                        task.OffVisibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                    }
                }
            }));
        }
        #endregion

        /// <summary>
        /// Clicking the off image turns the task on: the images switch before any reply, and the
        /// Task row's State becomes 1 only when the reply contains OK.
        /// </summary>
        private void ClickOffEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var image = sender as Image;
            var taskEntity = image.DataContext as TaskEntity;
            var parameterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // The command targets this task's ID on the device identified by the current IMEI.
            string senCommand = CommandHelper.taskCommand(1, parameterHelper.IMEI, taskEntity.ID, "ON");
            taskEntity.OffVisibility = Visibility.Collapsed;
            taskEntity.OnVisibility = Visibility.Visible;
            // StartRevice is called before SendAsync here, in ClickOnEvent and in RefreshStatus
            // alike.
            var commonHelper = CommonHelper.Create();
            var args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
                {
                    // With no reply data nothing is stored, and the images keep the state set
                    // before sending.
                    if (args.Data == null) return;
                    string result = args.Data.ToString();
                    if (result.Contains("OK"))
                    {
                        string sql = string.Format(" Update Task Set State={0} where Id={1}", 1, taskEntity.ID);
                        var results = DbHelper.ExecuteNonQuery(sql);
                        if (!results.Result)
                        {
                            MessageBox.Show("更新数据失败.");
                        }
                    }
                };
            commonHelper.StartRevice();
            commonHelper.SendAsync(senCommand, args);
        }

        /// <summary>
        /// Mirror of ClickOffEvent: clicking the on image sends OFF, shows the off image at once,
        /// and stores State 0 only when the reply contains OK.
        /// </summary>
        private void ClickOnEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var image = sender as Image;
            var taskEntity = image.DataContext as TaskEntity;
            var parameterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string senCommand = CommandHelper.taskCommand(1, parameterHelper.IMEI, taskEntity.ID, "OFF");
            taskEntity.OffVisibility = Visibility.Visible;
            taskEntity.OnVisibility = Visibility.Collapsed;
            var commonHelper = CommonHelper.Create();
            var args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                if (args.Data == null) return;
                string result = args.Data.ToString();
                // The raw reply is written to the console before it is checked for OK.
                System.Console.WriteLine("reMessage:" + result);
                if (result.Contains("OK"))
                {
                    string sql = string.Format(" Update Task Set State={0} where Id={1}", 0, taskEntity.ID);
                    var results = DbHelper.ExecuteNonQuery(sql);
                    if (!results.Result)
                    {
                        MessageBox.Show("更新数据失败.");
                    }
                }
            };
            commonHelper.StartRevice();
            commonHelper.SendAsync(senCommand, args);
        }

        #region 私有方法

        /// <summary>
        /// 得到一个新的任务对象的编号 
        /// </summary>
        /// <returns></returns>
        private int GetNewTaskIndex()
        {
            // With no tasks the numbering starts at 1.
            if (this.ListTaskEntity == null || this.ListTaskEntity.Count <= 0)
            {
                return 1;
            }
            else
            {

                int maxValue = this.ListTaskEntity.Select(item => item.Index).Max();
                return maxValue + 1;
            }
        }
        #endregion

        /// <summary>
        /// 调用此方法，刷新任务的实际状态值
        /// </summary>
        public void RefreshStatus()
        {
            try
            {
                ParameterHelper parmeterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                // No Completed handler is attached to args; the status reply is picked up by
                // commonHelper_ReceivedEvent, which parses the TASK*STATE pairs and updates the
                // list.
                string sendStatus = CommandHelper.GenerateTaskStatusCommandString(1, parmeterHelper.IMEI);
                CommonHelper commonHelper = CommonHelper.Create();
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                commonHelper.StartRevice();
                commonHelper.SendAsync(sendStatus, args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
