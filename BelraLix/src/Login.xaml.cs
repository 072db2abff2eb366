/*
 * Runs the login window: on load it broadcasts a UDP datagram, fills the device list and saved
 * password from the shared ParameterHelper, and may log in automatically. A login checks the
 * inputs first. It then accepts the configured root account locally, or resolves the device's
 * intranet address. After that a background thread writes the host, gateway, FTP and password
 * parameters to the local SQLite store, creates the LockUser table if it is missing, and sends a
 * CHECK request over TCP. Worker-thread results reach the UI only through Dispatcher.Invoke, and
 * ShowLogingGrid/ShowLoginGrid swap the form and the loading animation around each attempt.
 */
using System;
using System.Text;
using System.Linq;
using System.Net.Sockets;
using System.Configuration;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Controls;

using Data;
using Commun;

using System.Collections.Generic;

namespace BelraLix
{
    /// <summary>
    /// Login.xaml 的交互逻辑
    /// </summary>
    public partial class Login : Window
    {
        #region 事件

        #region 窗口事件

        private void LoginLoadedEvent(object sender, RoutedEventArgs e)
        {

            // A null host skips the broadcast entirely; login does not depend on it.
            var host = App.GetBroadcastIp(8000);
            if (host != null)
            {
                var client = new UdpClient() { EnableBroadcast = true };
                // A zero-length datagram goes out first, then the UTF-8 bytes of the login device
                // code, both to the same broadcast endpoint, and the client is closed straight
                // after.
                client.Send(new byte[0], 0, host);
                var bytesTemp = Encoding.UTF8.GetBytes(DeviceOrderCode.LoginDeviceCode);
                client.Send(bytesTemp, bytesTemp.Length, host);
                client.Close();
            }

            //绑定数据
            #region
            if (!string.IsNullOrEmpty(Helper.LastUserName))
                pbPassword.Password = this.Helper.LastPassword;

            // ArrDevice keys are always taken from Count at insertion, so they run 0, 1, 2…, and a
            // key doubles as the combo box index. The first entry here therefore gets index 0.
            if (!ArrDevice.ContainsValue(Helper.IMEI))
            {
                ArrDevice.Add(ArrDevice.Count, Helper.IMEI);
                cbDeviceID.ItemsSource = ArrDevice;
                cbDeviceID.SelectedIndex = 0;
            }

            if (!Helper.IsSavePassword)
            {
                pbPassword.Clear();
            }

            #endregion

            #region 自动登录
            // Auto login calls the click handler directly with null sender and args, which is fine
            // because that handler never reads them. The return skips the rest of the load
            // handler.
            if (Helper.IsAutoLogin)
            {
                this.ClickLoginEvent(null, null);
                return;
            }
            #endregion
        }

        #endregion

        #region 登录事件

