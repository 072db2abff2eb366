/*
 * Edits one security-device entity in a modal dialog. The entity constructor fills the lookup
 * combos, binds the entity as DataContext and shows the command or scene panel for its CmdType. It
 * also hides the link-type controls unless IsLinkage is set. Save checks the name and the
 * selections in turn, writes the chosen security type, action type and command or scene ID back
 * into that same object, then closes with DialogResult true. A separate button sends the
 * CommandHelper study string through CommonHelper and stores the reply in IRCode when it arrives.
 */
using System;
using Commun;
using Data;
using Data.Entities;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;

namespace BelraLix
{
    /// <summary>
    /// SecurityDevicesWindowEdit.xaml 的交互逻辑
    /// </summary>
    public partial class SecurityDevicesWindowEdit : Window
    {
        /// <summary>
        /// After the entity constructor this refers to the same object as DataContext, so bound
        /// edits and Save's assignments both change the caller's entity.
        /// </summary>
        SecurityDevicesClass _Row = new SecurityDevicesClass();

        public SecurityDevicesWindowEdit()
        {
            InitializeComponent();
        }

        public SecurityDevicesWindowEdit(SecurityDevicesClass entity)
            : this()
        {
            _Row = entity;
            // The lists are filled before DataContext and the scene selection are set, so those
            // have items to match against.
            LoadBaseData();
            DataContext = entity;
            // Only CmdType 1 or 2 switches panels; any other value leaves the visibility set in
            // XAML.
            if (entity.CmdType == 1)
            {
                spCommands.Visibility = Visibility.Visible;
                spScene.Visibility = Visibility.Collapsed;
            }
            else if (entity.CmdType == 2)
            {
                // When CmdType is 2, CommandID holds a scene ID, so it is selected in the scene
                // combo.
                cbbScene.SelectedValue = entity.CommandID;

                spCommands.Visibility = Visibility.Collapsed;
                spScene.Visibility = Visibility.Visible;
            }

            // Hidden rather than Collapsed keeps the row's space; the CheckBox handlers below
            // toggle the same pair.
            if (!_Row.IsLinkage)
            {
                txtLinkType.Visibility = Visibility.Hidden;
                cbbLinkType.Visibility = Visibility.Hidden;
            }
        }

        private void LoadBaseData()
        {
            cbbArea.ItemsSource = DataManager.GetAreaAndDeviceList("", "");
            cbbScene.ItemsSource = DataManager.GetSceneList("", "");

            // Keys 1 and 2 are the CmdType values tested in the constructor, in
            // cbbType_SelectionChanged and in Save.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            dic.Add(1, App.Resource("Command"));
            dic.Add(2, App.Resource("Scene"));

            Dictionary<bool, string> dicLink = new Dictionary<bool, string>();
            dicLink.Add(false, App.Resource("SecurityDevice_Link3"));
            dicLink.Add(true, App.Resource("SecurityDevice_Link4"));
            cbbLinkType.ItemsSource = dicLink;

            // Save parses the selected key from 1 to 6 into SecurityType.
            Dictionary<int, string> dicType = new Dictionary<int, string>();
            dicType.Add(1, App.Resource("SecurityDevice_Type1"));
            dicType.Add(2, App.Resource("SecurityDevice_Type2"));
            dicType.Add(3, App.Resource("SecurityDevice_Type3"));
            dicType.Add(4, App.Resource("SecurityDevice_Type4"));
            dicType.Add(5, App.Resource("SecurityDevice_Type5"));
            dicType.Add(6, App.Resource("SecurityDevice_Type6"));
            cbbSecurityType.ItemsSource = dicType;

            cbbType.ItemsSource = dic;
        }

        /// <summary>
        /// A device without commands of its own gets its type's, once, for cbbCommand to list.
        /// </summary>
        private void cbbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceEntity device = cbbDevice.SelectedItem as DeviceEntity;
            if (device == null || device.CommandList.Count > 0) return;
            // For DeviceTypeID 5 the filter becomes " And DeviceTypeID=5 And DeviceID=0", which
            // selects type-level commands rather than device-specific ones.
            DataManager.GetCommandEntityList(" And DeviceTypeID=" + device.DeviceTypeID + " And DeviceID=0", "").ForEach(device.CommandList.Add);
        }

        private void cbbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbbType.SelectedValue == null) return;
            // Comparing the text form matches the int keys 1 and 2 whatever boxed type
            // SelectedValue carries.
            if (cbbType.SelectedValue.ToString() == "1")
            {
                spCommands.Visibility = Visibility.Visible;
                spScene.Visibility = Visibility.Collapsed;
            }
            else if (cbbType.SelectedValue.ToString() == "2")
            {
                spCommands.Visibility = Visibility.Collapsed;
                spScene.Visibility = Visibility.Visible;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Each check shows a localized message and returns, so the dialog stays open until
            // every required choice is made.
            if (_Row.NAME.Trim() == "")
            {
                MessageBox.Show(App.Resource("SecurityDevice_Null1"));
                return;
            }

            if (cbbSecurityType.SelectedValue == null)
            {
                MessageBox.Show(App.Resource("SecurityDevice_Null2"));
                return;
            }

            if (cbbType.SelectedValue == null)
            {
                MessageBox.Show(App.Resource("SecurityDevice_Null3"));
                return;
            }

            _Row.SecurityType = int.Parse(cbbSecurityType.SelectedValue.ToString());
            _Row.CmdType = int.Parse(cbbType.SelectedValue.ToString());

            // Any CmdType other than 1 takes the scene branch, and the single CommandID field
            // stores either ID.
            if (_Row.CmdType == 1)
            {
                if (cbbCommand.SelectedValue == null)
                {
                    MessageBox.Show(App.Resource("SecurityDevice_Null4"));
                    return;
                }
                _Row.CommandID = int.Parse(cbbCommand.SelectedValue.ToString());
            }
            else
            {
                if (cbbScene.SelectedValue == null)
                {
                    MessageBox.Show(App.Resource("SecurityDevice_Null5"));
                    return;
                }
                _Row.CommandID = int.Parse(cbbScene.SelectedValue.ToString());
            }
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            this.DialogResult = true;

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// The title-bar close button behaves the same as Cancel.
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            txtLinkType.Visibility = Visibility.Hidden;
            cbbLinkType.Visibility = Visibility.Hidden;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            txtLinkType.Visibility = Visibility.Visible;
            cbbLinkType.Visibility = Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CommonHelper helper = CommonHelper.Create();
            string cmd = string.Empty;
            cmd = CommandHelper.GenerateStudyString();

            Commun.SocketAsyncEventArgs args = new Commun.SocketAsyncEventArgs();
            args.Completed += (seg) =>
            {
                // On error IRCode keeps its previous value.
                if (args.Error == null)
                {
                    _Row.IRCode = args.Data.ToString();
                }
            };
            // 30000 goes in as the helper's second argument; the call returns at once and the
            // handler above sets IRCode later.
            helper.SendAsync(cmd, 30000, args);
        }
    }
}
