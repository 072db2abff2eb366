/*
 * Edits a device's camera connection settings in a window. The entity constructor looks up the
 * video record by the device ID, attaches it to the entity and fills the fields. Save writes the
 * fields back onto that same Video object and then closes.
 */
using Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraLix
{
    /// <summary>
    /// DeviceDetailCameraSettings.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceDetailCameraSettings : Window
    {
        DeviceEntity _deviceEntity = null;
        public DeviceDetailCameraSettings()
        {
            InitializeComponent();
        }
        public DeviceDetailCameraSettings(DeviceEntity deviceEntity)
            : this()
        {
            this._deviceEntity = deviceEntity;
            this.tbTitle.Content = this._deviceEntity.DeviceTypeName;
             // This replaces any Video the entity already held, so Save edits the looked-up
             // record.
             this._deviceEntity.Video =Data.DataManager.GetVedio(this._deviceEntity.ID);
            // With no record, or an INDEX of zero or less, the fields keep their XAML defaults.
            if (this._deviceEntity.Video != null && this._deviceEntity.Video.INDEX > 0)
            {
                this.txtIP.Text = this._deviceEntity.Video.IP;
                this.txtPassword.Password = this._deviceEntity.Video.PASSWORD;
                this.txtPort.Text = this._deviceEntity.Video.PORT.ToString();
                this.txtUID.Text = this._deviceEntity.Video.UID;
                this.txtUserName.Text = this._deviceEntity.Video.USERNAME;
            }

        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This requires Video to be non-null, as set by the entity constructor.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            int port = 0;
            this._deviceEntity.Video.IP = this.txtIP.Text;
            this._deviceEntity.Video.PASSWORD = this.txtPassword.Password;
            // If TryParse fails, for example on "abc" or an empty box, port stays 0 and 0 is
            // stored.
            int.TryParse(this.txtPort.Text,out port);
            this._deviceEntity.Video.PORT = port;
            this._deviceEntity.Video.UID = this.txtUID.Text;
            this._deviceEntity.Video.USERNAME = this.txtUserName.Text;
            this.Close();
        }
    }
}
