using Data.Entities;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraLix
{
    /// <summary>
    /// IPVideoMonitorSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IPVideoMonitorSettingWindow : Window
    {
        /// <summary>
        /// An ObservableCollection lets rows added or removed here appear in the grid immediately.
        /// </summary>
        ObservableCollection<IPVideoMonitorSettingClass> _listData = new ObservableCollection<IPVideoMonitorSettingClass>();

        public IPVideoMonitorSettingWindow()
        {
            InitializeComponent();
            IPVideoMonitorSettingClass ipppr = new IPVideoMonitorSettingClass();
            // Rows are sorted by INDEX only at load. Rows added later are appended at the end.
            var t = ipppr.QueryData().OrderBy(ss => ss.INDEX).ToList();
            foreach (var item in t)
            {
                _listData.Add(item);
            }
            dgIPVideoMonitor.ItemsSource = _listData;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Saving stops at the first row that fails. Earlier rows stay saved and later rows are
            // not attempted.
            foreach (var item in _listData)
            {
                var bb = item.SaveRow();
                if (!bb)
                {
                    MessageBox.Show(item.ErrorMessage);
                    return;
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // A new row exists only in memory until Save stores it.
            _listData.Add(new IPVideoMonitorSettingClass());
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            IPVideoMonitorSettingClass ipp = dgIPVideoMonitor.SelectedItem as IPVideoMonitorSettingClass;
            if (ipp != null)
            {
                if (MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // A row leaves the grid only after DeleteRow succeeds; on failure it stays and
                    // the error is shown.
                    if (ipp.DeleteRow())
                    {
                        _listData.Remove(ipp);
                    }
                    else
                    {
                        MessageBox.Show(ipp.ErrorMessage);
                    }
                }
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This acts on the grid's selected row and requires that row to have an IP before the
            // TV window opens.
            var menu = dgIPVideoMonitor.SelectedItem as IPVideoMonitorSettingClass;
            if (menu == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(menu.IP))
            {
                MessageBox.Show(App.Resource("IPVideo_IP"));
                return;
            }
            string ip = menu.IP;
            string port = menu.PORT.ToString();
            var tv = new TV(ip, port);
            tv.Owner = this;
            tv.ShowDialog();
        }
    }
}