        /// <summary>
        /// 登录事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickLoginEvent(object sender, RoutedEventArgs e)
        {

            // Checks run in order: device id, user name, password, then the root account. The
            // first empty field shows its message and stops. Both empty-name and empty-password
            // use the same message key.
            var curDeviceId = cbDeviceID.Text;

            if (String.IsNullOrEmpty(curDeviceId))
            {
                var message = App.Resource("InputDeviceId_Login");
                var tilp = App.Resource("MessageTilp_Common");
                MessageBox.Show(message, tilp);
                return;
            }

            var curUserName = this.tbUserName.Text;
            if (String.IsNullOrEmpty(curUserName))
            {
                var message = App.Resource("Message8_Login");
                var tilp = App.Resource("MessageTilp_Common");
                MessageBox.Show(message, tilp);
                return;
            }

            var curPassword = this.pbPassword.Password;
            if (String.IsNullOrEmpty(curPassword))
            {
                var message = App.Resource("Message8_Login");
                var tilp = App.Resource("MessageTilp_Common");
                MessageBox.Show(message, tilp);
                return;
            }
            // Because empty names and passwords were rejected above, a missing AppSettings key
            // (null) can never match here. A match builds an admin user with fixed ids of 1, skips
            // the network login, and opens MainWindow on the UI thread.
            if ((curUserName == ConfigurationManager.AppSettings["RootUserName"]) && (curPassword == ConfigurationManager.AppSettings["RootPassword"]))
            {
                Helper.CurrentUser = new UserEntity()
                {
                    IsAdmin = true,
                    UserName = "admin",
                    Password = curPassword,
                    UserID = 1,
                    GRPID = 1
                };
                new MainWindow().Show();
                this.Close();
                return;
            }

            // The typed id is kept as IMEI unless Commons.getMaster returns a record with a
            // non-empty IMEI. In that case IMEI, intranet IP and port come from the record and are
            // also persisted through ChangeParameterValue.
            Helper.IMEI = curDeviceId;
            MasterEntity deviceMaster = Commons.getMaster(curDeviceId);
            if (deviceMaster != null && deviceMaster.IMEI != null && deviceMaster.IMEI.Length > 0)
            {
                Helper.IMEI = deviceMaster.IMEI;
                Helper.IntranetIP = deviceMaster.IntranetIP;
                Helper.IntranetPort = deviceMaster.IntranetPort;
                Helper.ChangeParameterValue(ParameterHelper.Parameters.IMEI, Helper.IMEI);
                Helper.ChangeParameterValue(ParameterHelper.Parameters.IntranetIP, Helper.IntranetIP);
                Helper.ChangeParameterValue(ParameterHelper.Parameters.IntranetPort, Helper.IntranetPort);
            }

            if (String.IsNullOrEmpty(Helper.IntranetIP) || Helper.IntranetIP.Split('.').Length != 4)
            {
                var message = App.Resource("InputDeviceId_Login");
                var tilp = App.Resource("MessageTilp_Common");
                MessageBox.Show(message, tilp);
                return;
            }

            // When passwords are not saved, the empty string is what gets persisted as
            // LastPassword, both in SQL here and through ChangeParameterValue after an ADMIN
            // reply.
            var savedPassword = Helper.IsSavePassword ? curPassword : String.Empty;

            #region 登录线程
            // Everything from here runs off the UI thread. Each failure branch shows its message
            // via the Dispatcher, calls ShowLoginGrid and returns, so the form is usable again.
            // LoginThread is kept so ClickCancelLoginEvent can abort it.
            LoginThread = new Thread(() =>
            {
                ShowLogingGrid();

                // Each value has its single quotes doubled because it is spliced directly into the
                // SQL text.
                var updateSql =
                                    String.Format(
                                        " Update Parameters Set ParaValue='{0}' Where ParaName='HostIP' ;",
                                        Helper.IntranetIP.Replace("'", "''"));

                var gateWayValue = String.Format(@"192.168.{0}.1", Helper.IntranetIP.Split('.')[2]);

                var gateWaySql = String.Format(" Update Parameters Set ParaValue='{0}' Where ParaName='HostDefaultGateway' ;", String.Format(@"192.168.{0}.1", Helper.IntranetIP.Split('.')[2]).Replace("'", "''"));
                var ftpSql = String.Format(
                                        " Update Parameters Set ParaValue='{0}' Where ParaName='FTP' ",
                                        Helper.IntranetIP.Replace("'", "''"));
                var lastPasswordSql =
                                   String.Format(
                                       " Update Parameters Set ParaValue='{0}' Where ParaName='LastPassword' ",
                                       savedPassword.Replace("'", "''"));


                // All four updates are passed in one call, and success is read from BoolValue.
                // HostIP and HostDefaultGateway in memory are updated only after this succeeds.
                var dbResult = DbHelper.ExecuteNonQuery(new List<string>()
                {
                    updateSql,
                    gateWaySql,
                    ftpSql,
                    lastPasswordSql
                });
                if (!dbResult.BoolValue)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(dbResult.ErrorMessage);
                    }));

                    Logs.LogWrite(dbResult.ErrorMessage);
                    ShowLoginGrid();
                    return;
                }

                Helper.HostIP = Helper.IntranetIP;
                Helper.HostDefaultGateway = gateWayValue;

