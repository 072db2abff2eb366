/*
 * Provides a dialog for a DeviceTypeGrpEntity, which becomes the DataContext; Save and Cancel only
 * set DialogResult. The command handlers read the DataContext as a DeviceEntity and work on its
 * CommandList. Adding a command first requires a saved device (ID not 0), then computes the next
 * list index and a default command value, and appends the entity only if CommandDetail is
 * confirmed. Importing can clear the existing list first. Each handler reports any exception in a
 * message box.
 */
using Data;
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Data;
using System.Runtime.CompilerServices;

namespace BelraLix
{
    /// <summary>
    /// DeviceTypeGrpDetail.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceTypeGrpDetail : Window
    {
        /// <summary>
        /// The constructor replaces this initial instance with the caller's entity.
        /// </summary>
        private DeviceTypeGrpEntity _entity = new DeviceTypeGrpEntity();
        private bool isLoaded = false;

        private DeviceTypeGrpDetail()
        {
            InitializeComponent();
        }

        public DeviceTypeGrpDetail(DeviceTypeGrpEntity entity):this()
        {
            _entity = entity;
            LoadBaseData();
            this.DataContext = _entity;
        }

        private void LoadBaseData()
        {

        }

        private void FindChild(DeviceTypeEntity node, List<DeviceTypeGrpEntity> allList)
        {

        }

        //保存按钮
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //取消按钮
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            SelectIcon selectIcon = new SelectIcon("d");
            // The entity's ImgIco changes only when the icon dialog returns true.
            if (selectIcon.ShowDialog().Value)
            {
                (this.DataContext as DeviceTypeGrpEntity).ImgIco = selectIcon.Result.Uri;
            }
        }

        private void cbbDeviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          
        }

        private void NewCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                // 数据库没有保存过，插入不成功
                DeviceEntity deviceEntity = (DataContext as DeviceEntity);
                // An ID of 0 means the device has not yet been saved, so the user is told to save
                // first and no command is created.
                if (deviceEntity.ID == 0)
                {
                    MessageBox.Show(App.Resource("MSG_SaveAndInsert"));
                    return;
                }

                // 计算列表最大索引
                int maxIndex = deviceEntity.CommandList.Count == 0 ? 1 : deviceEntity.CommandList.Max(f => f.Index) + 1;

                // Index is 1 for an empty list, otherwise the highest Index plus 1; Index values
                // 1, 2 and 5 give 6.
                CommandEntity entity = new CommandEntity()
                {
                    DeviceTypeID = deviceEntity.DeviceTypeID,
                    DeviceTypeName = deviceEntity.DeviceTypeName,
                    CommandDisplayName = "",
                    CommandName = "",
                    Enabled = true,
                    Index = maxIndex,
                };

                // 默认设置一个指令索引值
                string newTypeValue = "1";
                try {
                    // Max plus 1 over the numeric values, so "3" and "7" give "8"; on an empty
                    // list Max throws, and on non-numeric text Parse throws, and either way the
                    // empty catch keeps "1".
                    newTypeValue = (deviceEntity.CommandList.Max(ss => int.Parse(ss.CommandTypeValue)) + 1).ToString();
                } catch {}
                entity.CommandTypeValue = newTypeValue;

                // 新增红外遥控
                if (deviceEntity.DeviceTypeID == 6 || deviceEntity.DeviceTypeName == App.Resource("CommandDetail_Infrared"))
                {
                    // Infrared devices, matched by type ID 6 or by the localized type name,
                    // replace that value with one chosen by DataManager from the existing values.
                    entity.CommandTypeValue = DataManager.GetCommandValueForIR(deviceEntity.CommandList.Select(F => F.CommandTypeValue).ToList());
                }

                CommandDetail detail = new CommandDetail(entity);
                // The new command joins the list only when the detail dialog returns true;
                // cancelling discards it.
                if (detail.ShowDialog() == true)
                {
                    deviceEntity.CommandList.Add(entity);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void EditCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                DeviceEntity deviceEntity = (DataContext as DeviceEntity);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void DeleteCommand_Click(object sednder, RoutedEventArgs args)
        {
            try
            {
                DeviceEntity deviceEntity = (DataContext as DeviceEntity);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ImportCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                DeviceEntity deviceEntity = (DataContext as DeviceEntity);

                // Yes clears the current commands first, No keeps them, and Cancel stops the
                // import.
                MessageBoxResult result = MessageBox.Show(App.Resource("MSG_Remove"), "", MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Cancel) return;

                if (result == MessageBoxResult.Yes)
                {
                    deviceEntity.CommandList.Clear();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
