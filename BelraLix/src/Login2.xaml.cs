/*
 * Runs a login window that checks the typed user name and password and, on success, records the
 * current user on the shared ParameterHelper and opens MainWindow. The helper is fetched from
 * application resources when the window loads and becomes the DataContext that btnLogin_Click
 * reads back. A name matching the configured Login2 account is checked locally. Any other name is
 * sent as a command through CommonHelper while a modal LoginingWindow waits. The reply handler
 * changes controls through the Dispatcher and ignores the reply if the wait window was cancelled.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Commun;
using Data;
using System.Threading;
namespace BelraLix
{
    /// <summary>
    ///  Login2.xaml 的交互逻辑
    /// </summary>
    public partial class Login2 : Window
    {
        public Login2()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Login2_Loaded);
        }

        void Login2_Loaded(object sender, RoutedEventArgs e)
        {
            // If no ParameterHelper is registered under this resource key, the as-cast yields null
            // and the subscription on the next line throws.
            ParameterHelper helper = (Application.Current.Resources["paramerterHelper"] as ParameterHelper);
            helper.PropertyChanged += (o1, e1) =>
                {
                    // PasswordBox.Password cannot be data-bound, so a later change to LastPassword
                    // is copied into the box by hand.
                    if (e1.PropertyName == "LastPassword")
                    {
                        this.pbPassword.Password = helper.LastPassword;
                    }
                    else if (e1.PropertyName == "NetMode" || e1.PropertyName == "IntranetIP" || e1.PropertyName == "IntranetPort"
                        || e1.PropertyName == "OuterNetIP" || e1.PropertyName == "OuterNetPort")
                    {
                        // Disconnect CommonHelper
                        CommonHelper.Create().Disconnect();
                    }
                };
            // Fills the box once at load, because the handler above only reacts to later changes.
            pbPassword.Password = helper.LastPassword;
            // btnLogin_Click reads the helper back from DataContext, so it is null until this line
            // has run.
            this.DataContext = helper;
            // BeginInvoke queues the auto-login check to run after Loaded returns. The 100 ms
            // sleep then runs on the UI thread, and the window does not respond during it.
            this.Dispatcher.BeginInvoke(new ThreadStart(
               () =>
               {
                   Thread.Sleep(100);
                   // Auto-login calls the click handler directly with null arguments, which the
                   // handler never reads.
                   if (helper.IsAutoLogin)
                   {
                       // Begin Login
                       this.btnLogin_Click(null, null);

                   }
               }));
             
 
        }

        /// <summary>
        /// CommonHelper对象
        /// </summary>
        CommonHelper commonHelper = CommonHelper.Create();


        /// <summary>
        /// 登录按钮的单击事件
        /// 处理了 用户的登录的事件 和 线程
        /// 也就是从服务端读取指定用户名和密码的用户角色
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The server branch returns early when this is null, while the local branch assigns
            // CurrentUser without a check.
            ParameterHelper helper = this.DataContext as ParameterHelper;
            // The name is compared case-insensitively with the Login2UserName setting and the
            // password case-sensitively with Login2Password. A matching name with a different
            // password ends the click with no message and no server request.
            if (tbUserName.Text.Equals(
                ConfigurationManager.AppSettings["Login2UserName"], StringComparison.OrdinalIgnoreCase))
            {
                if (pbPassword.Password.Equals(
                    ConfigurationManager.AppSettings["Login2Password"], StringComparison.Ordinal))
                {
                    // CurrentUser is set before the welcome prompt, so it stays set even if Cancel
                    // is chosen and this window stays open.
                    helper.CurrentUser = new UserEntity()
                    {
                         IsAdmin = true,
                          UserName = tbUserName.Text,
                           Password = pbPassword.Password
                    };

                    // Only OK opens MainWindow and closes this window.
                    if (MessageBoxResult.OK ==
                        MessageBox.Show(App.Resource("login2_Welcome"),
                        "", MessageBoxButton.OKCancel))
                    {
                        (new MainWindow()).Show();
                        this.Close();
                    }
                }
            }
            else
            {
                if (helper == null)
                {
                    return;
                }

                // Owner together with CenterOwner centres the wait window over this one.
                LoginingWindow logining = new LoginingWindow();
                logining.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                logining.Owner = this;
                
                
                string cmd = CommandHelper.CheckPassword(
                   tbUserName.Text, pbPassword.Password);

                SocketAsyncEventArgs args = new SocketAsyncEventArgs();
 

                // Runs when the request completes. An earlier Cancel in the wait window makes it
                // skip the reply entirely.
                args.Completed += (e1) =>
                {
                    if (logining.IsCanceled)
                    {
                        return;
                    }
                    // Hiding goes through the Dispatcher because the wait window belongs to the UI
                    // thread.
                    this.Dispatcher.Invoke(new ThreadStart(() =>
                         {
                             logining.Hide();
                             
                         }));
                    if (args.Error != null)
                    {
                        MessageBox.Show(args.Error.Message);
                    }
                    else
                    {
                        // The raw reply is mapped to a message text, and that text is compared
                        // with localized resource strings to pick the outcome.
                        string result = CommandHelper2.ReceiptMessageConverter(args.Data.ToString());

                        // MessageDic7 and MessageDic11 both log the user in. They differ only in
                        // IsAdmin, which is true for the first and false for the second.
                        if (result.Equals(App.Resource("MessageDic7"),StringComparison.OrdinalIgnoreCase))
                        {
                            this.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    helper.CurrentUser = new UserEntity()
                                        {
                                            IsAdmin = true,
                                            UserName = this.tbUserName.Text,
                                            Password = this.pbPassword.Password
                                        };
                                    // IsChecked is nullable. Only true stores the typed password,
                                    // and null or false stores an empty string, so no password is
                                    // prefilled next time.
                                    if (cbIsSavePassword.IsChecked != null && (bool)cbIsSavePassword.IsChecked)
                                    {
                                        helper.ChangeParameterValue(ParameterHelper.Parameters.LastPassword, pbPassword.Password);
                                    }
                                    else
                                    {
                                        helper.ChangeParameterValue(ParameterHelper.Parameters.LastPassword, "");
                                    }
                                    // These UseChange calls run after the password is stored and
                                    // before MainWindow opens.
                                    helper.UseChange(1);
                                    helper.UseChange(2);
                                    helper.UseChange(6);
                                    new MainWindow().Show();
                                    // Closing the wait window ends the modal ShowDialog that
                                    // btnLogin_Click is blocked in.
                                    this.Close();
                                    logining.Close();
                                }));
                            
                        }
                        else if (result.Equals(App.Resource("MessageDic11"),StringComparison.OrdinalIgnoreCase))
                        {
                            this.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    helper.CurrentUser = new UserEntity()
                                        {
                                            IsAdmin = false,
                                            UserName = this.tbUserName.Text,
                                            Password = this.pbPassword.Password
                                        };
                                    if (cbIsSavePassword.IsChecked != null && (bool)cbIsSavePassword.IsChecked)
                                    {
                                        helper.ChangeParameterValue(ParameterHelper.Parameters.LastPassword, pbPassword.Password);
                                    }
                                    else
                                    {
                                        helper.ChangeParameterValue(ParameterHelper.Parameters.LastPassword, "");
                                    }
                                    helper.UseChange(1);
                                    helper.UseChange(2);
                                    helper.UseChange(6);
                                    new MainWindow().Show();
                                    this.Close();
                                    logining.Close();
                                }));
                        }
                        else
                        {
                            // Any other reply text is shown as it is and only the wait window
                            // closes, so the user can edit the fields and try again.
                            this.Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    MessageBox.Show(result);
                                    logining.Close();
                                }));
                        }
                    }

                };

                // Reception is started before the command is sent on args. ShowDialog then blocks
                // here until a reply path or the Cancel button closes the wait window.
                commonHelper.StartRevice();
                commonHelper.SendAsync(cmd, args); // 发送登陆请求
                logining.ShowDialog();
            }
             
        }

        /// <summary>
        /// 鼠标可以拖动窗体
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which holds inside this
            // MouseLeftButtonDown handler.
            this.DragMove();
        }

        /// <summary>
        /// 关闭按钮的单击事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