                #region  初始化相关表的数据
                // sqlite_master lists the database's tables, so the count is 1 when LockUser
                // exists and 0 otherwise.
                var existTableSql =
                   @" select count(*) from sqlite_master where [type]='table' and [name]='LockUser' ";

                var existTableResult = DbHelper.GetScalarObject(existTableSql);
                if (!existTableResult.Result)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(existTableResult.ErrorMessage);
                    }));
                    Logs.LogWrite(existTableResult.ErrorMessage);
                    ShowLoginGrid();
                    return;
                }
                // A count of 0 creates LockUser with its column defaults. A failure to create it
                // ends the login attempt like the other database errors.
                var tableExist = Convert.ToInt32(existTableResult.ObjectValue);
                if (tableExist == 0)
                {
                    var addTableSql = @"Create table LockUser 
                                          (
                                            ID Integer Primary Key,
                                            LockDevID Integer, 
                                            Name Nvarchar(50), 
                                            FingerValuE Nvarchar(100), 
                                            ModeID Nvarchar(10) Default 0,
                                            AutoDisArm Nvarchar(10) Default 0,
                                            Enable Nvarchar(10) Default 1, 
                                            PushEvent Nvarchar(10) Default 1
                                          )";

                    var addTableResult = DbHelper.ExecuteNonQuery(addTableSql);
                    if (!addTableResult.Result)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(addTableResult.ErrorMessage);
                        }));
                        Logs.LogWrite(addTableResult.ErrorMessage);
                        ShowLoginGrid();
                        return;
                    }
                }
                #endregion


                // The password is sent as its MD5 value in the CHECK command. The request goes to
                // App.ParameterHelper's HostIP and HostPort.
                var requestByte = CommandHelper.accessCommand(1, curDeviceId, "CHECK", curUserName, Commons.MD5Encrypt(curPassword), 0);
                var responseResult = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, requestByte);

                if (!responseResult.Result)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(responseResult.ErrorMessage, App.Resource("MessageTilp_Common"));
                    }));
                    Logs.LogWrite(responseResult.ErrorMessage);
                    ShowLoginGrid();
                    return;
                }

                // The reply is split on '*'. At least eight fields are required so that index 7,
                // the status, exists; shorter replies get the generic failure message.
                var loginCheckResult = responseResult.StringValue.Split('*');

                if (loginCheckResult.Length <= 7)
                {
                    var message = App.Resource("Message10_Login");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(message);
                    }));
                    ShowLoginGrid();
                    return;
                }
                // The status is uppercased and stripped of '#', so "admin#" becomes "ADMIN".
                // ADMIN, PWDERR and NOUSER have their own branches, and any other value falls
                // through to the generic message at the end.
                var result = loginCheckResult[7].ToUpper().Replace("#", "");
                if (result == "ADMIN")
                {
                    try
                    {
                        // Device id, user name and saved password are persisted only for a
                        // successful ADMIN reply.
                        Helper.ChangeParameterValue(ParameterHelper.Parameters.IMEI, curDeviceId);
                        Helper.ChangeParameterValue(ParameterHelper.Parameters.LastUserName, curUserName);
                        Helper.ChangeParameterValue(ParameterHelper.Parameters.LastPassword, savedPassword);

                        UserEntity user = new UserEntity();
                        user.IsAdmin = true;
                        user.UserName = curUserName;
                        user.Password = curPassword;
                        // Fields 2 and 8 become UserID and GRPID. A missing or non-numeric field
                        // throws here and is caught below, where its message is shown and logged.
                        user.UserID = int.Parse(loginCheckResult[2]);
                        user.GRPID = int.Parse(loginCheckResult[8]);
                        Helper.CurrentUser = user;

                        Thread.Sleep(100);
                        // Opening MainWindow and closing this window must happen on the UI thread,
                        // so they go through the Dispatcher. Invoke blocks the worker until they
                        // finish.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            new MainWindow().Show();
                            this.Close();
                            return;
                        }));

                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(ex.Message);
                        }));
                        Logs.LogWrite(ex);
                    }
                    finally
                    {
                        // The finally block runs on every exit from the try, including success, so
                        // ShowLoginGrid is also called after this window has been closed.
                        ShowLoginGrid();
                    }

                    return;
                }


                if (result == "PWDERR")
                {
                    var message = App.Resource("Message1_Login");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(message);
                    }));
                    ShowLoginGrid();

                    return;
                }
                if (result == "NOUSER")
                {
                    var message = App.Resource("Message2_Login");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(message);
                    }));
                    ShowLoginGrid();

                    return;
                }

                {
                    var message = App.Resource("Message10_Login");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(message);
                    }));
                    ShowLoginGrid();
                }

            });
            // As a background thread, a login in progress does not keep the process alive when the
            // application exits.
            LoginThread.IsBackground = true;
            LoginThread.Start();
            #endregion
        }
        #endregion

        #region 取消登录事件
        /// <summary>
        /// 取消登录事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickCancelLoginEvent(object sender, RoutedEventArgs e)
        {
            // Cancelling does nothing until a login thread has been started. After an abort the
            // field is cleared and the form shown again.
            if (LoginThread == null)
                return;

            LoginThread.Abort();
            LoginThread = null;

            ShowLoginGrid();
        }

        #endregion

        #region 搜索设备
        /// <summary>
        /// The local Helper here is the window's DataContext cast to ParameterHelper, not the
        /// Helper property, and it is what SearchHost receives.
        /// </summary>
        private void ClickSearchEvent(object sender, RoutedEventArgs e)
        {
            ParameterHelper Helper = this.DataContext as ParameterHelper;
            SearchHost host = new SearchHost(Helper);
            host.ClickHost += (x, y) =>
            {
                // The chosen host's value is used as a device id. Blank values are ignored.
                string IMEI = x.ToString();
                if (!string.IsNullOrWhiteSpace(IMEI))
                {
                    if (!ArrDevice.ContainsValue(IMEI))
                    {
                        // A new id gets key Count, so it lands at the end. ItemsSource is set to
                        // null and back because a Dictionary raises no change notifications, and
                        // the combo box would not otherwise show the new entry.
                        ArrDevice.Add(ArrDevice.Count, IMEI);
                        cbDeviceID.ItemsSource = null;
                        cbDeviceID.ItemsSource = ArrDevice;
                        cbDeviceID.SelectedIndex = ArrDevice.Count - 1;
                    }
                    else
                    {
                        // A known id is located by value, and its key is used directly as the
                        // combo box index, which relies on keys matching positions.
                        var data = ArrDevice.Where(ss => ss.Value == IMEI).FirstOrDefault();
                        cbDeviceID.SelectedIndex = data.Key;
                    }
                }
            };
            // ShowDialog is modal, so ClickHost can fire while this handler is still waiting.
            host.ShowDialog();
        }
        #endregion

        #region 保存密码事件
        /// <summary>
        /// 保存密码事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SavaPasswordEvnet(object sender, RoutedEventArgs e)
        {
            // Without the storyboard the handler returns before persisting, so the IsSavePassword
            // setting is written only when the animation resource was found.
            if (CheckBoxStoryboard == null)
                return;
            CheckBoxStoryboard.Begin();
            // The flag is stored as its bool string, "True" or "False".
            ParameterTableHelper.UpdateParaValue("IsSavePassword", Helper.IsSavePassword.ToString());
        }
        #endregion

        #region 自动登录事件
        /// <summary>
        /// 自动登录事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoLoginEvent(object sender, RoutedEventArgs e)
        {
            if (AutoLoginStoryboard == null)
                return;

            AutoLoginStoryboard.Begin();
            // IsAutoLogin is persisted the same way; LoginLoadedEvent reads it on the next start.
            ParameterTableHelper.UpdateParaValue("IsAutoLogin", Helper.IsAutoLogin.ToString());
        }
        #endregion

        #region 关闭按钮事件
        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseAndMinEvenet(object sender, RoutedEventArgs e)
        {
            var source = e.Source as Button;
            if (source == null)
                return;

            // The button's Tag selects the action: "min" minimizes, "close" closes with an opacity
            // animation, and any other tag does nothing.
            var tag = source.Tag.ToString();
            if (tag == "min")
            {
                this.WindowState = WindowState.Minimized;
                return;
            }

            if (tag == "close")
            {
                App.ColseWindowForOpacityDoubleAnimation(this);
                return;
            }
        }
        #endregion

        #region 切换页面显示
        /// <summary>
        /// 显示登录界面
        /// </summary>
        private void ShowLoginGrid()
        {
            // Invoke marshals to the UI thread and waits, so the login thread can call this and
            // know the form is visible before it returns. Calling it from the UI thread also
            // works.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.contentGrid.Visibility = Visibility.Visible;
                this.loadGrid.Visibility = Visibility.Collapsed;
                LoadStoryboard.Stop();
            }));
        }

        /// <summary>
        /// 显示正在登录界面
        /// </summary>
        private void ShowLogingGrid()
        {
            // Hides the form, shows the loading grid and starts LoadStoryboard. The login thread
            // calls this first.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.contentGrid.Visibility = Visibility.Collapsed;
                this.loadGrid.Visibility = Visibility.Visible;
                LoadStoryboard.Begin();
            }));
        }

        #endregion

        #endregion


        #region ---------    属性    ----------
        /// <summary>
        /// 设备标识码
        /// </summary>
        private Dictionary<int, String> ArrDevice { get; set; }

        /// <summary>
        /// Shared ParameterHelper taken from the application resource "paramerterHelper". Login
        /// reads stored settings from it and writes device, address and last-login values back
        /// through it.
        /// </summary>
        private ParameterHelper Helper { get; set; }

        /// <summary>
        /// 公用功能
        /// </summary>
        private CommonHelper CommonHelper { get; set; }

        /// <summary>
        /// 选择框动画
        /// </summary>
        private Storyboard CheckBoxStoryboard { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        private Storyboard AutoLoginStoryboard { get; set; }

        /// <summary>
        /// 登录中动画
        /// </summary>
        private Storyboard LoadStoryboard { get; set; }

        /// <summary>
        /// 登录线程
        /// </summary>
        private Thread LoginThread { get; set; }

        #endregion

        public Login()
        {
            this.InitializeComponent();

            CommonHelper = CommonHelper.Create();
            ArrDevice = new Dictionary<int, string>();

            #region 加载动画
            // FindResource throws if a key is absent. A resource of another type leaves the
            // property null, and the two checkbox handlers then return early.
            CheckBoxStoryboard = this.FindResource("CheckBoxStoryboard") as Storyboard;
            AutoLoginStoryboard = this.FindResource("AutoLoginStoryboard") as Storyboard;
            LoadStoryboard = this.FindResource("LoadStoryboard") as Storyboard;
            #endregion

            #region 绑定数据

            Helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // Only the form grid and the save-options panel are bound to Helper, not the window
            // itself.
            this.contentGrid.DataContext = Helper;
            this.saveDataStackPanel.DataContext = Helper;

            // The window can be dragged by pressing the left mouse button anywhere on it.
            this.MouseLeftButtonDown += (x, y) =>
            {
                DragMove();
            };

            this.Helper.PropertyChanged += (o1, e1) =>
            {
                // PasswordBox.Password cannot be data-bound, so LastPassword changes are copied
                // into it by hand here.
                if (e1.PropertyName == "LastPassword")
                {
                    this.pbPassword.Password = this.Helper.LastPassword;
                    return;
                }

                // Any change to the network mode, intranet or outer-net address or port triggers a
                // Disconnect on CommonHelper.Create().
                if (e1.PropertyName == "NetMode" || e1.PropertyName == "IntranetIP" ||
                    e1.PropertyName == "IntranetPort" || e1.PropertyName == "OuterNetIP" ||
                    e1.PropertyName == "OuterNetPort")
                {
                    Commun.CommonHelper.Create().Disconnect();
                    return;
                }

            };
            #endregion

            // The login window is registered as App.CurrentMainWindow while it is open.
            App.CurrentMainWindow = this;
        }
    }
}
