/*
 * Lists all user groups and lets an administrator add, edit or delete them through the
 * UserGRPDetail dialog, from a context menu or from per-row buttons. The context menu is attached
 * when the control loads and again whenever ParameterHelper reports a new current user. Each
 * successful change updates the bound ObservableCollection in place and calls ChangeDataVersion on
 * the shared ParameterHelper. The list is filled only when LoadData runs, which refills the same
 * collection each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Commun;
using Data;
using System.ComponentModel;

namespace BelraLix
{
    /// <summary>
    /// UserGRPListControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserGRPListControl : UserControl
    {
        #region 成员变量
        /// <summary>
        /// 级别列表
        /// </summary>
        ObservableCollection<UserGRPEntity> _userGRPEntityList = new ObservableCollection<UserGRPEntity>();

        ParameterHelper paramerterHelper = App.Current.Resources["paramerterHelper"] as ParameterHelper;

        /// <summary>
        /// Null until a row is first selected and again after a context-menu delete; the context
        /// menu enables edit and delete from this value.
        /// </summary>
        private object _selectedEntity = null;

        CommonHelper commonHelper = CommonHelper.Create();
        #endregion

        #region 成员方法

        #endregion

        #region 私有方法
        public UserGRPListControl()
        {
            InitializeComponent();
            paramerterHelper = App.Current.Resources["paramerterHelper"] as ParameterHelper;
            // The context menu is attached once an admin user with a name signs in, and removed
            // again when the user changes to a non-admin.
            paramerterHelper.PropertyChanged += (object o, PropertyChangedEventArgs propery) =>
                {
                    // An enum's ToString gives its member name, so this matches the "CurrentUser"
                    // property name raised by ParameterHelper.
                    if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                    {
                        if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
                        {
                            // The same ContextMenu instance from the control's resources is reused
                            // each time it is attached.
                            var menu = this.Resources["contextMenu"] as ContextMenu;
                            if (menu != null)
                            {
                                lbUserGRP.ContextMenu = menu;
                            }
                        }
                        else
                        {
                            lbUserGRP.ContextMenu = null;
                        }
                    }
                };
            // The menu is also set on Loaded because the PropertyChanged handler only sees user
            // changes made after construction.
            this.Loaded += new RoutedEventHandler(UserGRPListControl_Loaded);
        }

        void UserGRPListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the handler does nothing, so no user lookup runs there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.LoadAuthority();
            }
        }

        /// <summary>
        /// 加载权限相关数据
        /// </summary>
        private void LoadAuthority()
        {
            // Here the menu is only attached, never removed, and the user name is not checked.
            if (paramerterHelper.CurrentUser != null && paramerterHelper.CurrentUser.IsAdmin)
            {
                var menu = this.Resources["contextMenu"] as ContextMenu;
                if (menu != null)
                {
                    lbUserGRP.ContextMenu = menu;
                }
            }
            
        }

        /// <summary>
        /// 加载用户组数据
        /// </summary>
        public void LoadData()
        {
            try
            {
                // Clearing and refilling the same collection keeps the ListBox bound to one
                // instance. If GetUserGRPList throws, the list stays empty and the message box
                // shows the error.
                this._userGRPEntityList.Clear();

                var groups = DataManager.GetUserGRPList(string.Empty, string.Empty);
                groups.ForEach((UserGRPEntity a) =>
                {
                    this._userGRPEntityList.Add(a);
                });

                this.lbUserGRP.ItemsSource = this._userGRPEntityList;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message ?? "");
            }
        }

        private void lbUserGRP_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ListBox sc = sender as ListBox;
            if (sc.ContextMenu == null)
            {
                return;
            }
            // Items are taken by position, so the contextMenu resource must keep edit at index 2
            // and delete at index 3; any other kind of item there makes the cast null and the next
            // access throw.
            MenuItem menuAdd = sc.ContextMenu.Items.GetItemAt(0) as MenuItem;
            MenuItem menuEdit = sc.ContextMenu.Items.GetItemAt(2) as MenuItem;
            MenuItem menuDel = sc.ContextMenu.Items.GetItemAt(3) as MenuItem;
            // Edit and delete depend on the last selected row, not on the current selection.
            if (_selectedEntity != null)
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

        private void lbUserGRP_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbUserGRP.SelectedItem != null)
            {
                // The last selected row is kept even after the selection is cleared, so edit and
                // delete still act on it until it is deleted.
                this._selectedEntity = this.lbUserGRP.SelectedItem;
            }
        }

        /// <summary>
        /// 添加/修改/删除用户组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                MenuItem mi = sender as MenuItem;
                // The switch uses the MenuItem's Name; rename and the ordering items match but do
                // nothing, and unknown names fall through.
                switch (mi.Name)
                {
                    case "menuAdd":
                        // A fresh entity takes the dialog's insert branch unless its GRPID is
                        // above zero.
                        UserGRPEntity userGRPEntity = new UserGRPEntity();
                        userGRPEntity.Name = string.Empty;
                        UserGRPDetail addWindow = new UserGRPDetail(userGRPEntity);
                        if (addWindow.ShowDialog()==true)
                        {
                            // The dialog has already inserted the group when it returns true. The
                            // data version is bumped after each change so that views watching
                            // ParameterHelper can reload.
                            this.paramerterHelper.ChangeDataVersion();
                            // The new group is added to the list only after the dialog returns
                            // true, so a cancel leaves the list unchanged.
                            _userGRPEntityList.Add(userGRPEntity);
                        }
                        break;
                    case "menuEdit":
                        // The is test also rejects null, so edit does nothing before a row has
                        // been selected.
                        if (_selectedEntity is UserGRPEntity)
                        {
                            userGRPEntity = this._selectedEntity as UserGRPEntity;
                            addWindow = new UserGRPDetail(userGRPEntity);
                            if (addWindow.ShowDialog() == true)
                            {
                                // The dialog edited this same instance, so the list row already
                                // refers to the changed object; it is written through
                                // UpdateUserGRPEntity once the dialog returns true.
                                DataManager.UpdateUserGRPEntity(userGRPEntity);
                                this.paramerterHelper.ChangeDataVersion();
                            }
                        }
                        break;
                    case "menuDel":
                        if (_selectedEntity is UserGRPEntity)
                        {
                            MessageBoxResult result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                            if (result == MessageBoxResult.Yes)
                            {
                                UserGRPEntity entity = _selectedEntity as UserGRPEntity;
                                // The group is deleted by its ID. It is then removed from the
                                // collection and _selectedEntity is cleared, so edit and delete
                                // stay disabled until another row is selected.
                                DataManager.DeleteUserGRPEntity(entity.ID);
                                this.paramerterHelper.ChangeDataVersion();
                                _userGRPEntityList.Remove(entity);
                                _selectedEntity = null;
                            }
                        }
                        break;
                    case "menuReName":
                        break;
                    case "menuTop":
                        break;
                    case "menuUp":
                        break;
                    case "menuDown":
                        break;
                    case "menuBotton":
                        break;
                }
            }
             catch (Exception ex)
                {
                    // Any exception from a dialog or a DataManager call is shown here, and the
                    // remaining steps of that case are skipped.
                    MessageBox.Show(ex.Message);
                }
        }

        private void BtnExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The button's DataContext is the row's group; the add branch ignores it.
                Button button = sender as Button;
                UserGRPEntity entity = button.DataContext as UserGRPEntity;
                // Tag holds the operation as text: 1 edits, 2 deletes, 3 adds. Text that is not a
                // number throws and is shown by the catch below; any other number does nothing.
                short op = Int16.Parse(button.Tag.ToString());

                if (op == 1)//编辑
                {
                    UserGRPDetail detailWindow = new UserGRPDetail(entity);
                    // On a modal window that has closed, DialogResult is false when it was never
                    // set, so .Value reads false rather than throwing.
                    if (detailWindow.ShowDialog().Value)
                    {
                        DataManager.UpdateUserGRPEntity(entity);
                        this.paramerterHelper.ChangeDataVersion();
                    }
                }
                else if (op == 2)//删除
                {
                    MessageBoxResult result = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.Yes)
                    {
                        DataManager.DeleteUserGRPEntity(entity.ID);
                        this.paramerterHelper.ChangeDataVersion();
                        _userGRPEntityList.Remove(entity);
                    }
                }
                else if (op == 3)//添加
                {
                    UserGRPEntity newEntity = new UserGRPEntity();
                    newEntity.Name = string.Empty;
                    UserGRPDetail detailWindow = new UserGRPDetail(newEntity);
                    if (detailWindow.ShowDialog().Value)
                    {
                        this.paramerterHelper.ChangeDataVersion();
                        _userGRPEntityList.Add(newEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion

       
    }
}
