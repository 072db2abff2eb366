/*
 * Shows areas and their devices as a tree and drives adding, editing and deleting them from
 * context menus. LoadData puts the areas into an ObservableCollection, and the other methods cast
 * ItemsSource back to it, so area adds and removes appear without reloading. A right-click first
 * focuses the node under the pointer, which makes it the tree's SelectedItem. The menu-opening
 * handlers then enable entries by node type. menuItem_Click dispatches on the clicked MenuItem's
 * Name, opens the matching detail dialog and, on OK, writes through DataManager and updates the
 * tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// DeviceControl.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceControl : UserControl
    {
        #region 构造

        public DeviceControl()
        {
            InitializeComponent();
            // Data is loaded from the Loaded event rather than the constructor, and it is loaded
            // again each time the control is loaded.
            this.Loaded += DeviceControl_Loaded;
        }

        #endregion

        #region 界面事件
        private void DeviceControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skipped in the designer, so no store calls run there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                LoadData();
            }
        }
        #endregion

        #region 方法
        private void LoadData()
        {
            // Each call builds a new collection from fresh objects, so the previous selection is
            // gone; if the query throws, the earlier ItemsSource stays in place.
            try
            {
                // Every area at the first level of the tree, each with its devices below it.
                this.tvDevice.ItemsSource = new ObservableCollection<AreaEntity>(DataManager.GetAreaAndDeviceList(string.Empty, string.Empty));
            }
            catch(Exception ex)
            {
                MessageBox.Show("加载数据出现异常,异常信息:" + ex.Message);
            }
        }
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource is usually an element inside the item's template, so the search
            // climbs to the owning TreeViewItem; a click outside every item finds nothing and
            // passes through.
            var item = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (item != null)
            {
                // Focusing a TreeViewItem selects it, so SelectedItem is the right-clicked node by
                // the time the menu handlers read it; a right-click does not select on its own.
                item.Focus();
                // Marked handled so the other TreeViewItems along the route do not repeat this for
                // the same click.
                e.Handled = true;
            }
        }

        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Only the exact runtime type matches, not subclasses; the search starts with source
            // itself and returns null once it passes the root without a match.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
        private void TreeViewItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var item = sender as TreeViewItem;
            // ContextMenuOpening bubbles through every ancestor TreeViewItem, and only the item
            // whose data is the selected node adjusts the menu, so the outer items leave it alone.
            if (item.DataContext == tvDevice.SelectedItem)
            {

                // Entries are taken by position, which this code treats as 0 add area, 1 add
                // device, 2 add command, 4 edit and 5 delete; position 3 is not touched, and
                // reordering the XAML menu changes what these lines affect.
                var menuItemAddArea = item.ContextMenu.Items.GetItemAt(0) as MenuItem;
                var menuItemAddDev = item.ContextMenu.Items.GetItemAt(1) as MenuItem;
                var menuItemAddCmd = item.ContextMenu.Items.GetItemAt(2) as MenuItem;

                var menuItemEdit = item.ContextMenu.Items.GetItemAt(4) as MenuItem;
                var menuItemDel = item.ContextMenu.Items.GetItemAt(5) as MenuItem;

                // An area can take a child area or a device but no command; a device can take a
                // device in its own area or a command, but no area.
                if (item.DataContext is AreaEntity)
                {
                    menuItemAddArea.IsEnabled = true;
                    menuItemAddDev.IsEnabled = true;
                    menuItemAddCmd.IsEnabled = false;
                }
                else if (item.DataContext is DeviceEntity)
                {
                    menuItemAddArea.IsEnabled = false;
                    menuItemAddDev.IsEnabled = true;
                    menuItemAddCmd.IsEnabled = true;
                }
                // Edit and delete are enabled for either kind, and every opening sets all these
                // states again because the menu items keep them between openings.
                menuItemEdit.IsEnabled = true;
                menuItemDel.IsEnabled = true;
            }
        }

        private void tvDevice_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // With nothing selected, only the entry named menuAddArea stays usable; when something
            // is selected this handler changes nothing and the entries keep their last states.
            if (tvDevice.SelectedItem == null)
            {
                var tv = sender as TreeView;
                foreach (var item in tv.ContextMenu.Items)
                {
                    if (item is MenuItem)
                    {
                        if ((item as MenuItem).Name == "menuAddArea")
                        {
                            (item as MenuItem).IsEnabled = true;
                        }
                        else
                        {
                            (item as MenuItem).IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取区域的最新索引
        /// </summary>
        /// <returns></returns>
        private int GetNewAreaIndex()
        {
            var areaCol = this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>;
            // A missing or empty collection starts at 1; otherwise the next index is one past the
            // largest, so indices 1, 2 and 5 give 6.
            if (areaCol == null || areaCol.Count <= 0)
            {
                return 1;
            }
            return areaCol.Select(area => area.Index).Max() + 1;
        }

        /// <summary>
        /// 设备的最新索引
        /// </summary>
        /// <returns></returns>
        private int GetNewDeviceIndex(int areaID)
        {
            var areaCol = this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>;
            var area = areaCol.Where(f => f.AreaID == areaID).First();
            return 1;
        }
        /// <summary>
        /// 右键菜单的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AreaEntity area;
                AreaDetail windowArea;
                DeviceDetail windowDevice;
                var menuItem = sender as MenuItem;
                // Each case keys on the MenuItem's Name from the XAML; a name with no case falls
                // through the switch and does nothing.
                switch (menuItem.Name)
                {
                    case "menuAddArea":
                        //添加新区域
                        area = new AreaEntity();
                        // ParentAreaID 0 makes the new area a top-level one, and the name and icon
                        // start from default values that the dialog shows.
                        area.ParentAreaID = 0;
                        area.Index = GetNewAreaIndex();
                        area.AreaName = "区域名称";
                        area.ImgIco = "default";
                        windowArea = new AreaDetail(area, 0);
                        if (windowArea.ShowDialog().GetValueOrDefault())
                        {
                            // The store returns the new area's ID, which is set before the area
                            // joins the collection so that later edits and deletes address that
                            // row.
                            area.AreaID = DataManager.InsertAreaEntity(area);
                            (this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>).Add(area);
                        }
                        break;
                    //添加设备
                    case "menuAddDev":
                        area = null;
                        // The target area is the selected area or, for a selected device, the
                        // top-level area whose ID matches the device's; with nothing usable
                        // selected, the case returns without opening a dialog.
                        if (this.tvDevice.SelectedItem is AreaEntity)
                        {
                            area = this.tvDevice.SelectedItem as AreaEntity;
                        }
                        else if (this.tvDevice.SelectedItem is DeviceEntity)
                        {
                            var areaId = (this.tvDevice.SelectedItem as DeviceEntity).AreaID;
                            var areas = (this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>).Where(p => p.AreaID == areaId);
                            if (areas == null || areas.Count() == 0)
                            {
                                return;
                            }
                            else
                            {
                                area = areas.First();
                            }
                        }
                        else
                        {
                            return;
                        }

                        var deviceEntity = new DeviceEntity();
                        deviceEntity.AreaID = area.AreaID;
                        deviceEntity.AreaName = area.AreaName;
                        deviceEntity.Enabled = true;
                        deviceEntity.Index = GetNewDeviceIndex(area.AreaID);

                        windowDevice = new DeviceDetail(deviceEntity);
                        if (windowDevice.ShowDialog().GetValueOrDefault())
                        {
                            // The insert returns the new ID, which the video and command writes
                            // below need, so it must come first.
                            deviceEntity.ID = DataManager.InsertDeviceEntity(deviceEntity);

                            if (deviceEntity.Video != null)
                            {
                                deviceEntity.Video.NAME = deviceEntity.DeviceName;
                                // The video takes the device's name and is stored under the new
                                // device ID.
                                DataManager.InsertVedioEntity(deviceEntity.ID, deviceEntity.Video);
                            }
                            // Commands are cleared for the device ID and then saved from the
                            // entity, in that order.
                            DataManager.DeleteCommandEntityList(deviceEntity.ID);
                            DataManager.SaveDeviceCommands(deviceEntity);
                            // The whole tree is reloaded so the new device appears under its area;
                            // this replaces every node object and clears the selection.
                            LoadData();
                        }
                        break;
                    //增加一条命令
                    case "menuAddCmd":
                        if (this.tvDevice.SelectedItem is DeviceEntity)
                        {
                            var device = this.tvDevice.SelectedItem as DeviceEntity;
                            // The new command goes after the device's highest index, so indices 1
                            // and 3 give 4; an empty list starts at 1.
                            var newIndex = device.CommandList.Count == 0 ? 1 : device.CommandList.Max(f => f.Index) + 1;
                            var command = new CommandEntity();
                            command.DeviceName = device.DeviceName;
                            command.DeviceTypeID = device.DeviceTypeID;
                            command.DeviceTypeName = device.DeviceTypeName;
                            command.CommandDisplayName = "";
                            command.CommandName = "";
                            command.Enabled = true;
                            command.Index = newIndex;

                            var windowComman = new CommandDetail(command);
                            if (windowComman.ShowDialog().GetValueOrDefault())
                            {
                                // The command is stored as one of the device's own.
                                device.CommandList.Add(command);
                                command.DeviceID = device.ID;
                                DataManager.InsertCommandEntity(command);
                            }
                        }
                        break;
                    //编辑
                    case "menuEdit":
                        if (this.tvDevice.SelectedItem is AreaEntity)
                        {
                            area = this.tvDevice.SelectedItem as AreaEntity;
                            // The dialog receives the selected area object itself, and on OK that
                            // same object is written back to the store.
                            windowArea = new AreaDetail(area, 0);
                            if (windowArea.ShowDialog().GetValueOrDefault())
                            {
                                DataManager.UpdateAreaEntity(area);
                            }
                        }
                        else if (this.tvDevice.SelectedItem is DeviceEntity)
                        {
                            var device = this.tvDevice.SelectedItem as DeviceEntity;
                            windowDevice = new DeviceDetail(device);
                            if (windowDevice.ShowDialog().GetValueOrDefault())
                            {
                                // The write sequence matches the one for adding a device, but the
                                // existing node is kept and Refresh is called on it instead of
                                // reloading the tree.
                                DataManager.UpdateDeviceEntity(device);

                                if (device.Video != null)
                                {
                                    device.Video.NAME = device.DeviceName;
                                    DataManager.InsertVedioEntity(device.ID, device.Video);
                                }

                                DataManager.DeleteCommandEntityList(device.ID);
                                DataManager.SaveDeviceCommands(device);

                                device.Refresh();

                            }
                        }
                        break;
                    //删除
                    case "menuDel":
                        if (this.tvDevice.SelectedItem != null)
                        {
                            // Deletion needs a Yes, and the store delete runs before the node
                            // leaves the tree.
                            if (MessageBox.Show("你确认删除吗?", "删除确认", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                            {
                                if (this.tvDevice.SelectedItem is AreaEntity)
                                {
                                    var currentItem = this.tvDevice.SelectedItem as AreaEntity;
                                    DataManager.DeleteAreaEntity(currentItem.AreaID);
                                    (this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>).Remove(currentItem);
                                }
                                else if (this.tvDevice.SelectedItem is DeviceEntity)
                                {
                                    var device = this.tvDevice.SelectedItem as DeviceEntity;
                                    DataManager.DeleteDeviceEntity(device.ID);
                                    // The device's area is searched only among top-level areas;
                                    // First throws when none matches, and the outer catch then
                                    // shows the message after the store delete has already run.
                                    var areaList = (this.tvDevice.ItemsSource as ObservableCollection<AreaEntity>).Where(f => f.AreaID == device.AreaID);
                                    area = areaList.First();

                                    area.DeviceList.Remove(device);
                                }
                            }
                        }
                        break;
                    //1 重命名,2 置顶,3上移,4.下移,5置底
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
                // Any failure in a case, including the dialogs and store calls, ends here as a
                // message box, and store writes made before the failure stay in place.
                MessageBox.Show(ex.Message);
            }
        }
        #endregion






    }
}
