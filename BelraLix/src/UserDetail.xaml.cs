/*
 * Shows a modal dialog for editing one user. The constructor fills the user-type and group combo
 * boxes first, then binds the window to the given UserEntity, so the controls' edits go straight
 * into that object. Save and cancel only set DialogResult, so the code that opened the dialog
 * reads the edited entity and decides whether to store it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Data;

namespace BelraLix
{
    #region UserDetail
    /// <summary>
    /// <see cref="UserDetail"/>
    /// </summary>
    public partial class UserDetail : Window
    {
        #region 成员变量
        private List<DeviceTypeGrpEntity> _ListDeviceTypeGrp = new List<DeviceTypeGrpEntity>();

        private UserEntity _entity = new UserEntity();
        #endregion

        #region 成员方法
        /// <summary>
        /// 窗体加载状态
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region 私有方法
        /// <summary>
        /// 默认构造器
        /// </summary>
        private UserDetail()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="entity"><see cref="UserEntity"/></param>
        public UserDetail(UserEntity entity)
            : this()
        {
            // The same instance the caller passed in is kept, so edits made in the window are
            // visible to the caller without copying.
            this._entity = entity;
            this.LoadBaseData();
            // DataContext is assigned last, after both combos have their items, so their bindings
            // resolve against a filled list.
            this.DataContext = this._entity;
        }

        /// <summary>
        /// 加载基础数据
        /// </summary>
        private void LoadBaseData()
        {
            // Keys 0 and 1 are the UserType codes the combo offers; the strings are the display
            // texts for user and administrator.
            Dictionary<int, string> userType = new Dictionary<int, string>();
            userType.Add(0, "用户");
            userType.Add(1, "管理员");
            cbbUserType.ItemsSource = userType;
            // The first type and group are preselected until DataContext is set; the combos' SelectedValue
            // bindings then show and change the entity's UserType and GRPID.
            cbbUserType.SelectedIndex = 0;

            cbbGroup.ItemsSource = DataManager.GetUserGRPList("", "");
            cbbGroup.SelectedIndex = 0;
        }


        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return false.
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held down, which this MouseLeftButtonDown handler
            // guarantees.
            this.DragMove();
        }

        private void cbbDeviceTypeParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            
            {
                // Nothing is written here; a true DialogResult closes the dialog and leaves saving
                // to the code that showed it.
                this.DialogResult = true;
            }
           
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

         #endregion
    }
    #endregion
}
