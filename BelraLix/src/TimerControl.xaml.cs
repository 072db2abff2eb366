/*
 * Reloads from the database whenever the control becomes visible and flattens the tasks into one
 * row per trigger time. Each row shows the task name, the date text and the time text, and a task
 * with no times adds no rows.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Data;

namespace BelraLix
{
    /// <summary>
    /// 定时：列出所有任务的定时触发时间
    /// </summary>
    public partial class TimerControl : UserControl
    {
        public TimerControl()
        {
            InitializeComponent();
            this.IsVisibleChanged += (sender, e) =>
            {
                if (this.IsVisible)
                    LoadData();
            };
        }

        public void LoadData()
        {
            lvTimer.ItemsSource = DataManager.GetTaskList(string.Empty, string.Empty)
                .SelectMany(task => task.listTaskTime.Select(time => new { task.Name, time.StrDate, time.StrTime }))
                .ToList();
        }
    }
}
