/*
 * Drives the main window's navigation. The constructor lists the content controls in menu order,
 * fills the top menu and registers the window as App.CurrentMainWindow. It selects the first top
 * entry once the window has loaded. Each top selection rebuilds the left pane, either as the
 * area/device tree or as a stack of buttons that each show one control and run its load action.
 * ShowControl collapses the other controls and starts the new one's move animation, and
 * window-state changes go to the controls that handle them.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// 主窗体的导航：顶部菜单选择分类，左侧菜单在主区域的十一个控件之间切换。
    /// </summary>
    public class MainWindowViewModel
    {
        public MainWindowModel Model { get; private set; }

        private readonly MainWindow _window;

        /// <summary>
        /// 主区域的控件，按左侧菜单的顺序（用于决定平移方向）
        /// </summary>
        private readonly List<UserControl> _controls;

        /// <summary>
        /// ShowControl compares menu indexes against this to choose the move direction. It starts
        /// as areaDeviceList, so the first switch is measured from the area list.
        /// </summary>
        private UserControl _currentControl;

        public MainWindowViewModel(MainWindow MyMainWindow)
        {
            _window = MyMainWindow;
            _controls = new List<UserControl>
            {
                _window.areaDeviceList, _window.deviceTypeControl, _window.sceneControl, _window.taskControl,
                _window.timerControl, _window.userIDControl, _window.databaseSynControl,
                _window.hostParamterControl, _window.hostControl, _window.userListControl, _window.usergrpListControl
            };
            _currentControl = _window.areaDeviceList;

            Model = new MainWindowModel();
            Model.ParameterHelper = App.ParameterHelper;
            Model.MyScreenAdapter = new ScreenAdapter(_window);
            Model.listMenuButton = new List<Button>();
            // The main window replaces the login window as App.CurrentMainWindow as soon as this
            // view model is built.
            App.CurrentMainWindow = _window;
            // One receive loop reads the host's replies and state pushes for every screen's SendAsync.
            CommonHelper.Create().StartRevice();

            _window.topMenuListBox.DisplayMemberPath = "ShowTitle";
            _window.topMenuListBox.ItemsSource = new List<TopMenuModel>
            {
                new TopMenuModel { ShowType = "Area", ShowTitle = App.Resource("Menu_Area_MainWindow") },
                new TopMenuModel { ShowType = "Type", ShowTitle = App.Resource("Menu_Type_MainWindow") },
                new TopMenuModel { ShowType = "Funtion", ShowTitle = App.Resource("Menu_Funtion_MainWindow") },
                new TopMenuModel { ShowType = "SystemParameter", ShowTitle = App.Resource("Menu_SystemParameter_MainWindow") },
                new TopMenuModel { ShowType = "UserCenter", ShowTitle = App.Resource("Menu_UserCenter_MainWindow") }
            };
            _window.topMenuListBox.SelectionChanged += (sender, e) => SelectTopMenu();
            _window.StateChanged += (sender, e) => SetControlsState();
            // Setting index 0 after Loaded raises SelectionChanged, so the first category is built
            // once the window is shown.
            _window.Loaded += (sender, e) => _window.topMenuListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 顶部菜单选中后，左侧列出该分类的菜单
        /// </summary>
        private void SelectTopMenu()
        {
            TopMenuModel topMenu = _window.topMenuListBox.SelectedItem as TopMenuModel;
            if (topMenu == null)
                return;
            Model.TopMenuSelectIndex = _window.topMenuListBox.SelectedIndex;
            _window.lblLeftTitle.Content = topMenu.ShowTitle;
            // Clearing first keeps the previous category's buttons out of the new panel. The Area
            // case then returns before any panel is built.
            Model.listMenuButton.Clear();
            switch (topMenu.ShowType)
            {
                case "Area":
                    // 左侧为区域/设备树（可增删改区域和设备），选中区域即显示该区域的设备
                    DeviceControl deviceControl = new DeviceControl();
                    // Only an AreaEntity selection reacts. Any other tree item leaves the shown
                    // control unchanged.
                    deviceControl.tvDevice.SelectedItemChanged += (sender, e) =>
                    {
                        AreaEntity area = e.NewValue as AreaEntity;
                        if (area == null)
                            return;
                        ShowControl(_window.areaDeviceList);
                        _window.areaDeviceList.LoadData(area.AreaID);
                    };
                    _window.leftBorder.Child = deviceControl;
                    // The tree replaces the left pane and no buttons are made, so nothing is
                    // clicked automatically here.
                    return;
                case "Type":
                    foreach (DeviceTypeGrpEntity grp in DataManager.GetDeviceTypeGrpEntityList(string.Empty, string.Empty))
                    {
                        // Copying the ID gives each button's lambda its own group id.
                        int grpId = grp.ID;
                        AddLeftMenu(grp.GRPName, _window.deviceTypeControl, () => _window.deviceTypeControl.LoadData(grpId));
                    }
                    break;
                case "Funtion":
                    // A null action only shows the control. TimerControl, for one, reloads itself
                    // when it becomes visible.
                    AddLeftMenu(App.Resource("Scene"), _window.sceneControl, null);
                    AddLeftMenu(App.Resource("Menu_Task_MainWindow"), _window.taskControl, () => _window.taskControl.RefreshStatus());
                    AddLeftMenu(App.Resource("Menu_Timer_MainWindow"), _window.timerControl, null);
                    break;
                case "SystemParameter":
                    AddLeftMenu(App.Resource("Menu_UserID_MainWindow"), _window.userIDControl, null);
                    AddLeftMenu(App.Resource("DataSync"), _window.databaseSynControl, null);
                    AddLeftMenu(App.Resource("Menu_HostParamter_MainWindow"), _window.hostParamterControl, () => _window.hostParamterControl.LoadData());
                    AddLeftMenu(App.Resource("Menu_Host_MainWindow"), _window.hostControl, null);
                    break;
                case "UserCenter":
                    AddLeftMenu(App.Resource("Menu_User_MainWindow"), _window.userListControl, () => { _window.userListControl.LoadData(); _window.userListControl.loadUserList(); });
                    AddLeftMenu(App.Resource("Menu_UserGRP_MainWindow"), _window.usergrpListControl, () => _window.usergrpListControl.LoadData());
                    break;
            }
            StackPanel panel = new StackPanel();
            Model.listMenuButton.ForEach(button => panel.Children.Add(button));
            _window.leftBorder.Child = panel;
            if (Model.listMenuButton.Count > 0)
                Model.listMenuButton[0].RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        }

        private void AddLeftMenu(string title, UserControl control, System.Action load)
        {
            Button button = new Button { Content = title, Margin = new Thickness(2) };
            button.Click += (sender, e) =>
            {
                ShowControl(control);
                if (load != null)
                    load();
            };
            Model.listMenuButton.Add(button);
        }

        /// <summary>
        /// 只显示选中的控件，并按菜单前后顺序平移进入
        /// </summary>
        private void ShowControl(UserControl control)
        {
            foreach (UserControl item in _controls)
                item.Visibility = item == control ? Visibility.Visible : Visibility.Collapsed;
            ITranslateMove move = control as ITranslateMove;
            // Nothing moves when the current control is chosen again or when the control lacks
            // ITranslateMove. A later menu position uses LeftDirection and an earlier one
            // RightDirection. For example, going from sceneControl (index 2) to hostControl (index
            // 8) gives LeftDirection.
            if (move != null && control != _currentControl)
                move.TranslateMove(_controls.IndexOf(control) > _controls.IndexOf(_currentControl) ? MoveDirection.LeftDirection : MoveDirection.RightDirection);
            _currentControl = control;
        }

        /// <summary>
        /// 窗体最大化或还原时，通知实现了 IMaxAndNormalState 的控件
        /// </summary>
        private void SetControlsState()
        {
            foreach (UserControl item in _controls)
            {
                IMaxAndNormalState state = item as IMaxAndNormalState;
                if (state == null)
                    continue;
                // Only Maximized selects the wide layout. Normal and Minimized both call
                // SetWindowNormalWidth.
                if (_window.WindowState == WindowState.Maximized)
                    state.SetWindowMaxWidth();
                else
                    state.SetWindowNormalWidth();
            }
        }
    }
}
