/*
 * Shows the device types of one device group in the tvDevice tree and lets the user add, edit and
 * delete them from a context menu. Each of those changes goes through a DeviceTypeDetail dialog
 * and DataManager. LoadData must run first, because it stores the group ID that every later reload
 * and new entity reuse. After an insert, update or delete the whole list is queried again rather
 * than patched. TranslateMove slides the control in from one side of its parent Grid by animating
 * the TranslateTransform that the constructor installs as RenderTransform.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Data;
using System.Windows.Media.Animation;

namespace BelraLix
{
    /// <summary>
    /// 设备分组信息处理类
    /// </summary>
    public partial class DeviceTypeControl : UserControl, ITranslateMove
    {
        /// <summary>
        /// Group whose types are shown. LoadData sets it, and later reloads and the DeviceGRPID of
        /// types added from the menu reuse it. It stays 0 until LoadData runs.
        /// </summary>
        private int CurDeviceGroupId { get; set; }

        /// <summary>
        /// Kept so that TranslateMove animates the same transform instance the constructor assigned
        /// as RenderTransform.
        /// </summary>
        private TranslateTransform CurRt { get; set; }

        /// <summary>
        /// Initializes a new instance of the DeviceTypeControl class.
        /// </summary>
        public DeviceTypeControl()
        {
            InitializeComponent();
            CurRt = new TranslateTransform();
            this.RenderTransform = CurRt;
        }

        /// <summary>
        /// 获取该设备分组下对应的设备信息
        /// </summary>
        public void LoadData(int deviceGroupId)
        {
            CurDeviceGroupId = deviceGroupId;
            // The filter text begins with And, the same form DeviceTypeDetail uses for its command
            // filter. For group 7 it reads "And DeviceGRPID=7".
            string param = string.Format("And DeviceGRPID={0}", CurDeviceGroupId);
            // Each call replaces the whole list bound to the tree with a fresh DataManager result.
            tvDevice.ItemsSource = DataManager.GetDeviceTypeEntityList(param, string.Empty);
        }

        /// <summary>
        /// 右键菜单打开响应方法
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void tvDevice_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (tvDevice.SelectedItem == null)
            {
                ParameterHelper paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;

                TreeView treeView = sender as TreeView;
                if (treeView == null)
                {
                    return;
                }
                foreach (FrameworkElement element in treeView.ContextMenu.Items)
                {
                    if (element is MenuItem)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 创建右键菜单Item点击响应方法
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                // Dispatches on the clicked MenuItem's x:Name, and names without a matching case
                // do nothing. Any exception from a dialog or from DataManager goes to the catch
                // below.
                switch (mi.Name)
                {
                    case "menuShowGroup":
                        {
                            ParameterHelper paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                            // The flag is flipped first so that ChangeParameterValue receives the
                            // new value. If it was true, false is stored and passed on.
                            paramerterHelper.IsDisplayDeviceType = !paramerterHelper.IsDisplayDeviceType;
                            paramerterHelper.ChangeParameterValue(ParameterHelper.Parameters.IsDisplayDeviceType, paramerterHelper.IsDisplayDeviceType);
                        }
                        break;
                    case "menuAddDev":
                        {
                            DeviceTypeEntity newType = new DeviceTypeEntity();
                            // A new type starts in the group this control shows, so the reload
                            // below lists it in the same tree.
                            newType.DeviceGRPID = this.CurDeviceGroupId;

                            DeviceTypeDetail detail = new DeviceTypeDetail(newType);           
                            // ShowDialog returns a nullable bool, and .Value is true only when the
                            // dialog set DialogResult to true, which its Save button does.
                            if (detail.ShowDialog().Value)
                            {
                                // If the dialog is confirmed with a null or empty name, nothing is
                                // inserted and the tree is not reloaded.
                                if (newType.DeviceTypeName != null && newType.DeviceTypeName.Length > 0)
                                {
                                    DataManager.InsertDeviceTypeEntity(newType);
                                    LoadData(this.CurDeviceGroupId);
                                }
                            }
                        }
                        break;
                    case "menuEdit":
                        {
                            if (tvDevice.SelectedItem != null)
                            {
                                DeviceTypeEntity selDevice = tvDevice.SelectedItem as DeviceTypeEntity;
                                // The dialog uses the selected entity itself as its DataContext
                                // and writes DeviceGRPID to it directly. The object passed to
                                // UpdateDeviceTypeEntity therefore already carries the edits.
                                DeviceTypeDetail detail = new DeviceTypeDetail(selDevice);

                                if (detail.ShowDialog().Value)
                                {
                                    DataManager.UpdateDeviceTypeEntity(selDevice);
                                    LoadData(this.CurDeviceGroupId);
                                }
                            }
                        }
                        break;
                    case "menuDel":
                        {
                            if (tvDevice.SelectedItem != null)
                            {
                                // Deletion needs Yes in the confirmation box. No leaves both the
                                // data and the tree unchanged.
                                MessageBoxResult mess = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                                if (mess == MessageBoxResult.Yes)
                                {
                                    DeviceTypeEntity selDevice = tvDevice.SelectedItem as DeviceTypeEntity;

                                    DataManager.DeleteDeviceTypeEntity(selDevice);
                                    LoadData(this.CurDeviceGroupId);                                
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
                    case "menuDown":
                        break;
                    case "menuBotton":
                        break;
                }
            }
            catch (Exception exp)
            {
                // Only the exception message is shown, and no step is retried.
                MessageBox.Show(exp.Message);
            }
        }

        /// <summary>
        /// 平移方法
        /// </summary>
        /// <param name="Direction">移动方向</param>
        public void TranslateMove(MoveDirection Direction)
        {
            // The slide distance is the parent Grid's width. The call returns without moving
            // unless the control sits directly in a Grid that has a laid-out, positive width.
            Grid parentGrid = this.Parent as Grid;
            if (parentGrid == null)
            {
                return;
            }

            if (parentGrid.ActualWidth <= 0)
            {
                return;
            }
            DoubleAnimation doubleAnimationX = new DoubleAnimation();
            doubleAnimationX.Duration = TimeSpan.FromMilliseconds(800);
            // The slide takes 800 ms and eases in one bounce with bounciness 50.
            doubleAnimationX.EasingFunction = new BounceEase() { Bounces = 1, Bounciness = 50 };

            // LeftDirection starts one parent width to the right, and every other direction starts
            // one width to the left. With a 600-wide Grid, Left animates X from 600 to 0 and the
            // other direction from -600 to 0.
            if (Direction == MoveDirection.LeftDirection)
            {
                doubleAnimationX.From = parentGrid.ActualWidth;
                doubleAnimationX.To = 0;
            }
            else
            {
                doubleAnimationX.From = -parentGrid.ActualWidth;
                doubleAnimationX.To = 0;
            }

            // A new animation on X replaces any that is still running, and by default X holds its
            // final value of 0 when it ends.
            CurRt.BeginAnimation(TranslateTransform.XProperty, doubleAnimationX);
        }

        /// <summary>
        /// 编辑菜单Item点击响应方法
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void EditItemEvent(object sender, RoutedEventArgs e)
        {
            if (tvDevice.SelectedItem == null)
                return;
           
            DeviceTypeEntity selDevice = tvDevice.SelectedItem as DeviceTypeEntity;
            DeviceTypeDetail detail = new DeviceTypeDetail(selDevice);
            // Unlike the menu edit, this path disables the group, command and index controls
            // before showing the dialog. It also confirms a successful save with a message.
            detail.EditControlEnable();

            if (detail.ShowDialog().Value)
            {
                DataManager.UpdateDeviceTypeEntity(selDevice);
                LoadData(this.CurDeviceGroupId);
                MessageBox.Show(App.Resource("SaveMessage_Common"));
            }
        }
    }
}
