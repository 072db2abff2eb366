/*
 * Lists users in lbUser and manages them in the local database through DataManager and on the
 * device through '*'-delimited access commands. LoadData fills the list from the database and
 * loadUserList from the device's LIST reply, both into the same _userEntityList. The admin context
 * menu is attached on Loaded and whenever CurrentUser changes; its items add, edit and delete
 * local rows only. Row buttons tagged 1, 2 and 3 edit, delete and add a user. Edit and delete
 * change the database first, then send UPDATE and GROUP or DELETE; add sends ADD and inserts
 * locally only after a reply without error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;


namespace BelraLix
{
    /// <summary>
    /// UserListControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserListControl : UserControl
    {

        /// <summary>
        /// One collection instance is kept and refilled with Clear and Add, so both loaders and the
        /// add and delete paths work on the same list that lbUser shows.
        /// </summary>
        ObservableCollection<UserEntity> _userEntityList = new ObservableCollection<UserEntity>();

        /// <summary>
        /// Looked up again in the constructor, so the field holds the resource as it is once the
        /// control is built.
        /// </summary>
        ParameterHelper paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;

        CommonHelper commonHelper = CommonHelper.Create();

        #region 构建函数
        public UserListControl()
        {
            InitializeComponent();

            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;

            // The admin context menu is attached when CurrentUser changes to an admin, and removed
            // when it changes to a non-admin.
            paramerterHelper.PropertyChanged += (o, propery) =>
            {
                // PropertyChanged carries only a name, so it is compared with the enum member's
                // name to react to CurrentUser alone.
                if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString()) //授权发生变化
                {
                    // Admin means a non-null user with a non-empty UserName and IsAdmin true. Any
                    // other user, including a change to null, removes the menu.
                    if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin == true)
                    {
                        //如果是管理员   
                        var item = this.Resources["contextMenu"];
                        // If the resource is missing or not a ContextMenu, the list keeps whatever
                        // menu it had.
                        if (item is ContextMenu)
                        {
                            lbUser.ContextMenu = item as ContextMenu;
                        }
                    }
                    else
                    {
                        lbUser.ContextMenu = null;
                    }
                }
            };
            // Authority is applied on Loaded so a user already logged in before this control
            // appears still gets the menu; later changes come through the handler above.
            this.Loaded += new RoutedEventHandler(UserListControl_Loaded);
        }
        void UserListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer so the check runs only in the running application.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                LoadAuthority();
            }
        }
        //更新用户列表
        private void LoadAuthority()
        {
            // Only attaches the menu and never removes it. Unlike the handler, it does not require
            // a non-empty UserName.
            if (paramerterHelper.CurrentUser != null && paramerterHelper.CurrentUser.IsAdmin == true)
            {
                //如果是管理员
                var item = this.Resources["contextMenu"];
                if (item is ContextMenu)
                {
                    lbUser.ContextMenu = item as ContextMenu;
                }
            }
        }

        //加载数据
        public void LoadData()
        {
            try
            {
                // Cleared first so a reload replaces the list instead of appending to it.
                _userEntityList.Clear();
                var list = DataManager.GetUserList(string.Empty, string.Empty);
                list.ForEach(a =>
                {

                    _userEntityList.Add(a);
                });
                // ItemsSource is set to the same collection that later adds and removes change, so
                // the ListBox follows them through ObservableCollection notifications.
                lbUser.ItemsSource = _userEntityList;
            }
            catch (Exception exx)
            {
                // Any failure reading users ends here with its message; the list keeps whatever
                // was added before the failure.
                MessageBox.Show(exx.Message ?? "");
            }
        }


        //加载用户列表
        public void loadUserList()
        {
            var paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // The LIST request authenticates with the logged-in user's name and the MD5 of the
            // password typed at login.
            string cmd = CommandHelper.accessCommand((short)1, paramerterHelper.IMEI, "LIST", paramerterHelper.CurrentUser.UserName, Commons.MD5Encrypt(paramerterHelper.CurrentUser.Password));
            var _commonHelper = CommonHelper.Create();

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
            {
                // A transport error is shown and the current list is left as it is.
                if (args.Error != null)
                {
                    MessageBox.Show(args.Error.Message
                        );
                    return;
                }
                // A completion without data leaves the list untouched and shows nothing.
                if (args.Data == null)
                    return;

                string reMessage = args.Data.ToString();
                System.Console.WriteLine("reMessage:" + reMessage);
                if (reMessage != null)
                {
                    string[] arrData = args.Data.ToString().Split('*');
                    // Only a reply of exactly seven '*' parts is used. Field 6 holds the users as
                    // ';'-separated entries, each with name, type and group separated by commas.
                    if (arrData.Length == 7)
                    {
                        this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                        {
                            // The list is rebuilt inside the dispatcher call, so clearing and
                            // filling happen together on the control's thread.
                            _userEntityList.Clear();
                            var list = arrData[6].Split(new char[] { ';' });
                            for (int i = 0; i < list.Length; i++)
                            {
                                string p = list[i];
                                string[] arr = p.Split(new char[] { ',' });
                                // The entry a,0,2 gives UserName a, UserType 0 and GRPID 2.
                                // Entries without exactly three parts are skipped, and an entry
                                // whose numbers fail int.Parse is dropped by the empty catch.
                                if (arr.Length == 3)
                                {
                                    try
                                    {
                                        var entity = new UserEntity();
                                        entity.UserName = arr[0];
                                        entity.UserType = int.Parse(arr[1]);
                                        entity.GRPID = int.Parse(arr[2]);
                                        _userEntityList.Add(entity);
                                    }
                                    catch
                                    { }
                                }
                            }
                            lbUser.ItemsSource = _userEntityList;
                        }));
                    }
                }
            });

            _commonHelper.StartRevice();
            _commonHelper.SendAsync(cmd, args);
        }
        #endregion

        #region 右键菜单创建

        //编辑菜单的时候.
        private void lbUser_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var item = sender as ListBox;
            // Non-admins have no menu, so there is nothing to enable.
            if (item.ContextMenu == null)
                return;
            // Items are taken by position: index 2 is treated as delete and index 3 as rename.
            // Reordering the menu in XAML changes which items are toggled.
            var menu1 = item.ContextMenu.Items.GetItemAt(0) as MenuItem;
            var menuDel = item.ContextMenu.Items.GetItemAt(2) as MenuItem;
            var menuReName = item.ContextMenu.Items.GetItemAt(3) as MenuItem;
            // Delete and rename are enabled only while a selection is remembered in
            // _selectedEntity.
            if (_selectedEntity != null)
            {

                menuDel.IsEnabled = true;
                menuReName.IsEnabled = true;
                menuDel.IsEnabled = true;
                menuReName.IsEnabled = true;
            }
            else
            {
                menuDel.IsEnabled = false;
                menuReName.IsEnabled = false;
                menuDel.IsEnabled = false;
                menuReName.IsEnabled = false;
            }
        }
        /// <summary>
        /// 右键菜单事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        object _selectedEntity = null;
        /// <summary>
        /// Keeps the last non-null selection. Clearing the selection does not reset
        /// _selectedEntity; deleting it from the menu does.
        /// </summary>
        private void lbUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbUser.SelectedItem != null)
            {
                _selectedEntity = lbUser.SelectedItem;
            }
        }

        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var source = sender as MenuItem;
                // Dispatches on the MenuItem's Name, so the names set in XAML must match these
                // case labels exactly.
                switch (source.Name)
                {
                    case "menuAdd":
                        {
                            UserEntity entity = new UserEntity();
                            entity.UserName = string.Empty;
                            var model = new UserDetail(entity);
                            // ShowDialog gives true only when the dialog closed with DialogResult
                            // true; only then is the new user inserted.
                            if (model.ShowDialog().Value)
                            {
                                // The ID returned by the insert is stored on the entity.
                                entity.ID = DataManager.InsertUserEntity(entity);
                                paramerterHelper.ChangeDataVersion();
                            }
                        }
                        break;
                    case "menuEdit":
                        {
                            // The is test also fails for null, so with nothing selected this case
                            // does nothing.
                            if (_selectedEntity is UserEntity)
                            {
                                UserEntity entity = _selectedEntity as UserEntity;
                                var model = new UserDetail(entity);
                                // Changes are written to the database only when the dialog is
                                // confirmed.
                                if (model.ShowDialog().Value)
                                {
                                    DataManager.UpdateUserEntity(entity);
                                    paramerterHelper.ChangeDataVersion();
                                }
                            }
                        }
                        break;
                    case "menuDel":
                        {
                            if (_selectedEntity is UserEntity)
                            {
                                MessageBoxResult result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);

                                if (result == MessageBoxResult.Yes)
                                {
                                    UserEntity entity = _selectedEntity as UserEntity;
                                    // The row is deleted by ID, then removed from the list. The
                                    // remembered selection is cleared so delete and rename are
                                    // disabled on the next opening.
                                    DataManager.DeleteUserEntity(entity.ID);
                                    paramerterHelper.ChangeDataVersion();
                                    _userEntityList.Remove(entity);
                                    _selectedEntity = null;
                                }
                            }
                        }
                        break;
                    case "menuReName":

                        break;
                    case "menuTop":

                        break;
                    case "menuUp":

                        break;
                    case "menuBotton":
                        break;
                    case "menuDown":
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialogs or database calls are shown in a message box instead of
                // propagating.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        //编辑行数据
        private void BtnExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var source = sender as Button;
                UserEntity entity = source.DataContext as UserEntity;
                // The button's Tag chooses the action: 1 edits, 2 deletes and 3 adds. A Tag that
                // is not a number throws and is reported by the catch below.
                int type = short.Parse(source.Tag.ToString());
               
                if (type == 1)
                {
                    var model = new UserDetail(entity);
                    // The old name is kept before the dialog so a rename can be detected and
                    // undone if the new name clashes.
                    var userName = entity.UserName;
                    if (model.ShowDialog().Value)
                    {
                        // A blank name stops here, before anything is written locally or sent to
                        // the device.
                        if (string.IsNullOrWhiteSpace(entity.UserName))
                        {
                            MessageBox.Show("用户名称,不能为空.");
                            return;
                        }
                        // The duplicate check runs only on rename, so saving a user under an
                        // unchanged name does not match its own row.
                        if (entity.UserName != userName)
                        {
                            // Single quotes are doubled for the SQL literal, so the name a'b is
                            // queried as 'a''b'.
                            var sql = string.Format(" select count(*) from [User] where userName='{0}'", entity.UserName.Replace("'", "''"));
                            var countResult = DbHelper.GetScalarObject(sql);
                            if (!countResult.Result)
                            {
                                MessageBox.Show(countResult.ErrorMessage);
                                return;
                            }
                            // The count(*) scalar is converted through its string to the number of
                            // users already holding the name.
                            var count = Convert.ToInt32(countResult.ObjectValue.ToString());
                            if (count > 0)
                            {
                                MessageBox.Show("用户名称已经存在.");
                                // On a clash the name is put back and the password cleared, and
                                // nothing is saved or sent.
                                entity.UserName = userName;
                                entity.Password = string.Empty;
                                return;
                            }
                        }
                        //先更新本地用户。
                        DataManager.UpdateUserEntity(entity);
                        // The local row is updated and the data version bumped before any command
                        // goes to the device.
                        paramerterHelper.ChangeDataVersion();
                        //在更新服务器端。
                        var currentHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                        if (currentHelper != null)
                        {
                            // A null password is hashed as an empty string.
                            if (entity.Password == null)
                            {
                                entity.Password = "";
                            }
                            // UPDATE carries the user name, the MD5 of the password and the user
                            // type, taken from the entity after editing.
                            string cmd1 = CommandHelper.accessCommand((short)1, currentHelper.IMEI, "UPDATE", entity.UserName, Commons.MD5Encrypt(entity.Password), entity.UserType);
                            var _commonHelper1 = CommonHelper.Create();

                            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                            // The reply is only written to the console. With no data the handler
                            // returns, and nothing is shown to the user.
                            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
                            {
                                if (args.Data == null) return;
                                string reMessage = args.Data.ToString();
                                System.Console.WriteLine("reMessage:" + reMessage);
                            });

                            _commonHelper1.StartRevice();
                            _commonHelper1.SendAsync(cmd1, args);

                            // The group is sent as a separate GROUP command right after UPDATE,
                            // without waiting for its reply, using an empty password hash.
                            setGroup((short)1, currentHelper.IMEI, entity.UserName, "", entity.GRPID);
                        }
                    }
                }
                else if (type == 2)
                {
                    //删除Entity
                    MessageBoxResult result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);

                    if (result == MessageBoxResult.Yes)
                    {
                        // The local row is deleted by the user's name, since a row the host
                        // listed carries no local ID. The item is removed from the list when the
                        // DELETE is sent, without waiting for the reply.
                        DataManager.GetUserList(string.Empty, string.Empty).Where(a => a.UserName == entity.UserName).ToList().ForEach(a => DataManager.DeleteUserEntity(a.ID));
                        paramerterHelper.ChangeDataVersion();
                        //在更新服务器端。
                        var currentHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                        if (currentHelper != null)
                        {
                            // DELETE sends the MD5 of an empty string in the password field,
                            // together with the user type.
                            string cmd1 = CommandHelper.accessCommand((short)1, currentHelper.IMEI, "DELETE", entity.UserName, Commons.MD5Encrypt(""), entity.UserType);
                            var _commonHelper1 = CommonHelper.Create();

                            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
                            {
                                if (args.Data == null) return;
                                string reMessage = args.Data.ToString();
                                System.Console.WriteLine("reMessage:" + reMessage);
                            });

                            _commonHelper1.StartRevice();
                            _commonHelper1.SendAsync(cmd1, args);
                            // The row leaves the list only when the helper resource was found; the
                            // local rows are already deleted by then.
                            _userEntityList.Remove(entity);
                        }
                    }
                }
                else if (type == 3)
                {
                    // A fresh entity with empty name and password is filled by the dialog; the
                    // row's own entity is not used for an add.
                    UserEntity newEntity = new UserEntity();
                    newEntity.UserName = string.Empty;
                    newEntity.Password = string.Empty;
                    var model = new UserDetail(newEntity);
                    if (model.ShowDialog().Value)
                    {
                        //先更新数据库.
                        if (string.IsNullOrWhiteSpace(newEntity.UserName))
                        {
                            MessageBox.Show("用户名称,不能为空.");
                            return;
                        }
                        // A new name must not match any existing local user, checked the same way
                        // as for a rename.
                        var sql = string.Format(" select count(*) from [User] where userName='{0}'", newEntity.UserName.Replace("'", "''"));
                        var countResult = DbHelper.GetScalarObject(sql);
                        if (!countResult.Result)
                        {
                            MessageBox.Show(countResult.ErrorMessage);
                            return;
                        }
                        var count = Convert.ToInt32(countResult.ObjectValue.ToString());
                        if (count > 0)
                        {
                            MessageBox.Show("用户名称已经存在.");
                            return;
                        }

                        //在更新服务器端。
                        var paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                        // ADD sends the new name, the MD5 of the typed password and the chosen
                        // user type.
                        string cmd1 = CommandHelper.accessCommand((short)1, paramerterHelper.IMEI, "ADD", newEntity.UserName, Commons.MD5Encrypt(newEntity.Password), newEntity.UserType);
                        var _commonHelper1 = CommonHelper.Create();

                        SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                        args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
                        {
                            // The local insert waits for the device. Only a completion without
                            // error inserts the row, bumps the data version and shows the user in
                            // the list.
                            if (args.Error == null)
                            {
                                this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                                {
                                    try
                                    {
                                        // Runs inside Dispatcher.Invoke so the list change happens
                                        // on the control's thread. An exception here is shown
                                        // rather than lost in the callback.
                                        newEntity.ID = DataManager.InsertUserEntity(newEntity);
                                        paramerterHelper.ChangeDataVersion();
                                        _userEntityList.Add(newEntity);
                                        string reMessage = args.Data.ToString();
                                        System.Console.WriteLine("reMessage:" + reMessage);
                                    }
                                    catch (Exception exx)
                                    {
                                        MessageBox.Show(exx.Message);
                                    }
                                }));
                            }
                            else
                            {
                                // On error nothing is stored locally and the message is shown.
                                MessageBox.Show(args.Error.Message
                                    );
                            }
                        });

                        _commonHelper1.StartRevice();
                        _commonHelper1.SendAsync(cmd1, args);
                    }



                    //添加
                }
            }
            catch (Exception ex)
            {
                // Tag parsing, dialog and database errors raised in this method are shown here.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sends a GROUP command assigning userGroup to user, with the MD5 of the given password;
        /// the reply is only written to the console.
        /// </summary>
        private void setGroup(short uid, string imei, string user, string password, int userGroup)
        {
            string cmd1 = CommandHelper.accessCommand((short)1, imei, "GROUP", user, Commons.MD5Encrypt(password), userGroup);
            var _commonHelper1 = CommonHelper.Create();

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
            {
                if (args.Data == null) return;
                string reMessage = args.Data.ToString();
                System.Console.WriteLine("reMessage:" + reMessage);
            });

            _commonHelper1.StartRevice();
            _commonHelper1.SendAsync(cmd1, args);
        }

        private void lbTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
