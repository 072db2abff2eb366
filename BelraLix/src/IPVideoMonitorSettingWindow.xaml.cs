/*
 * Edits a table of IP video monitor settings in a grid bound to an observable collection, which is
 * loaded once, ordered by INDEX. Add puts an unsaved blank row into the collection; Save writes
 * each row in turn, and Delete removes a row from storage and then from the grid. Clicking the
 * image opens a TV window for the selected row's IP and port.
 */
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
        ObservableCollection<IPVideoMonitorSettingClass> _listData = new ObservableCollection<IPVideoMonitorSettingClass>();

        public IPVideoMonitorSettingWindow()
        {
            InitializeComponent();
            // Rows are sorted by INDEX only at load time; rows added later appear at the end of
            // the grid whatever their INDEX.
            var rows = new IPVideoMonitorSettingClass().QueryData().OrderBy(ss => ss.INDEX).ToList();
            foreach (var item in rows)
            {
                _listData.Add(item);
            }
            dgIPVideoMonitor.ItemsSource = _listData;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in _listData)
            {
                // Saving stops at the first row that fails and shows its error; rows before it are
                // already saved and rows after it are not tried.
                if (!item.SaveRow())
                {
                    MessageBox.Show(item.ErrorMessage);
                    return;
                }
            }
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // The new row exists only in the collection until Save calls SaveRow on it.
            _listData.Add(new IPVideoMonitorSettingClass());
        }

        private void btnDel_Click(object sender, RoutedEventArgs e)
        {
            IPVideoMonitorSettingClass row = dgIPVideoMonitor.SelectedItem as IPVideoMonitorSettingClass;
            if (row != null)
            {
                if (MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // The row leaves the grid only after DeleteRow reports success, so a failed
                    // delete keeps it visible together with its error.
                    if (row.DeleteRow())
                    {
                        _listData.Remove(row);
                    }
                    else
                    {
                        MessageBox.Show(row.ErrorMessage);
                    }
                }
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var row = dgIPVideoMonitor.SelectedItem as IPVideoMonitorSettingClass;
            if (row == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(row.IP))
            {
                MessageBox.Show(App.Resource("IPVideo_IP"));
                return;
            }
            string ip = row.IP;
            // The TV window takes the port as text, so PORT is converted with ToString.
            string port = row.PORT.ToString();
            var tv = new TV(ip, port);
            tv.Owner = this;
            tv.ShowDialog();
        }
    }
}
