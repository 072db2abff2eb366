using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Data;

namespace BelraLix
{
    /// <summary>
    /// TaskDetail.xaml 的交互逻辑: a task's name, enabled flag, the scene it runs (FunctionID), its
    /// time triggers and its conditions, edited in place on the entity; TaskControl saves them.
    /// </summary>
    public partial class TaskDetail : Window
    {
        private TaskEntity _entity;

        /// <summary>
        /// Stored rows taken off the lists; OK deletes them, since TaskControl only saves the rows
        /// still listed.
        /// </summary>
        private List<TaskTimeEntity> _removedTimes = new List<TaskTimeEntity>();
        private List<TaskConditionEntity> _removedConditions = new List<TaskConditionEntity>();

        private TaskDetail()
        {
            InitializeComponent();
        }

        public TaskDetail(TaskEntity entity)
            : this()
        {
            _entity = entity;
            // Filled before binding, so the scene combo box finds the task's FunctionID.
            LoadBaseData();
            this.DataContext = entity;
        }

        private void LoadBaseData() //加载基础数据
        {
            cbbScene.ItemsSource = DataManager.GetSceneList("", "");
            cbbArea.ItemsSource = DataManager.GetAreaAndDeviceList("", "");
            // 星期: one box per weekday number of TaskTimeEntity.Date, named as its StrDate names it.
            for (int day = 1; day <= 7; day++)
            {
                spWeekDay.Children.Add(new CheckBox { Tag = day, Content = new TaskTimeEntity { Date = day.ToString() }.StrDate, Margin = new Thickness(0, 0, 4, 0) });
            }
            cbbHour.ItemsSource = Enumerable.Range(0, 24).ToList();
            cbbHour.SelectedIndex = 0;
            cbbMinute.ItemsSource = Enumerable.Range(0, 60).ToList();
            cbbMinute.SelectedIndex = 0;
            //比较方式
            Dictionary<int, string> compareModes = new Dictionary<int, string>();
            for (int mode = 0; mode <= 2; mode++)
            {
                compareModes.Add(mode, new TaskConditionEntity { CompareMode = mode }.StrCompareMode);
            }
            cbbCompareMode.ItemsSource = compareModes;
            cbbCompareMode.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns 1 for an empty list, otherwise the highest index plus one.
        /// </summary>
        private static int GetNextIndex(IEnumerable<int> indexes)
        {
            return indexes.DefaultIfEmpty(0).Max() + 1;
        }

        private void btnAddTime_Click(object sender, RoutedEventArgs e)
        {
            List<string> days = spWeekDay.Children.OfType<CheckBox>().Where(c => c.IsChecked == true).Select(c => c.Tag.ToString()).ToList();
            if (days.Count == 0)
            {
                MessageBox.Show(App.Resource("MSG_SelectWeekDay"));
                return;
            }
            TaskTimeEntity time = new TaskTimeEntity();
            time.Date = string.Join(",", days);
            time.Hour = (int)cbbHour.SelectedItem;
            time.Min = (int)cbbMinute.SelectedItem;
            time.index = GetNextIndex(_entity.listTaskTime.Select(t => t.index));
            _entity.listTaskTime.Add(time);
            // The lists are plain Lists, so the views are refreshed by hand.
            lvTime.Items.Refresh();
        }

        /// <summary>
        /// Takes the view's selected row off its list; a stored row (ID above 0) is kept for OK to
        /// delete. With no selection it does nothing.
        /// </summary>
        private static void RemoveSelected<T>(ListView view, List<T> list, List<T> removed, Func<T, int> id) where T : class
        {
            T row = view.SelectedItem as T;
            if (row == null) return;
            list.Remove(row);
            if (id(row) > 0) removed.Add(row);
            view.Items.Refresh();
        }

        private void btnDeleteTime_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelected(lvTime, _entity.listTaskTime, _removedTimes, t => t.ID);
        }

        private void btnAddCondition_Click(object sender, RoutedEventArgs e)
        {
            AreaEntity area = cbbArea.SelectedItem as AreaEntity;
            if (area == null)
            {
                MessageBox.Show(App.Resource("MSG_SelectArea"));
                return;
            }
            DeviceEntity device = cbbDevice.SelectedItem as DeviceEntity;
            if (device == null)
            {
                MessageBox.Show(App.Resource("MSG_SelectDevice"));
                return;
            }
            // A value that does not parse becomes 0.
            double value = 0; double.TryParse(txtValue.Text.Trim(), out value);
            TaskConditionEntity condition = new TaskConditionEntity();
            condition.DevArea = area.AreaID;
            condition.AreaName = area.AreaName;
            condition.DevID = device.ID;
            condition.DeviceName = device.DeviceName;
            condition.CompareMode = (int)cbbCompareMode.SelectedValue;
            condition.value = value;
            condition.index = GetNextIndex(_entity.listTaskCondition.Select(c => c.index));
            condition.Description = string.Format("{0}{1}{2}{3}", area.AreaName, device.DeviceName, condition.StrCompareMode, value);
            _entity.listTaskCondition.Add(condition);
            lvCondition.Items.Refresh();
        }

        private void btnDeleteCondition_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelected(lvCondition, _entity.listTaskCondition, _removedConditions, c => c.ID);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            _removedTimes.ForEach(t => DataManager.DeleteTaskTimeEntity(t.ID));
            _removedConditions.ForEach(c => DataManager.DeleteTaskConditionEntity(c.ID));
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
