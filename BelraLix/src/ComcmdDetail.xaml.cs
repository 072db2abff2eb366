/*
 * Edits one combined command in a dialog window: its own fields are bound through DataContext, and
 * its ordered detail steps, each naming a device command with an index and a delay, are shown in a
 * list view. The public constructor keeps the entity and device, fills the step list (from the
 * store only when the entity arrives without steps) and fills the command combo before binding.
 * Adding a step changes only the entity's in-memory list, while deleting also removes the row
 * through DataManager at once. Save and Cancel only set DialogResult, so the caller decides what
 * else to persist.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// ComcmdDetail.xaml 的交互逻辑
    /// </summary>
    public partial class ComcmdDetail : Window
    {
        private ComcmdEntity _entity;
        private DeviceEntity _device;

        /// <summary>
        /// Only chained from the public constructor, so the XAML is built before any control is
        /// touched.
        /// </summary>
        private ComcmdDetail()
        {
            InitializeComponent();

        }

        public ComcmdDetail(ComcmdEntity entity, DeviceEntity device):this()
        {
            // Any failure while loading is shown as a message and the window still opens, possibly
            // with empty lists and no DataContext.
            try
            {
                // In the designer the fields stay null and no data is loaded.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    _entity = entity;
                    _device = device;
                    LoadComcmdDetail();
                    LoadBaseData();
                    DataContext = _entity;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void LoadComcmdDetail()
        {
            // A non-empty list is reused as it is, such as steps already loaded by the caller;
            // only an empty one is replaced by a query filtered on this command's ID.
            if (_entity.ListComcmdDetail.Count == 0)
            {
                _entity.ListComcmdDetail = DataManager.GetComcmdDetailEntityList(" And ComCmdID=" + _entity.ID, string.Empty);
            }


            this.lvComcmdDetail.ItemsSource = _entity.ListComcmdDetail;
        }

        private void LoadBaseData()
        {
            // Only commands for this device's type are offered, the type's own and the device's.
            // Their ID is the combo's SelectedValue because of SelectedValuePath="ID".
            var commandlist = DataManager.GetCommandEntityList(" And DeviceTypeID=" + _device.DeviceTypeID + " And DeviceID in (0," + _device.ID + ")", string.Empty);

            cbbCommandCfg.ItemsSource = commandlist;

        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and becomes its return
            // value.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Steps added or deleted are not rolled back here: adds stay in the entity's list and
            // deletes were already sent to DataManager.
            DialogResult = false;
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which is why it runs from
            // MouseLeftButtonDown.
            DragMove();
        }
        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            var icon = new SelectIcon("d");
            // ShowDialog returns a nullable bool that .Value reads directly; only true copies the
            // chosen icon's Uri into the bound entity.
            if (icon.ShowDialog().Value)
            {
                (this.DataContext as ComcmdEntity).ImgIco = icon.Result.Uri;
            }
        }

        #region 命令 组合

        private void ListComcmdDetail_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Delete, up and down all act on the selected step, so they are enabled only while one
            // is selected.
            if (this.lvComcmdDetail.SelectedItem != null)
            {
                this.btnDeleteComcmdDetail.IsEnabled = true;
                this.btnMoveUpComcmdDetail.IsEnabled = true;
                this.btnMovDownComcmdDetail.IsEnabled = true;
            }
            else
            {
                this.btnDeleteComcmdDetail.IsEnabled = false;
                this.btnMoveUpComcmdDetail.IsEnabled = false;
                this.btnMovDownComcmdDetail.IsEnabled = false;
            }
        }

        private void cbbCommandCfg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }


        private void NewComcmdDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedValue is the chosen command's ID; with nothing selected a prompt is
                // shown instead.
                if (cbbCommandCfg.SelectedValue != null && cbbCommandCfg.SelectedValue.ToString().Length > 0)
                {

                    var commandID = (int)cbbCommandCfg.SelectedValue;
                    // int.Parse throws on empty or non-numeric text, and the empty catch below
                    // then drops the add silently; for example, a delay of "abc" adds no step and
                    // shows nothing.
                    var index = int.Parse(tbComCmdDetailIndex.Text);
                    var delay = int.Parse(tbComcmdDetailDelay.Text);
                    var com = cbbCommandCfg.SelectedItem as CommandEntity;

                    var entity = new ComcmdDetailEntity();

                    entity.ComCmdID = _entity.ID;
                    // CommandTypeID receives the chosen command's ID, and the display name is
                    // copied from that command so the new row has a name to show.
                    entity.CommandTypeID = commandID;
                    entity.Index = index;
                    entity.Delay = delay;

                    entity.CommandTypeDisplayName = com.CommandTypeDisplayName;
                    _entity.ListComcmdDetail.Add(entity);
                    // The view gets a new copy so that ItemsSource really changes and the rows are
                    // read again; assigning the same list instance a second time would not refresh
                    // them.
                    this.lvComcmdDetail.ItemsSource = _entity.ListComcmdDetail.ToList();
                }
                else
                {
                    MessageBox.Show(App.Resource("Message_ComcmdDetail"), App.Resource("MessageTilp_Common"));
                }
            }
            catch
            {
            }
        }

        private void EditComcmdDetail_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DeleteComcmdDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var entity = lvComcmdDetail.SelectedItem as ComcmdDetailEntity;
                if (entity != null)
                {
                    var res = MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.YesNo);
                    if (res == MessageBoxResult.Yes)
                    {
                        // The store delete runs first; if it throws, the catch shows the message
                        // and the list is left unchanged.
                        DataManager.DeleteComcmdDetailEntity(entity.ID);
                        _entity.ListComcmdDetail.Remove(entity);
                        this.lvComcmdDetail.ItemsSource = _entity.ListComcmdDetail.ToList();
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
