/*
 * Shows the scene list loaded through DataManager in lbScene, lets administrators add, edit and
 * delete scenes through a context menu, and sends run or forced-run commands for a scene. Loaded
 * fills the observable collection bound to the ListBox, SelectionChanged remembers the chosen
 * item, and the menu handlers read that remembered item, write to the database and then call
 * ChangeDataVersion on the shared ParameterHelper. The context menu is attached at load and
 * whenever the current user changes, based on the admin flag. TranslateMove slides the whole
 * control horizontally by animating the TranslateTransform that the constructor installs as its
 * RenderTransform.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// SceneControl.xaml 的交互逻辑
    /// </summary>
    public partial class SceneControl : UserControl, ITranslateMove
    {
        /// <summary>
        /// Installed as the RenderTransform in the constructor; TranslateMove animates its X, so
        /// assigning another RenderTransform elsewhere would leave the animation moving a transform
        /// nobody renders.
        /// </summary>
        private System.Windows.Media.TranslateTransform CurRt { get; set; }
       
       public SceneControl()
        {
            InitializeComponent();
            // Created once here; Loaded clears and refills this same instance, so lbScene stays
            // bound to one collection across repeated loads.
            _sceneEntityList = new ObservableCollection<SceneEntity>();
            commonHelper = CommonHelper.Create();
            
            CurRt = new System.Windows.Media.TranslateTransform();
            this.RenderTransform = CurRt;

            // The application resources must hold a ParameterHelper under this key, because the
            // next statement subscribes to it without a null check.
            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // The context menu follows the current user: attached when an administrator logs in
            // after the control is created, removed when a non-admin user logs in.
            paramerterHelper.PropertyChanged += (o, propery) =>
                                         {
                                             // The changed property is matched by comparing its
                                             // name with the enum member's name as a string.
                                             if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                                             {
                                                 // Attaching needs a non-null user with a non-empty
                                                 // user name and IsAdmin set; any other user clears
                                                 // the menu.
                                                 if (paramerterHelper.CurrentUser != null &&
                                                     !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
                                                 {
                                                     // The menu comes from this control's resources; if
                                                     // it is missing, the cast gives null and the ListBox
                                                     // keeps whatever menu it had.
                                                     var con = this.Resources["contextMenu"] as ContextMenu;
                                                     if (con != null)
                                                     {
                                                         lbScene.ContextMenu = con;
                                                     }
                                                 }
                                                 else
                                                 {
                                                     lbScene.ContextMenu = null;
                                                 }
                                             }
                                         };
           
        }

        #region 属性定义

        private ObservableCollection<SceneEntity> _sceneEntityList { get; set; }

        private ParameterHelper paramerterHelper { get; set; }

        /// <summary>
        /// Typed as object because it stores lbScene.SelectedItem as-is; the Edit and Delete
        /// branches test it with "is SceneEntity" before use.
        /// </summary>
        private object _selectedSceneEntity { get; set; }

        private CommonHelper commonHelper { get; set; }
        #endregion
      
        #region 场景操作

        private void SceneControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer nothing is loaded, so the designer does not reach DataManager.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Clearing first keeps a repeated Loaded event from duplicating every scene in the
            // list.
            _sceneEntityList.Clear();
            List<SceneEntity> list=DataManager.GetSceneList(string.Empty,string.Empty);
            list.ForEach(item => _sceneEntityList.Add(item));
            lbScene.ItemsSource = _sceneEntityList;

            // Covers a user who was already logged in before this control existed, since the
            // PropertyChanged handler only reacts to later changes; unlike that handler, this
            // check does not look at the user name.
            if (paramerterHelper.CurrentUser != null && paramerterHelper.CurrentUser.IsAdmin)
            {
                var con = this.Resources["contextMenu"] as ContextMenu;
                if (con != null)
                {
                    lbScene.ContextMenu = con;
                }
            }
        }

        private void lbScene_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var listBox = (ListBox) sender;
            if (listBox.ContextMenu == null) return;
            // Items are taken by position: Add at 0, Delete at 2, Edit at 3, with index 1 left
            // untouched. The XAML menu must keep that order, or the casts throw when a position
            // holds something other than a MenuItem, or the wrong items get toggled.
            var menuAdd = (MenuItem) listBox.ContextMenu.Items.GetItemAt(0);
            var menuDel = (MenuItem) listBox.ContextMenu.Items.GetItemAt(2);
            var menuEdit = (MenuItem) listBox.ContextMenu.Items.GetItemAt(3);

            // Delete and Edit are enabled only while a scene is remembered; after a successful
            // delete the field is null, so both stay disabled.
            if (_selectedSceneEntity!=null)
            {
                menuDel.IsEnabled = true;
                menuEdit.IsEnabled = true;
                menuDel.IsEnabled = true;
                menuEdit.IsEnabled = true;
            }
            else
            {
                menuDel.IsEnabled = false;
                menuEdit.IsEnabled = false;
                menuDel.IsEnabled = false;
                menuEdit.IsEnabled = false;
            }

            
        }

        private void lbScene_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection is ignored, so the last selected scene stays remembered and Edit or
            // Delete can still target it; deleting that scene forgets it.
            if (lbScene.SelectedItem!=null)
            {
                _selectedSceneEntity = lbScene.SelectedItem;
            }
        }
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var menu = sender as MenuItem;
                // Dispatch is on the x:Name of the clicked MenuItem; names with empty cases or no
                // case do nothing.
                switch (menu.Name)
                {
                    case "menuAdd":
                        #region 新增场景
                        // Defaults for a new scene: enabled, no icon, and a name built from the
                        // next index, e.g. with a highest Index of 4 the new scene gets Index 5
                        // and the name "Scene5".
                        var newSceneEntity = new SceneEntity();
                        newSceneEntity.IsSecvice = false;
                        newSceneEntity.Index = GetNewSceneIndex();
                        newSceneEntity.Enabled = true;
                        newSceneEntity.SceneName = "Scene" + newSceneEntity.Index;
                        newSceneEntity.ImgIco = string.Empty;

                        var sceneDetail = new SceneDetail(newSceneEntity);
                        // ShowDialog returns bool?, and this cast needs it to hold a value. Only a
                        // true result writes anything, and the child lists read afterwards come
                        // from the same entity handed to the dialog.
                        if ((bool)sceneDetail.ShowDialog())
                        {
                            // The insert returns the new SceneID, which must be set before the
                            // child loops so each command, security and music row carries its
                            // parent's ID.
                            newSceneEntity.SceneID = DataManager.InsertSceneEntity(newSceneEntity);
                            paramerterHelper.ChangeDataVersion();
                            foreach (var sceneCommandEntity in newSceneEntity.SceneCommandList)
                            {
                                sceneCommandEntity.SceneID = newSceneEntity.SceneID;
                                sceneCommandEntity.SceneCommandID = DataManager.InsertSceneCommandEntity(sceneCommandEntity);
                            }
                            
                            foreach (var item in newSceneEntity.SceneSecurityList)
                            {
                                item.SceneID = newSceneEntity.SceneID;
                                item.ID = DataManager.InsertSceneSecurityEntity(item);
                            }


                            foreach (var item in newSceneEntity.SceneMusicList)
                            {
                                item.SceneID = newSceneEntity.SceneID;
                                item.ID = DataManager.InsertSceneMusicEntity(item);
                            }
                               
                            // The scene enters the bound list only after every insert has
                            // returned; if one throws, the catch shows the message and the list is
                            // left without it while earlier inserts stay in the database.
                            _sceneEntityList.Add(newSceneEntity);
                        }
                        #endregion
                        break;

                    case "menuEdit":
                        // The type test also rejects null, so Edit does nothing when no scene is
                        // remembered.
                        if (_selectedSceneEntity is SceneEntity)
                        {
                            var editSceneEntity = _selectedSceneEntity as SceneEntity;
                            var sceneEditDetail = new SceneDetail(editSceneEntity);
                            if ((bool)sceneEditDetail.ShowDialog())
                            {
                                DataManager.UpdateSceneEntity(editSceneEntity);

                                // Child rows are replaced wholesale: each of the three child
                                // tables is cleared by SceneID and refilled from the entity's
                                // current lists, so removed items disappear and every kept item
                                // receives a fresh ID.
                                DataManager.DeleteSceneCommandEntityBySceneID(editSceneEntity.SceneID);
                                foreach (var sceneCommandEntity in editSceneEntity.SceneCommandList)
                                {
                                    sceneCommandEntity.SceneID = editSceneEntity.SceneID;
                                    sceneCommandEntity.SceneCommandID = DataManager.InsertSceneCommandEntity(sceneCommandEntity);
                                }


                                DataManager.DeleteSceneSecurityEntityBySceneID(editSceneEntity.SceneID);
                                foreach (var item in editSceneEntity.SceneSecurityList)
                                {
                                    item.SceneID = editSceneEntity.SceneID;
                                    item.ID = DataManager.InsertSceneSecurityEntity(item);
                                }

                                DataManager.DeleteSceneMusicEntityBySceneID(editSceneEntity.SceneID);
                                foreach (var item in editSceneEntity.SceneMusicList)
                                {
                                    item.SceneID = editSceneEntity.SceneID;
                                    item.ID = DataManager.InsertSceneMusicEntity(item);
                                }
                                paramerterHelper.ChangeDataVersion();
                            }
                        }
                        break;
                    case "menuDel":
                        #region 删除场景
                        if (_selectedSceneEntity is SceneEntity)
                        {
                            // The confirmation text and title are looked up by resource key
                            // through App.Resource.
                            MessageBoxResult mbr =
                                MessageBox.Show(App.Resource("DeleteMessage_Common"),
                                                App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo);
                            if (mbr == MessageBoxResult.Yes)
                            {
                                var delSceneEntity = (SceneEntity)_selectedSceneEntity;

                                // Five statements remove the scene row and its rows in
                                // SceneCommands, SceneExe, SceneMusic and SceneSecurity; they go
                                // to DbHelper together as one list, and its BoolResult reports
                                // success or failure.
                                string sql1 = string.Format(" Delete From Scene where SceneID={0}", delSceneEntity.SceneID);
                                string sql2 = string.Format(" Delete From SceneCommands where SceneID={0}", delSceneEntity.SceneID);
                                string sql3 = string.Format(" Delete From SceneExe Where SceneID={0} ", delSceneEntity.SceneID);
                                string sql4 = string.Format(" Delete From SceneMusic Where SceneID={0} ", delSceneEntity.SceneID);
                                string sql5 = string.Format(" Delete From SceneSecurity Where SceneID={0} ", delSceneEntity.SceneID);
                                BoolResult br = DbHelper.ExecuteNonQuery(new List<string>() { sql1, sql2, sql3, sql4, sql5 });
                                var resultValue="删除成功.";
                                if (br.Result)
                                {
                                    // Only on success is the entry removed from the bound list and
                                    // the remembered selection cleared, so Edit and Delete are
                                    // disabled the next time the menu opens.
                                    _sceneEntityList.Remove(delSceneEntity);
                                    _selectedSceneEntity = null;
                                    paramerterHelper.ChangeDataVersion();
                                }
                                else
                                {
                                    // A failure logs DbHelper's error message; either outcome is
                                    // then reported in the same message box.
                                    resultValue="删除失败.";
                                    Logs.LogWrite(br.ErrorMessage);
                                }
                                MessageBox.Show(resultValue);
                            }
                        }
                        #endregion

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
                // Any exception from any branch, including DataManager calls and the dialog, ends
                // here and is shown to the user.
                MessageBox.Show(ex.Message);
            }

        }

        //场景执行
        private void BtnSceneExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = (Button) sender;

                // The button's DataContext has to be a SceneEntity; anything else makes the cast
                // throw, which the catch below shows.
                var sceneEntity = (SceneEntity)btn.DataContext;
                var para = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                // The command is built from the IMEI held by the ParameterHelper and the scene's
                // ID; this handler and BtnSceneForceExec_Click differ only in the last argument, 1
                // here and 2 there.
                var command = CommandHelper.sceneCommand(1, para.IMEI, sceneEntity.SceneID,1);
                CommonHelper co = CommonHelper.Create();
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                // Any reply data is written to the console; a completion without data is ignored.
                args.Completed += e1 =>
                {
                    if (args.Data == null) return;
                    Console.WriteLine("reMessage:" + args.Data.ToString());
                };
                // Receiving is started before the command is sent.
                co.StartRevice();
                co.SendAsync(command, args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void BtnSceneForceExec_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var btn = (Button)sender;

                var sceneEntity = (SceneEntity)btn.DataContext;
                var para = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
                // Same as BtnSceneExec_Click except for the last argument, 2 instead of 1.
                var command = CommandHelper.sceneCommand(1, para.IMEI, sceneEntity.SceneID,2);
                CommonHelper co = CommonHelper.Create();
                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Data == null) return;
                    Console.WriteLine("reMessage:" + args.Data.ToString());
                };
                co.StartRevice();
                co.SendAsync(command, args);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        #endregion

        #region　函数操作
        /// <summary>
        /// Returns one more than the largest Index in the list, or 1 when the list is empty; e.g.
        /// Indexes 1, 3 and 7 give 8, so gaps are never reused.
        /// </summary>
        private int GetNewSceneIndex()
        {
            if (_sceneEntityList == null || _sceneEntityList.Count <= 0)
            {
                return 1;
            }
            int maxNo = _sceneEntityList.Select(item => item.Index).Max();
            return maxNo + 1;
        }
        #endregion

        #region 自身动画
        /// <summary>
        /// Slides the control in from one side to its layout position; it is a no-op unless the
        /// parent is a Grid with a positive ActualWidth, because that width sets the start offset.
        /// </summary>
        public void TranslateMove(MoveDirection Direction)
        {
            Grid g = this.Parent as Grid;
            if (g == null) return;
            if (g.ActualWidth <= 0) return;
            var xToAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            xToAnimation.Duration = TimeSpan.FromMilliseconds(800);
            // One bounce over 800 ms, so the control overshoots slightly before settling at 0.
            xToAnimation.EasingFunction = new System.Windows.Media.Animation.BounceEase() { Bounces = 1, Bounciness = 50 };
            if (Direction == MoveDirection.LeftDirection)
            {
                //从右向左移动
                xToAnimation.From = g.ActualWidth;
                // Starts one parent-width to the right, e.g. with a 1200-wide Grid X runs from
                // 1200 to 0.
                xToAnimation.To = 0;

            }
            else
            {
                //从左到右运动
                xToAnimation.From = -g.ActualWidth;
                // Mirror of the left case: with a 1200-wide Grid X runs from -1200 to 0.
                xToAnimation.To = 0;
            }
            // BeginAnimation replaces any animation still running on X, so a quick second call
            // restarts from its own From value.
            CurRt.BeginAnimation(System.Windows.Media.TranslateTransform.XProperty, xToAnimation);
        }
        #endregion

    }
}
