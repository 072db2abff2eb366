/*
 * Shows the stored GSM scenes in a list and reads or writes five phone-number slots on a remote
 * host. The ParameterHelper from the app resources supplies the current user. Both its CurrentUser
 * change event and the Loaded handler enable the add, delete, view and set buttons only for an
 * admin with a non-empty user name. Phone buttons build a command from the slot number, send it
 * through CommonHelper, and handle the reply in a completion callback. Scene add, edit and delete
 * open GsmSceneDetail modally, write to DataManager, call ChangeDataVersion, then update the bound
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Data;
using System.Collections.ObjectModel;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// GsmControl.xaml 的交互逻辑
    /// </summary>
    public partial class GsmControl : UserControl
    {
        ParameterHelper paramerterHelper = App.Current.Resources["paramerterHelper"] as ParameterHelper;

        /// <summary>
        /// This is the one collection bound to lvGsmScene. It is cleared and refilled rather than
        /// replaced, so adds and removes show in the list at once.
        /// </summary>
        ObservableCollection<GsmSceneEntity> _entityList = new ObservableCollection<GsmSceneEntity>();

        CommonHelper commonHelper = CommonHelper.Create();

        public GsmControl()
        {
            InitializeComponent();
            // If the resource is missing or is not a ParameterHelper, the as cast gives null and
            // the subscription below throws.
            paramerterHelper = App.Current.Resources["paramerterHelper"] as ParameterHelper;
            // Runs on every property change of the helper but acts only on CurrentUser, so logging
            // in or out while the control is shown switches the buttons. This code never changes
            // the get buttons.
            paramerterHelper.PropertyChanged += (o, propery) =>
            {
                if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                {
                    if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
                    {
                        this.btnAdd.IsEnabled = true;
                        this.btnDelete.IsEnabled = true;
                        this.btnView.IsEnabled = true;
                        this.btnSetPhone1.IsEnabled = true;
                        this.btnSetPhone2.IsEnabled = true;
                        this.btnSetPhone3.IsEnabled = true;
                        this.btnSetPhone4.IsEnabled = true;
                        this.btnSetPhone5.IsEnabled = true;
                    }
                    else
                    {
                        this.btnAdd.IsEnabled = false;
                        this.btnDelete.IsEnabled = false;
                        this.btnView.IsEnabled = false;
                        this.btnSetPhone1.IsEnabled = false;
                        this.btnSetPhone2.IsEnabled = false;
                        this.btnSetPhone3.IsEnabled = false;
                        this.btnSetPhone4.IsEnabled = false;
                        this.btnSetPhone5.IsEnabled = false;
                    }
                }
            };

            this.Loaded += new RoutedEventHandler(GsmControl_Loaded);
        }

        void GsmControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the constructor's check for the user present at load time, since the change
            // handler only reacts to later changes.
            LoadGsmScene();
            if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
            {
                this.btnAdd.IsEnabled = true;
                this.btnDelete.IsEnabled = true;
                this.btnView.IsEnabled = true;
                this.btnSetPhone1.IsEnabled = true;
                this.btnSetPhone2.IsEnabled = true;
                this.btnSetPhone3.IsEnabled = true;
                this.btnSetPhone4.IsEnabled = true;
                this.btnSetPhone5.IsEnabled = true;
            }
            else
            {
                this.btnAdd.IsEnabled = false;
                this.btnDelete.IsEnabled = false;
                this.btnView.IsEnabled = false;
                this.btnSetPhone1.IsEnabled = false;
                this.btnSetPhone2.IsEnabled = false;
                this.btnSetPhone3.IsEnabled = false;
                this.btnSetPhone4.IsEnabled = false;
                this.btnSetPhone5.IsEnabled = false;

            }
        }

        void LoadGsmScene()
        {
            // Reads all scenes and copies them into the existing collection; setting ItemsSource
            // again to the same object keeps the binding.
            var list = DataManager.GetGsmSceneList("", "");
            _entityList.Clear();
            list.ForEach(f => _entityList.Add(f));
            this.lvGsmScene.ItemsSource = _entityList;
        }

        private void btnGetPhone_Click(object sender, RoutedEventArgs e)
        {
            // Slot 0 and a null text box remain only when the sender is none of the five get
            // buttons.
            int phoneIndex = 0;
            TextBox tbPhone = null;
            if (sender.Equals(btnGetPhone1))
            {
                phoneIndex = 1;
                tbPhone = tbPhone1;
            }
            else if (sender.Equals(btnGetPhone2))
            {
                phoneIndex = 2;
                tbPhone = tbPhone2;
            }
            else if (sender.Equals(btnGetPhone3))
            {
                phoneIndex = 3;
                tbPhone = tbPhone3;
            }
            else if (sender.Equals(btnGetPhone4))
            {
                phoneIndex = 4;
                tbPhone = tbPhone4;
            }
            else if (sender.Equals(btnGetPhone5))
            {
                phoneIndex = 5;
                tbPhone = tbPhone5;
            }

            // For example btnGetPhone3 gives slot 3 and tbPhone3. The args object is captured by
            // the callback, which reads its Error and Data once the reply arrives.
            string command=CommandHelper.GenerateGetGsmString(phoneIndex);
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (seg) =>
            {
                // On error the text box is left as it was. Otherwise the marker text and every '#'
                // are removed from the reply, leaving the number. The reply comes on the receive
                // thread, so the text box is set through the Dispatcher.
                if (args.Error == null)
                {
                    Dispatcher.BeginInvoke((Action)(() => tbPhone.Text = args.Data.ToString().Replace("*EVLEBEX*", "").Replace("#", "")));
                }
            };

            commonHelper.SendAsync(command, args);    
        }



        private void btnSetPhone_Click(object sender, RoutedEventArgs e)
        {
            int phoneIndex = 0;
            TextBox tbPhone = null;
            if (sender.Equals(btnSetPhone1))
            {
                phoneIndex = 1;
                tbPhone = tbPhone1;
            }
            else if (sender.Equals(btnSetPhone2))
            {
                phoneIndex = 2;
                tbPhone = tbPhone2;
            }
            else if (sender.Equals(btnSetPhone3))
            {
                phoneIndex = 3;
                tbPhone = tbPhone3;
            }
            else if (sender.Equals(btnSetPhone4))
            {
                phoneIndex = 4;
                tbPhone = tbPhone4;
            }
            else if (sender.Equals(btnSetPhone5))
            {
                phoneIndex = 5;
                tbPhone = tbPhone5;
            }
            // The number is sent exactly as typed in the matching text box; nothing here checks
            // its format.
            string command=CommandHelper.GenerateSetGsmString(phoneIndex, tbPhone.Text);

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (seg) =>
            {
                if (args.Error == null)
                {
                    // The reply counts as success only if it equals the sent command, ignoring
                    // case. Any other reply or an error leaves Parameters unchanged, while the
                    // text box keeps the typed number.
                    if (command.Equals(args.Data.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        // The host took the number: the five numbers, bound to the helper's
                        // Phone1 to Phone5, are kept in Parameters too.
                        paramerterHelper.UseChange(9);
                    }
                }
            };

            commonHelper.SendAsync(command, args);   
        }

        private int GetNewSceneIndex()
        {
            // New indexes go one past the highest used, so gaps are not filled: indexes 1, 2 and 5
            // give 6, and an empty list gives 1.
            if (_entityList == null || _entityList.Count <= 0)
            {
                return 1;
            }
            else
            {
               int maxIndex= _entityList.Select(item => item.Index).Max();
               return maxIndex + 1;
            }
        }

        private void BtnGsmScene_Click(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(this.btnAdd))
            {
                // The entity is built before the dialog so the dialog opens with a name filled in;
                // index 3, for example, gives the "Scene" resource text followed by 3. It is
                // stored only if the dialog returns true.
                GsmSceneEntity entity = new GsmSceneEntity();
                entity.Index = GetNewSceneIndex();
                entity.Enabled = true;
                entity.Name = App.Resource("Scene") + entity.Index;
                GsmSceneDetail s = new GsmSceneDetail(entity);
                if (s.ShowDialog().Value)
                {
                    // The ID returned by the insert is kept on the entity, because delete removes
                    // rows by this ID.
                    entity.ID = DataManager.InsertGsmSceneEntity(entity);
                    // Each database write in this method is followed by ChangeDataVersion, before
                    // the collection changes.
                    paramerterHelper.ChangeDataVersion();
                    _entityList.Add(entity);
                }
            }
            else if (sender.Equals(btnView))
            {
                // With nothing selected, view does nothing, unlike delete, which shows a message.
                if (lvGsmScene.SelectedItem is GsmSceneEntity)
                {
                    GsmSceneEntity entity = lvGsmScene.SelectedItem as GsmSceneEntity;
                    // The dialog edits this same object. Save writes it to the database; cancel
                    // reads the list again, so the cancelled edits leave the shown item.
                    GsmSceneDetail s = new GsmSceneDetail(entity);
                    if (s.ShowDialog().Value)
                    {
                        DataManager.UpdateGsmSceneEntity(entity);
                        paramerterHelper.ChangeDataVersion();
                    }
                    else
                    {
                        LoadGsmScene();
                    }
                }
            }
            else if (sender.Equals(btnDelete))
            {
                if (this.lvGsmScene.SelectedItem == null)
                {
                    MessageBox.Show("请选择你要删除的项!");
                    return;
                }
                MessageBoxResult m = MessageBox.Show("你确认删除吗?", "删除确认", MessageBoxButton.YesNo);
                // Only Yes deletes; No leaves the row and the list as they are.
                if (m == MessageBoxResult.Yes)
                {
                    GsmSceneEntity entity = lvGsmScene.SelectedItem as GsmSceneEntity;
                    // The database row goes first and the list item is removed after, so the list
                    // still shows the item until the delete call returns.
                    DataManager.DeleteGsmSceneEntity(entity.ID);
                    paramerterHelper.ChangeDataVersion();
                    _entityList.Remove(entity);
                }
            }
        }

        private void lvGsmScene_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Double-click goes through the view branch by passing btnView as the sender, and only
            // while View is enabled, that is for an admin.
            if (this.btnView.IsEnabled)
            {
                // The event args are passed as null; the view branch does not read them.
                BtnGsmScene_Click(this.btnView, null);
            }
        }
    }
}
