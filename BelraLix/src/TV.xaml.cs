using System;
using Commun;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelraLix
{
    public partial class TV : Window
    {
        public TV()
        {
            this.InitializeComponent();
            // The helper is read in the constructor but used only in TV_Loaded, when the browser
            // control is ready.
            _helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            this.Loaded += TV_Loaded;
        }

        private void TV_Loaded(object sender, RoutedEventArgs e)
        {
            string ip = _helper.Cam1ip;
            string port = _helper.Camip1port;
            webBrowser.Navigate(string.Format("http://{0}:{1}",ip,port));
        }

        ParameterHelper _helper = null;
        /// <summary>
        /// Holds the native instance handle for the Closed handler; 0 means no instance was
        /// created.
        /// </summary>
        Int64 _handle = 0;

        public unsafe TV(String ip, String port)
        {
            this.InitializeComponent();
            webBrowser.Navigate(string.Format("http://{0}:{1}", ip, port));
            long ret = 0;
            Int64 handle = 0;
            // 调用 DLL 接口
            ret = NativeMethods.P2PAPI_Initial();
            // Closed is subscribed right after P2PAPI_Initial, so DeInitial runs on close even if
            // no instance handle is obtained. Only this constructor subscribes.
            this.Closed += TV_Closed;

            // 调用获取
            ret = NativeMethods.P2PAPI_CreateInstance(&handle);
            _handle = handle;

            String deviceId = "DEVICE_ID_PLACEHOLDER";
            String deviceName = "admin";
            String pwd = "PASSWORD_PLACEHOLDER";
            ret = NativeMethods.P2PAPI_Connect(handle, deviceId, deviceName, pwd);

            ret = NativeMethods.P2PAPI_StartVideo(handle);


            MessageBox.Show("ss");
        }

        /// <summary>
        /// Releases what the ip and port constructor took from the native library.
        /// </summary>
        private void TV_Closed(object sender, EventArgs e)
        {
            // A zero handle skips DestroyInstance, but DeInitial always runs.
            if (_handle != 0)
            {
                NativeMethods.P2PAPI_DestroyInstance(_handle);
            }
            NativeMethods.P2PAPI_DeInitial();
        }

        /// <summary>
        /// Save, Cancel and the title-bar close button all just close the window, which fires
        /// TV_Closed.
        /// </summary>
        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Dragging the bound element moves the window.
        /// </summary>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void UseButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnNvg_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
