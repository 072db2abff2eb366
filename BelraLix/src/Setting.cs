/*
 * Drives a modal WPF settings window that is bound to a shared ParameterHelper. On load it shows
 * or hides admin-only menu entries and builds skin thumbnails, and each button turns into a text
 * command sent to the device through CommonHelper.Create().SendAsync. Each command pairs a
 * generated string with a new Commun.SocketAsyncEventArgs whose Completed callback either shows
 * the error or parses the reply after stripping a fixed marker string and '#'. Save applies the
 * pending parameter group that matches the selected menu index. Database backup, restore,
 * initialisation and FTP transfer all start from a folder found by cutting segments off the
 * application base directory, and FTP transfer closes the SQLite connection around the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;
using Commun;
using System.Net.Mail;
using System.IO.Ports;
using System.IO;
using Microsoft.Win32;
using Data;
using System.Windows.Threading;
using System.Management;
using System.Data.SqlClient;
using System.Configuration;

namespace BelraLix
{
    /// <summary>
    /// Setting.xaml 的交互逻辑
    /// </summary>
    public partial class Setting : Window
    {
        #region Data

        /// <summary>
        /// Shared parameter object assigned by the public constructor and used as the DataContext.
        /// Nearly every handler reads or writes settings through it, so the window only works when
        /// created through the public constructor.
        /// </summary>
        private ParameterHelper _helper = null;

        /// <summary>
        /// Skin images found on load. GetImages fills this list before CreateImage turns each entry
        /// into a thumbnail.
        /// </summary>
        private List<IconImage> _imageList = new List<IconImage>();
        /// <summary>
        /// User shown in the detail panel. It is the selected list item, or a blank entity after
        /// Add, and submit and delete act on it.
        /// </summary>
        private UserEntity currentUserEntity = null;
        /// <summary>
        /// Picks AddUser or UpdateUser in btnSubmitUser_Click. Add sets it to true and Edit sets it
        /// to false, so the last of those two buttons clicked decides.
        /// </summary>
        private bool isAdd = false;

        #endregion Data
        #region Create

        private Setting()
        {
            InitializeComponent();
            txtAboutUS.Text = @"

            	";
            // The loading work waits for Loaded because it needs _helper, which the public
            // constructor assigns only after this chained constructor has returned.
            this.Loaded += new RoutedEventHandler(Setting_Loaded);
        }

        void Setting_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: GetImages must fill _imageList before CreateImage can build
            // thumbnails from it.
            GetImages();
            CreateImage();
            LoadAuthority();
            // Download is the default transfer direction each time the window opens.
            rbDowload.IsChecked = true;
        }


        /// <summary>
        /// Runs the private constructor first, so InitializeComponent and the Loaded hookup happen
        /// before the helper is stored.
        /// </summary>
        public Setting(ParameterHelper helper) :this()
        {
            _helper = helper;
            // Binding the whole window to the helper lets XAML bindings read and write its
            // parameters without code here.
            DataContext = _helper;
        }

        /// <summary>
        /// Shows menu items tagged "admin" only when the current user exists and is an admin. A
        /// null CurrentUser is treated like a non-admin. Untagged items keep whatever visibility
        /// the XAML gave them. The foreach cast requires every lbMenu entry to be a ListBoxItem, or
        /// an InvalidCastException is thrown during Loaded.
        /// </summary>
        private void LoadAuthority()
        {
            if (_helper.CurrentUser!=null&&_helper.CurrentUser.IsAdmin)
            {
                foreach (ListBoxItem item in lbMenu.Items)
                {
                    if (item.Tag != null && item.Tag.ToString() == "admin")
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                foreach (ListBoxItem item in lbMenu.Items)
                {
                    if (item.Tag != null && item.Tag.ToString() == "admin")
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Applies the current page's changes first. Setting DialogResult then closes the dialog
        /// and makes ShowDialog return true.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
            DialogResult = true;
        }

        /// <summary>
        /// Closes without saving, so ShowDialog returns false.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;

        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Applies the current page's changes but leaves the window open.
        /// </summary>
        private void UseButton_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }
        /// <summary>
        /// Maps the selected menu page to the change group passed to UseChange. For example, index
        /// 0 sends 2 and index 6 sends 8. Indices 2, 3, 5, 7 and 8 apply nothing here, and a
        /// SelectedIndex of -1 matches no case. Reordering lbMenu items would change which group
        /// each page applies.
        /// </summary>
        private void Save()
        {
            switch (lbMenu.SelectedIndex)
            {
                #region 网络参数
                case 0: //网络参数
                    _helper.UseChange(2);
                    break;
                #endregion
                #region 主机参数
                case 1: //主机参数
                    _helper.UseChange(3);
                    break;
                #endregion
                #region 配置文件
                case 2: //配置文件
                    break;
                #endregion
                #region 初始化数据
                case 3: //初始化数据
                    break;
                #endregion
                #region 页面设置
                case 4: //页面设置
                    _helper.UseChange(4);
                    break;
                #endregion
                #region 用户管理
                case 5: //用户管理
                    break;
                #endregion
                #region 监控界面设置
                case 6: //监控界面设置
                    _helper.UseChange(8);
                    break;
                #endregion
                #region 使用帮助
                case 7: // 使用帮助
                    break;
                #endregion
                #region 关于我们 
                case 8: // 关于我们
                    break;
                #endregion 
                #region 手机号码
                case 9:// 手机号码
                    _helper.UseChange(9);
                    break;
                #endregion
            }
        }


        #endregion


        #region 设备参数命令
        /// <summary>
        /// 获取设备IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetHost_Click(object sender, RoutedEventArgs e)
        {
            // Asks the device for its network settings. The reply is expected to hold four
            // colon-separated fields, which are stored as IP, subnet mask, default gateway and
            // port.
            string str = CommandHelper.GenerateGetIPString();
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();

            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
            {
                if (e1.Error != null)
                {
                    MessageBox.Show(e1.Error.Message);
                }
                else
                {
                    #region
                    // Newlines, the marker string and '#' are removed before splitting. For
                    // example, "a:b:c:9000#" gives the four parts a, b, c and 9000.
                    string[] list = e1.Data.ToString().Replace("\n", "")
                                .Replace("*EVLEBEX*", "")
                                .Replace("#", "")
                                .Split(':');
                    // Only a reply with exactly four fields is applied. Any other count leaves the
                    // helper unchanged, and a non-numeric fourth field makes int.Parse throw
                    // inside the callback.
                    if (list.Count() == 4)
                    {
                        _helper.HostIP = list[0];
                        _helper.HostSubnetMask = list[1];
                        _helper.HostDefaultGateway = list[2];
                        _helper.HostPort = int.Parse(list[3]);
                    }
                    #endregion
                }
            });
            CommonHelper.Create().SendAsync(str, saea);
        }
        /// <summary>
        ///  设置设备IP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSetHost_Click(object sender, RoutedEventArgs e)
        {
            string str = "";
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
            {
                if (e1.Error != null)
                {
                    MessageBox.Show(e1.Error.Message);
                }
                else
                {
                    MessageBox.Show(CommandHelper2.ReceiptMessageConverter(e1.Data.ToString()));
                }
            });
            CommonHelper.Create().SendAsync(str, saea);
        }


        private void BtnGetHostTime_Click(object sender, RoutedEventArgs e)
        {
            // The IMEI comes from the application-wide resource "paramerterHelper", not from
            // _helper. The as cast yields null if that resource is missing or of another type, and
            // reading para.IMEI would then throw.
            ParameterHelper para = System.Windows.Application.Current.Resources["paramerterHelper"] as ParameterHelper;

            // The request is addressed to the host equipment type, together with that IMEI.
            string str = CommandHelper.GenerateGetTIMEString((int)EquipmentType.Host, para.IMEI);
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
                {
                    if (e1.Error != null)
                    {
                        MessageBox.Show(e1.Error.Message);
                    }
                    else
                    {
                        #region

                        // The reply carries a date part and a time part separated by ':', each
                        // using '/' inside. For example, "a/b/c:d/e/f" becomes the date "a-b-c"
                        // and the time "d:e:f". A reply without a ':' has only one part, so
                        // reading index 1 throws.
                        string[] datetimecol = e1.Data.ToString().Replace("\n", "")
                                 .Replace("*EVLEBEX*", "")
                                 .Replace("#", "")
                                 .Split(':');

                        string datestr = datetimecol[0].Replace("/","-");
                        string timeStr = datetimecol[1].Replace("/", ":");
                        // The text boxes are written through the Dispatcher so that they are
                        // updated on the UI thread.
                        this.Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            tbServiceDate.Text = datestr;
                            tbServiceTime.Text = timeStr;
                        }));
                        #endregion
                    }
                });
            CommonHelper.Create().SendAsync(str, saea);
        }

        private void BtnSetHostTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both boxes are parsed with the current culture. The time of day from
                // tbServiceTime replaces the parsed date's own time, so a date plus "13:05:00"
                // gives that day at 13:05. A bad entry in either box goes to the catch and its
                // message is shown.
                DateTime timeDate = DateTime.Parse(tbServiceDate.Text);
                timeDate = timeDate.Date.Add(TimeSpan.Parse(tbServiceTime.Text));

                // The IMEI is read from the same application resource as in BtnGetHostTime_Click.
                ParameterHelper para = System.Windows.Application.Current.Resources["paramerterHelper"] as ParameterHelper;

                string str = CommandHelper.GenerateSetTIMEString((int)EquipmentType.Host, para.IMEI, timeDate);
                Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                saea.Completed +=
                    new SocketAsyncEventArgs.CompletedHander
                        ((e1) =>
                        {
                            if (e1.Error != null)
                            {
                                MessageBox.Show(e1.Error.Message);
                            }
                            else
                            {
                                MessageBox.Show(CommandHelper2.ReceiptMessageConverter(e1.Data.ToString()));
                            }
                        });
                CommonHelper.Create().SendAsync(str, saea);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Sends the reboot command. Only a failure is reported, and a successful reply produces no
        /// message.
        /// </summary>
        private void BtnReboot_Click(object sender, RoutedEventArgs e)
        {
            string str = CommandHelper.GenerateREBOOTString();
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
                    {
                        if (e1.Error != null)
                        {
                            MessageBox.Show(e1.Error.Message);
                        }
                        else
                        {

                        }
                    });
            CommonHelper.Create().SendAsync(str, saea);
        }
        /// <summary>
        /// Sends the reset command with the same handling as reboot: errors are shown and success
        /// is silent.
        /// </summary>
        private void BtnRESET_Click(object sender, RoutedEventArgs e)
        {
            string str = CommandHelper.GenerateResetString();
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
                    {
                        if (e1.Error != null)
                        {
                            MessageBox.Show(e1.Error.Message);
                        }
                        else
                        {

                        }
                    });
            CommonHelper.Create().SendAsync(str, saea);
        }
        #endregion

        #region 数据库操作
        /// <summary>
        /// One handler serves three buttons, told apart by comparing sender. All three start from a
        /// root two folders above the base directory. BaseDirectory ends with a backslash, so the
        /// first cut only drops that backslash, and the next two cuts remove the last two folder
        /// names. For example, "X:\p\q\r\" becomes "X:\p\q\r", then "X:\p\q", then "X:\p".
        /// </summary>
        private void BtnData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int indexOf = AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("\\");
                string newstr = AppDomain.CurrentDomain.BaseDirectory.Remove(indexOf);

                newstr = newstr.Remove(newstr.LastIndexOf("\\"));

                newstr = newstr.Remove(newstr.LastIndexOf("\\"));

                // The DataBaseBackupDir setting is appended to that root as plain text, so it
                // needs its own leading separator. A missing key makes ToString throw, and the
                // catch shows that message.
                string dir= System.Configuration.ConfigurationManager.AppSettings["DataBaseBackupDir"].ToString();
                // Backup runs at once without confirmation. Restore and initialise below both ask
                // for OK first because they replace the current data.
                if (sender.Equals(btnDataBackup))
                {
                    DataHelper.DatabaseBackup(newstr);
                    MessageBox.Show("备份数据成功!");
                }
                else if (sender.Equals(btnDataRestore))
                {
                    if (MessageBox.Show("还原将删除当前所有数据，你确定？", "警告", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        OpenFileDialog openFile = new OpenFileDialog();
                        openFile.InitialDirectory = newstr + dir;
                        openFile.Title = "选择恢复数据库文件";
                        openFile.Filter = "所有文件|*.*";

                        // ShowDialog returns true only when the user picks a file. Cancelling
                        // leaves the database untouched.
                        if (openFile.ShowDialog() == true)
                        {
                            DataHelper.DatabaseRestore(openFile.FileName, newstr);
                            MessageBox.Show("还原数据成功!");
                        }
                    }
                }
                else if (sender.Equals(btnDataIni))
                {
                    if (MessageBox.Show("初始化数据将删除当前所有数据，你确定？", "警告", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        DataHelper.DatabaseInitialize(newstr);
                        MessageBox.Show("初始化数据成功!");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion


        /// <summary>
        /// Scans only the top level of Commons.SkinFilePath. A missing folder makes GetFiles throw
        /// inside the Loaded handler.
        /// </summary>
        private void GetImages()
        {
            DirectoryInfo dir = new DirectoryInfo(Commons.SkinFilePath);
            FileInfo[] files = dir.GetFiles();

            foreach (FileInfo file in files)
            {
                // The extension is taken in lower case without its dot. For example, "a.b.PNG"
                // yields "png", and a name with no dot yields "" and is skipped.
                string ext = file.Extension.TrimStart('.').ToLowerInvariant();
                // Files other than png or jpg fall into the empty branch and are skipped.
                if (ext != "png" && ext != "jpg") { }
                else
                {
                    // Size is stored in kilobytes, so a 2048-byte file gives 2.0. The Uri joins
                    // the folder and the file name with '/'.
                    IconImage ii = new IconImage()
                    {
                        Name = file.Name,
                        Format = ext,
                        Uri = Commons.SkinFilePath + "/" + file.Name,
                        Size = (double)file.Length / 1024


                    };
                    _imageList.Add(ii);
                }
            }
        }


        /// <summary>
        /// Each image becomes a 60×120 Image inside a padded Border in wpSkin. The IconImage is
        /// kept in Tag so that the click handler can recover its path.
        /// </summary>
        private void CreateImage()
        {
            foreach (IconImage ii in _imageList)
            {
                Border b = new Border();
                b.Padding = new Thickness(2);
                b.Margin = new Thickness(5);

                // RelativeOrAbsolute accepts SkinFilePath whether it is given as a relative or an
                // absolute path.
                BitmapImage bmp = new BitmapImage(new Uri(ii.Uri, UriKind.RelativeOrAbsolute));

                Image img = new Image();
                img.MouseDown += new MouseButtonEventHandler(image_MouseDown);
                img.Width = 60;
                img.Height = 120;
                img.Source = bmp;
                img.Tag = ii;
                img.ToolTip = ii.Name;
                b.Child = img;

                wpSkin.Children.Add(b);
            }
        }

        /// <summary>
        /// Reads back the IconImage stored in Tag by CreateImage and keeps its Uri as the chosen
        /// skin in the helper.
        /// </summary>
        private void image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            _helper.SkinImg = (img.Tag as IconImage).Uri;
        }










        /// <summary>
        /// Binding the detail panel to the selection lets edit, submit and delete act on it. When
        /// nothing is selected the value is null, and submit and delete then do nothing.
        /// </summary>
        private void lvUser_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            currentUserEntity = lvUser.SelectedItem as UserEntity;
            brdUserContent.DataContext = currentUserEntity;
        }

        /// <summary>
        /// Fetches the user list from the device. The reply holds one "name:password:role" entry
        /// per line, with the marker string and '#' removed first.
        /// </summary>
        private void btnRefrshUser_Click(object sender, RoutedEventArgs e)
        {
            var message = CommandHelper.GetUserList();
            SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed += new SocketAsyncEventArgs.CompletedHander(
                (e1) =>
                {
                    try
                    {
                        if (saea.Error == null)
                        {
                            string str = saea.Data.ToString();
                            if (!string.IsNullOrEmpty(str))
                            {
                                var lines = str.Replace("*EVLEBEX*", "").Replace("#", "")
                                    .Split('\n').ToList();

                                var list = new List<UserEntity>();

                                // IDs are numbered 1, 2, 3 and so on, counting only the lines that
                                // were accepted. Skipped lines do not use up a number.
                                int i = 1;

                                foreach (var line in lines)
                                {
                                    if (string.IsNullOrEmpty(line))
                                    {
                                        continue;
                                    }
                                    var value = line.Replace("#", "").Split(':');
                                    // Lines without exactly three fields are ignored. The role
                                    // counts as admin when it equals "Admin" in any letter case
                                    // once ';' is removed, so "u1:p1:ADMIN;" gives IsAdmin true.
                                    if (value.Count() == 3)
                                    {
                                        UserEntity entity = new UserEntity();
                                        entity.ID = i;
                                        entity.UserName = value[0];
                                        entity.Password = value[1];
                                        entity.IsAdmin = string.Equals(value[2].Replace(";", ""), "Admin", StringComparison.OrdinalIgnoreCase);


                                        list.Add(entity);
                                        i++;
                                    }
                                }

                                // The new list is handed to the ListView on the UI thread.
                                // Ordering by ID keeps the order in which the lines arrived.
                                lvUser.Dispatcher.BeginInvoke(new ThreadStart(() =>
                                {
                                    lvUser.ItemsSource = list.OrderBy(f => f.ID);
                                }), null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message ?? "");
                    }
                });
            CommonHelper.Create().SendAsync(message, saea);
        }

        /// <summary>
        /// Starts a blank entity and unlocks the input fields. Nothing is sent to the device until
        /// submit.
        /// </summary>
        private void btnAddUser_Click(object sender, RoutedEventArgs e)
        {
            isAdd = true;
            currentUserEntity = new UserEntity();
            brdUserContent.DataContext = currentUserEntity;
            tbUserName.IsEnabled = true;
            tbPassword.IsEnabled = true;
            cbIsAdmin.IsEnabled = true;
        }

        /// <summary>
        /// Unlocks the fields for the entity currently shown. The entity itself is not replaced, so
        /// edits go straight into the selected list item through binding.
        /// </summary>
        private void btnEditUser_Click(object sender, RoutedEventArgs e)
        {
            isAdd = false;


            tbUserName.IsEnabled = true;
            tbPassword.IsEnabled = true;
            cbIsAdmin.IsEnabled = true;
        }

        /// <summary>
        /// Asks for confirmation with the user's name, then sends the delete command for that name.
        /// </summary>
        private void btnDeleteUser_Click(object sender, RoutedEventArgs e)
        {
            if (currentUserEntity != null)
            {
                if (MessageBox.Show(App.Resource("Setting_Delete1") + string.Format("[{0}]?", currentUserEntity.UserName),
                     "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    var message = CommandHelper.DeleteUser(currentUserEntity.UserName);
                    SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                    saea.Completed += new SocketAsyncEventArgs.CompletedHander(
                        (e1) =>
                        {
                            if (saea.Error == null)
                            {
                                var str = saea.Data.ToString();
                                MessageBox.Show(App.Resource("Setting_Delete2") + currentUserEntity.UserName + "," + CommandHelper2.ReceiptMessageConverter(str));

                                // Reloads the list after a successful delete. Passing nulls is
                                // harmless because the refresh handler ignores its arguments.
                                btnRefrshUser_Click(null, null);
                            }
                            else
                            {
                                MessageBox.Show(saea.Error.Message);
                            }
                        });
                    CommonHelper.Create().SendAsync(message, saea);
                }
            }
        }

        /// <summary>
        /// An empty user name stops the submit with a message. Otherwise isAdd decides whether an
        /// add or an update command is built from the entity's name, password and admin flag.
        /// </summary>
        private void btnSubmitUser_Click(object sender, RoutedEventArgs e)
        {
            if (currentUserEntity != null)
            {
                if (string.IsNullOrEmpty(currentUserEntity.UserName))
                {
                    MessageBox.Show(App.Resource("Setting_Delete3"));
                }
                else
                {
                    String message = String.Empty;
                    if (isAdd)
                    {
                        message = CommandHelper.AddUser(currentUserEntity.UserName,
                              currentUserEntity.Password, currentUserEntity.IsAdmin);
                    }
                    else
                    {
                        message = CommandHelper.UpdateUser(currentUserEntity.UserName,
                              currentUserEntity.Password, currentUserEntity.IsAdmin);

                    }
                    SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                    saea.Completed += new SocketAsyncEventArgs.CompletedHander(
                        (e1) =>
                        {
                            if (saea.Error == null)
                            {
                                var str = saea.Data.ToString();
                                // isAdd is read when the reply arrives, so it reflects the flag's
                                // value at that moment rather than at the time of sending.
                                MessageBox.Show(string.Format("{0} {1},{2}", isAdd ? App.Resource("Add") : App.Resource("Edit"), currentUserEntity.UserName, CommandHelper2.ReceiptMessageConverter(str)));
                                btnRefrshUser_Click(null, null);
                                // After a successful reply the fields are locked again on the UI
                                // thread until Add or Edit is pressed.
                                Dispatcher.Invoke(new ThreadStart(() =>
                                {
                                    tbUserName.IsEnabled = false;
                                    tbPassword.IsEnabled = false;
                                    cbIsAdmin.IsEnabled = false;
                                }));
                            }
                            else
                            {
                                MessageBox.Show(saea.Error.Message);
                            }
                        });
                    CommonHelper.Create().SendAsync(message, saea);
                }

            }
        }



        /// <summary>
        /// The transfer runs on a thread-pool thread started when the modal StatusBox loads, so the
        /// box stays up for the whole transfer. The finally block then re-enables the SQLite
        /// connection, checks the data version and closes the box through the Dispatcher.
        /// </summary>
        private void BtnExecUploadOrDownload_Click(object sender, RoutedEventArgs e)
        {
            // The radio states and the file name are read here on the UI thread because the worker
            // thread must not touch controls.
            bool isUplaod = rbUplaod.IsChecked ?? false;
            bool isDowLoad = rbDowload.IsChecked ?? false;

            string fileName = tbFTPFileName.Text;
            var statusBox = new StatusBox(App.Resource("DataSync"),App.Resource("DataSync1"));

            statusBox.Owner = this;
            statusBox.Loaded += (o1, e1) =>
            {
                 ThreadPool.QueueUserWorkItem(new WaitCallback
                                   ((stateInfo) =>
                                   {
                                       try
                            {
                                // The FTP helper uses the intranet IP and credentials held in
                                // _helper. The SQLite connection is then closed so that the
                                // database file is not held open during the transfer.
                                FtpHelper helper = new FtpHelper(_helper.IntranetIP, _helper.FtpUserName, _helper.FtpPassword);

                                ((SqliteHelper)DataHelper.GetDataHelper()).CloseConnection();

                                if (isUplaod)
                                {
                                    helper.Upload(fileName);
                                }
                                else if (isDowLoad)
                                {
                                    // The remote file to download is named by the DataBaseName
                                    // setting, and the returned stream is copied into a local file
                                    // the user picks.
                                    string dbName = ConfigurationManager.AppSettings["DataBaseName"].ToString();

                                    var stream = helper.Download(dbName);


                                    // Uses the same two-folders-up root as BtnData_Click, but
                                    // starts the dialog in the DataBaseDir setting.
                                    int indexOf = AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("\\");
                                    string newstr = AppDomain.CurrentDomain.BaseDirectory.Remove(indexOf);

                                    newstr = newstr.Remove(newstr.LastIndexOf("\\"));

                                    newstr = newstr.Remove(newstr.LastIndexOf("\\"));
                                    string dbDir = System.Configuration.ConfigurationManager.AppSettings["DataBaseDir"].ToString();

                                    SaveFileDialog saveOpenFile = new SaveFileDialog();
                                    saveOpenFile.Title = "Save File";
                                    saveOpenFile.InitialDirectory = newstr + dbDir;
                                    // The dialog needs the UI thread, so it is shown through the
                                    // dispatcher.
                                    if (Dispatcher.Invoke(new Func<bool?>(saveOpenFile.ShowDialog)) == true)
                                   {
                                    // FileMode.Create overwrites an existing file of the chosen
                                    // name. Cancelling the dialog skips the copy altogether.
                                    FileStream fs = new FileStream(saveOpenFile.FileName, FileMode.Create);

                                    // Copies in 2048-byte chunks until Read returns 0. A 5000-byte
                                    // stream is written as 2048, 2048 and 904 bytes.
                                    int len = 2048;
                                    byte[] buffer = new byte[len];
                                    int n = stream.Read(buffer, 0, len);
                                    while (n > 0)
                                    {
                                        fs.Write(buffer, 0, n);
                                        n = stream.Read(buffer, 0, len);
                                    }
                                    stream.Close();
                                    fs.Close();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                               
                                   MessageBox.Show(ex.Message);
                            } finally 
                                {
                                    ((SqliteHelper)DataHelper.GetDataHelper()).CanConnection = true;
                                     // Runs whether the transfer succeeded or failed, after the
                                     // connection has been allowed again.
                                     CheckDataVersion();
                                    Dispatcher.BeginInvoke(new ThreadStart(() =>
                                    {
                                        statusBox.Close();
                                    }));
                                }

                }));
            };
            // Blocks the settings window until the worker closes the status box.
            statusBox.ShowDialog();
        }

        // FTP相关操作

        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            // Derives the same root folder as the transfer code and puts the chosen file's full
            // path in tbFTPFileName, which the upload reads.
            int indexOf = AppDomain.CurrentDomain.BaseDirectory.LastIndexOf("\\");
            string newstr = AppDomain.CurrentDomain.BaseDirectory.Remove(indexOf);


            newstr = newstr.Remove(newstr.LastIndexOf("\\"));


            newstr = newstr.Remove(newstr.LastIndexOf("\\"));

            string dir= System.Configuration.ConfigurationManager.AppSettings["DataBaseDir"].ToString();
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.InitialDirectory = newstr + dir;
            openFile.Title = "Choose File";
            openFile.Filter = "All|*.*";
            if (openFile.ShowDialog() == true)
            {
                tbFTPFileName.Text = openFile.FileName;
            }
        }

        /// <summary>
        /// Hides the local-file picker, because a download needs no local file name.
        /// </summary>
        private void rbDowload_Checked(object sender, RoutedEventArgs e)
        {
            if (rbDowload.IsChecked ?? false)
            {
                spFTPFile.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows the local-file picker, because an upload sends the file named in tbFTPFileName.
        /// </summary>
        private void rbUplaod_Checked(object sender, RoutedEventArgs e)
        {
            if (rbUplaod.IsChecked ?? false)
            {
                spFTPFile.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sends the data-version request. On a successful reply it reads the DataVersion parameter
        /// from the database and shows the DetectorDetail_OK message. An error reply and any
        /// exception while sending both produce no message.
        /// </summary>
        private void CheckDataVersion()
        {
            try
            { 
                string message = CommandHelper.GenerateGetDataVersionString();
                Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                saea.Completed +=
                    new SocketAsyncEventArgs.CompletedHander
                        ((e1) =>
                        {
                            if (e1.Error != null)
                            {
                            }
                            else
                            {
                              
                                var v= _helper.GetParameterValueForDataBase(ParameterHelper.Parameters.DataVersion).ToString() ;

                               MessageBox.Show(App.Resource("DetectorDetail_OK"));
                            }
                        });
                CommonHelper.Create().SendAsync(message, saea);

                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 设备参数－设定分机编号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnChangeUserID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Accepts only 0 to 255 inclusive, so 255 passes and 256 is rejected. The value is
                // stored locally before it is sent to the device.
                if (_helper.UserID < 0 || _helper.UserID > 255)
                {
                    
                    MessageBox.Show(App.Resource("Setting_User1"));
                    return;
                }
                _helper.ChangeParameterValue(ParameterHelper.Parameters.UserID, _helper.UserID);

                string str = CommandHelper.GenerateSetUserIDString(_helper.UserID);
                Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                saea.Completed +=
                    new SocketAsyncEventArgs.CompletedHander
                        ((e1) =>
                        {
                            if (e1.Error != null)
                            {
                                MessageBox.Show(e1.Error.Message);
                            }
                            else
                            {
                                // The raw reply is turned into user text through MessageDic.
                                MessageBox.Show(MessageDic.GetMessage(e1.Data.ToString()));
                            }
                        });
                CommonHelper.Create().SendAsync(str, saea);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        ///设备参数－获取分机编号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnGetUserID_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string message = CommandHelper.GenerateGetUserIDString();
                Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                saea.Completed +=
                    new SocketAsyncEventArgs.CompletedHander
                        ((e1) =>
                        {
                            if (e1.Error != null)
                            {
                                MessageBox.Show(e1.Error.Message);
                            }
                            else
                            {
                                // The reply is stripped to a bare number, parsed into the helper
                                // and saved as the UserID parameter. A non-numeric reply makes
                                // int.Parse throw.
                                string v = e1.Data.ToString().Replace("*EVLEBEX*", "").Replace("#", "");
                                    _helper.UserID = int.Parse(v);
                                    _helper.ChangeParameterValue(ParameterHelper.Parameters.UserID, _helper.UserID);
                            }
                        });
                CommonHelper.Create().SendAsync(message, saea);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// 视频相关操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pbCam1Password_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Copies the password into the helper on every change, because PasswordBox.Password
            // cannot be data-bound in WPF.
            var pbox = sender as PasswordBox;
            _helper.Cam1userpasswd = pbox.Password;
        }

        
        private void BtnGetHostPort_Click(object sender, RoutedEventArgs e)
        {
            // Asks the device for its port. The reply is handled by the parse in the callback
            // below.
            string str = CommandHelper.GenerateGetPORTString();
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();

            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
                    {
                        if (e1.Error != null)
                        {
                            MessageBox.Show(e1.Error.Message);
                        }
                        else
                        {
                            // The reply is stripped of the frame marker and '#' to a bare number.
                            // An empty reply leaves the port unchanged. A non-numeric reply makes
                            // int.Parse throw.
                            if (e1.Data != null)
                                _helper.HostPort = int.Parse(e1.Data.ToString().Replace("*EVLEBEX*", "").Replace("#", ""));
                        }
                    });
            CommonHelper.Create().SendAsync(str, saea);
        }

        private void BtnSetHostPort_Click(object sender, RoutedEventArgs e)
        {
            string str = "";
            Commun.SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
            saea.Completed +=
                new SocketAsyncEventArgs.CompletedHander
                    ((e1) =>
                    {
                        if (e1.Error != null)
                        {
                            MessageBox.Show(e1.Error.Message);
                        }
                        else
                        {
                            MessageBox.Show(e1.Data.ToString());
                        }
                    });
            CommonHelper.Create().SendAsync(str, saea);
        }

        /// <summary>
        /// Closes the shared SQLite connection. CompleteFTP_Click sets CanConnection back to true,
        /// so the two bracket a transfer the same way BtnExecUploadOrDownload_Click does in code.
        /// </summary>
        private void btnStartFTP_Click(object sender, RoutedEventArgs e)
        {
            ((SqliteHelper)DataHelper.GetDataHelper()).CloseConnection();

        }

        /// <summary>
        /// Allows the SQLite connection again after a transfer started with btnStartFTP_Click.
        /// </summary>
        private void CompleteFTP_Click(object sender, RoutedEventArgs e)
        {
            ((SqliteHelper)DataHelper.GetDataHelper()).CanConnection = true;

        }
  
    }
}
