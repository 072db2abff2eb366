/*
 * A modal window that edits one DeviceTypeEntity in place. The caller passes the entity, the
 * window binds to it as DataContext, and the caller reads DialogResult to decide whether to save
 * it. The constructor loads the type's commands into lvCMD and the ordered group list into
 * cbbDeviceTypeParent before setting DataContext. Choosing a group writes its ID straight back to
 * the entity. Commands are saved separately: each add, edit or delete reaches DataManager as soon
 * as its CommandDetail dialog or confirmation finishes, whatever this window's final result. Save
 * sets DialogResult to true, while Cancel and the close button set it to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Data;
using System.Collections.Generic;
using System.Windows.Input;
using System.Linq;

namespace BelraLix
{
    /// <summary>
    /// 设备图标编辑类.
    /// </summary>
    public partial class DeviceTypeDetail : Window
    {
        /// <summary>
        ///  List of DeviceTypeGrp
        /// </summary>
        private List<DeviceTypeGrpEntity> _ListDeviceTypeGrp = new List<DeviceTypeGrpEntity>();

        /// <summary>
        /// 命令列表
        /// </summary>
        private List<CommandEntity> listCommandCfg = new List<CommandEntity>();
        /// <summary>
        /// The constructor replaces this with the caller's instance, so edits land on the caller's
        /// object, not on a copy.
        /// </summary>
        private DeviceTypeEntity _entity = new DeviceTypeEntity();
        private bool isLoaded = false;

        /// <summary>
        /// Initializes a new instance of the DeviceTypeDetail class.
        /// </summary>
        private DeviceTypeDetail()
        {
            // Runs only through the public constructor's this() chain, so the XAML controls exist
            // before the loaders use lvCMD and the combo box.
            this.InitializeComponent();
        }

        /// <summary>
        /// 设备图标编辑类
        /// </summary>
        /// <param name="entity">设备图标编辑对象</param>
        public DeviceTypeDetail(DeviceTypeEntity entity)
            : this()
        {
            this._entity = entity;
            // _entity is assigned first because both loaders read it. LoadBaseData sets the combo
            // selection, which may run the selection handler and write DeviceGRPID back to the
            // entity.
            this.LoadCommandData();
            this.LoadBaseData();
            this.DataContext = _entity;
            // Writes the entity's name to standard output. A null name prints only the prefix.
            Console.Out.WriteLine("_entity.DeviceTypeName:" + _entity.DeviceTypeName);
        }

        /// <summary>
        /// Load CommandList data
        /// </summary>
        private void LoadCommandData()
        {
            // The type's own commands, the ones NewCommand_Click inserts under its ID; commands that
            // devices own are edited in DeviceDetail.
            listCommandCfg = DataManager.GetCommandEntityList(" And DeviceID=0 And DeviceTypeID=" + this._entity.ID, "");
            // A new list is bound on each reload, so after an add or a delete the view shows what
            // DataManager returns.
            lvCMD.ItemsSource = listCommandCfg;
        }

        /// <summary>
        /// 加载base数据
        /// </summary>
        private void LoadBaseData()
        {
            // The groups are sorted by Index in memory before binding. The unsorted list stays in
            // _ListDeviceTypeGrp for the ID lookup below.
            _ListDeviceTypeGrp = DataManager.GetDeviceTypeGrpEntityList(string.Empty, string.Empty);
            var query = (from ss in this._ListDeviceTypeGrp
                         select ss).OrderBy(ss => ss.Index).ToList();
            this.cbbDeviceTypeParent.ItemsSource = query;

            // A positive group ID selects the group with that ID by value, and if no loaded group
            // has that ID nothing is selected. Zero or a negative value selects the first group
            // instead. For example, a type with DeviceGRPID 0 gets the group with the lowest
            // Index, and the selection handler then copies that group's ID onto it.
            if (_entity.DeviceGRPID > 0)
            {
                // DeviceGRPID holds the group's ID, as SelectedValuePath and the selection handler do.
                DeviceTypeGrpEntity grp = _ListDeviceTypeGrp.Where(ss => ss.ID == _entity.DeviceGRPID).FirstOrDefault();
                if (grp != null)
                {
                    cbbDeviceTypeParent.SelectedValue = grp.ID;
                }
            }
            else
            {
                cbbDeviceTypeParent.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Edit Control Enable
        /// </summary>
        public void EditControlEnable()
        {
            // Disables the group picker, the command group box and the index box. It has to be
            // called before ShowDialog, which blocks until the window closes, as EditItemEvent in
            // DeviceTypeControl does.
            bool enable = false;
            this.cbbDeviceTypeParent.IsEnabled = enable;
            this.cmdGroupBox.IsEnabled = enable;
            this.indexTb.IsEnabled = enable;
        }

        /// <summary>
        /// Save Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">泛型，传入DeviceTypeEntity对象</param>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true. The
            // entity is not saved here; the caller saves it.
            this.DialogResult = true;
        }

        /// <summary>
        /// Cancel Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">泛型，传入Command对象</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // False makes the caller skip saving. Nothing in this window restores the entity's
            // earlier values or undoes command changes already sent to DataManager.
            this.DialogResult = false;
        }

        /// <summary>
        /// CloseWindow Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">泛型，传入DeviceTypeEntity对象对象</param>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 设备拖动
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">泛型</param>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove moves the window while the left button stays pressed, which this
            // MouseLeftButtonDown handler guarantees at the moment of the call.
            this.DragMove();
        }

        /// <summary>
        /// 图标选择
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">泛型</param>
        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            // Only a confirmed icon choice changes ImgIco. The chosen icon's Name is written to
            // the entity behind DataContext, which is _entity.
            SelectIcon sl = new SelectIcon("d");
            if ((bool)sl.ShowDialog())
            {
                ((DeviceTypeEntity)this.DataContext).ImgIco = sl.Result.Name;
            }
        }

        /// <summary>
        /// New Command Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="args">泛型，传入Command对象</param>
        private void NewCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                DeviceTypeEntity dt = this.DataContext as DeviceTypeEntity;
                CommandEntity command = new CommandEntity();
                // DeviceName takes the group combo box's displayed text, and DeviceTypeID ties the
                // command to this type.
                command.DeviceName = this.cbbDeviceTypeParent.Text;
                command.DeviceTypeID = dt.ID;
                command.DeviceTypeName = dt.DeviceTypeName;
                command.CommandDisplayName = "";
                command.CommandName = "";
                command.Enabled = true;
                command.Index = command.Index + 1;

                CommandDetail detail = new CommandDetail(command);
                if (detail.ShowDialog().Value)
                {
                    // The command is inserted as soon as its dialog is confirmed, even if this
                    // window is later cancelled. The list is then reloaded from DataManager.
                    DataManager.InsertCommandEntity(command);
                    this.LoadCommandData();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Edit Command Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="args">泛型，传入Command对象</param>
        private void EditCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                DeviceTypeEntity dt = this.DataContext as DeviceTypeEntity;
                // The edit button is enabled only while lvCMD has a selection (see
                // ListView_SelectionChanged), so a selected command is expected here.
                CommandEntity command = this.lvCMD.SelectedItem as CommandEntity;
                command.DeviceTypeName = dt.DeviceTypeName;
                CommandDetail detail = new CommandDetail(command);
                if (detail.ShowDialog().Value)
                {
                    // The command is updated in place, and lvCMD is not reloaded, so the list
                    // keeps showing the same object.
                    DataManager.UpdateCommandEntity(command);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Delete Command Button Event
        /// </summary>
        /// <param name="sednder">事件发出者</param>
        /// <param name="args">泛型，传入Command对象</param>
        private void DeleteCommand_Click(object sednder, RoutedEventArgs args)
        {
            try
            {
                CommandEntity command = this.lvCMD.SelectedItem as CommandEntity;
                if (command != null)
                {
                    MessageBoxResult mess = MessageBox.Show(App.Resource("DeleteMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                    if (mess == MessageBoxResult.Yes)
                    {
                        // Deletion is keyed by the command's CommandTypeID, and the list is then
                        // reloaded.
                        DataManager.DeleteCommandEntity(command.CommandTypeID);
                        this.LoadCommandData();
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Import Command Button Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="args">泛型，传入Command对象</param>
        private void ImportCommand_Click(object sender, RoutedEventArgs args)
        {
            try
            {
                DeviceEntity de = this.DataContext as DeviceEntity;
                MessageBoxResult mess = MessageBox.Show(App.Resource("RemoveMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNoCancel);
                if (mess == MessageBoxResult.Cancel)
                {
                    return;
                }
                else if (mess == MessageBoxResult.Yes)
                {
                    de.CommandList.Clear();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// ListView Select Change Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">选择改变事件</param>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Edit and delete are enabled only while a command is selected, and both are disabled
            // again when the selection clears.
            if (this.lvCMD.SelectedItem != null)
            {
                this.btnEditCmd.IsEnabled = true;
                this.btnDeleteCmd.IsEnabled = true;
            }
            else
            {
                this.btnDeleteCmd.IsEnabled = false;
                this.btnEditCmd.IsEnabled = false;
            }
        }

        /// <summary>
        /// ComboBox Select Change Event
        /// </summary>
        /// <param name="sender">事件发出者</param>
        /// <param name="e">选择改变事件</param>
        private void cbbDeviceTypeParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection leaves DeviceGRPID as it was.
            if (cbbDeviceTypeParent.SelectedItem == null)
                return;

            DeviceTypeGrpEntity curGrp = cbbDeviceTypeParent.SelectedItem as DeviceTypeGrpEntity;
            // The group follows the combo box at once, before Save. A changed group therefore
            // stays on the entity even if the dialog is cancelled.
            this._entity.DeviceGRPID = curGrp.ID;
        }
    }
}
