/*
 * A WPF user control that runs one of four database-file tasks on a background thread: sending the
 * local database file to an FTP server, replacing it with the server copy, copying it into a
 * timestamped local backup folder, or saving the server copy into a timestamped backup folder. A
 * toolbar click picks the task, stores its unstarted thread in _curThread, asks for confirmation,
 * disables the buttons and starts the open-border storyboard, whose Completed handler starts the
 * load animation and then the thread. Worker threads reach the UI only through the
 * Dispatcher.Invoke helpers. Each worker's finally calls OpenConverGrid to show the result dialog,
 * and clicking that dialog hides it and re-enables the buttons.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Configuration;
using Data;

namespace BelraLix
{
    /// <summary>
    /// DatabaseSynControl.xaml 的交互逻辑
    /// </summary>
    public partial class DatabaseSynControl : UserControl
    {
        #region Fields
        /// <summary>
        /// Taken from the application resources and supplies the FTP host and credentials;
        /// ClickToolBarEvent refuses to start a task while it is null.
        /// </summary>
        ParameterHelper paramerterHelper;
        /// <summary>
        /// 加载数据库文件数据
        /// </summary>
        private Storyboard _loadStoryboard;
        /// <summary>
        /// 显示加载数据进度条
        /// </summary>
        private Storyboard _openBorderStoryboard;

        /// <summary>
        /// Its Completed handler collapses both the dialog border and the overlay grid, so the
        /// panel vanishes only after the closing animation ends.
        /// </summary>
        private Storyboard _closeBorderStoryboard;
        /// <summary>
        /// 取消备份，下载，上传数据库
        /// </summary>
        private Storyboard _cancelStoryboard;
        /// <summary>
        /// 对话窗口
        /// </summary>
        private Storyboard _openConverGridStoryboard;
        /// <summary>
        /// 单击按钮
        /// </summary>
        DoubleAnimation _clickButtonAnimation;
        /// <summary>
        /// 当前线程
        /// </summary>
        private Thread _curThread;
        /// <summary>
        /// Width of myBorder that stands for 100%. Every progress width is a fraction times this
        /// value, so 0.3 gives 150 with the default of 500.
        /// </summary>
        double _maxProgress;

        /// <summary>
        /// 数据库所在路径
        /// </summary>
        private string _dataFilePath;

        /// <summary>
        /// Used as the remote file name for download and server backup, and as the copy's name
        /// inside backup folders. Upload names the remote file after the last segment of
        /// _dataFilePath instead.
        /// </summary>
        private string _dataFileName;
        #endregion

        #region Properties
        /// <summary>
        /// 记录当前点击的按钮
        /// </summary>
        private Button _curClickButton = null;
        #endregion

        #region  Ctor
        public DatabaseSynControl()
        {
            InitializeComponent();
            // With "as", a missing or differently typed resource leaves the field null rather than
            // throwing.
            this.paramerterHelper = App.Current.Resources["paramerterHelper"] as ParameterHelper;
            // FindResource throws when a key is absent, so the control needs all of these
            // storyboard keys in its resources.
            this._loadStoryboard = FindResource("LoadStoryboard") as Storyboard;
            this._openBorderStoryboard = FindResource("OpenBorderStoryboard") as Storyboard;
            this._closeBorderStoryboard = FindResource("CloseBorderStoryboard") as Storyboard;
            this._cancelStoryboard = FindResource("CancelStoryboard") as Storyboard;
            this._openConverGridStoryboard = FindResource("OpenConverGridStoryboard") as Storyboard;
            this._clickButtonAnimation = FindResource("ClickButtonAnimation") as DoubleAnimation;
            // The bar starts empty; it is reset to 0 again before each task.
            this.myBorder.Width = 0;
            this._maxProgress = 500;
            var myborderWidth = FindResource("MyBorderWidth");
            if (myborderWidth != null)
            {
                // The resource value becomes the full bar width, so a MyBorderWidth of 400 makes
                // 100% mean a width of 400.
                this._maxProgress = Convert.ToDouble(myborderWidth);
            }
            // The configured path is appended to BaseDirectory by plain concatenation, so it must
            // be relative, for example "db\\zjdata".
            var dataFilePath = ConfigurationManager.AppSettings["DataBasePath"];
            if (string.IsNullOrEmpty(dataFilePath))
                this._dataFilePath = AppDomain.CurrentDomain.BaseDirectory + "db\\zjdata";
            else this._dataFilePath = AppDomain.CurrentDomain.BaseDirectory + dataFilePath;
            // A missing or empty setting falls back to "zjdata".
            var dataFileName = ConfigurationManager.AppSettings["DataBaseFileName"];
            if (string.IsNullOrEmpty(dataFileName))
                this._dataFileName = "zjdata";
            else this._dataFileName = dataFileName;
            //隐藏对话窗口
            this.contenBorder.Visibility = Visibility.Collapsed;
            this.converGrid.Visibility = Visibility.Collapsed;
            // The worker starts only after the progress panel has finished opening, so its first
            // updates land on a visible bar. If cancel cleared _curThread during the animation,
            // nothing is started.
            this._openBorderStoryboard.Completed += (x, y) =>
            {
                if (this._curThread == null)
                    return;
                if (this._loadStoryboard != null)
                    this._loadStoryboard.Begin();
                this._curThread.Start();
            };
            // Hides the panel after the closing animation ends; ClickConverGridEvnet hides it
            // directly when the storyboard is null.
            this._closeBorderStoryboard.Completed += (x, y) =>
            {
                this.contenBorder.Visibility = Visibility.Collapsed;
                this.converGrid.Visibility = Visibility.Collapsed;
            };
        }
        #endregion

        #region Events
        /// <summary>
        /// 单击工具条按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickToolBarEvent(object sender, RoutedEventArgs e)
        {
            // e.Source is used instead of sender, so the handler can sit on a container and catch
            // clicks routed up from its buttons.
            var button = e.Source as Button;
            if (button == null)
                return;
            this._curClickButton = button;
            var message = string.Empty;
            var errorMessage = string.Empty;
            var curName = button.Name;
            // The button is chosen by its Name. A name matching none of the four branches leaves
            // both messages empty and keeps whatever thread _curThread already held.
            if (curName == "upDataBtn")
            {
                message = "是否上传数据";
                errorMessage = "上传数据,发生错误.";
                // The size texts are shown for upload and download and collapsed for the two
                // backups.
                this.fileSizeMessageTextBlock.Visibility = Visibility.Visible;
                this.fileSizeTextBlock.Visibility = Visibility.Visible;
                // A background thread does not keep the process alive when the application exits.
                this._curThread = new Thread(UpLoadData)
                {
                    IsBackground = true
                };
            }
            else if (curName == "downDataBtn")
            {
                message = "是否下载数据";
                errorMessage = "下载数据,发生错误.";
                this.fileSizeMessageTextBlock.Visibility = Visibility.Visible;
                this.fileSizeTextBlock.Visibility = Visibility.Visible;
                this._curThread = new Thread(DownLoadData)
                {
                    IsBackground = true
                };
            }
            else if (curName == "localBackupBtn")
            {
                message = "是否备份本地数据";
                errorMessage = "备份本地数据,发生错误.";
                this.fileSizeMessageTextBlock.Visibility = Visibility.Collapsed;
                this.fileSizeTextBlock.Visibility = Visibility.Collapsed;
                this._curThread = new Thread(LocalBackupData)
                {
                    IsBackground = true
                };
            }
            else if (curName == "serviceBackupBtn")
            {
                message = "是否备份服务器数据";
                errorMessage = "备份服务器数据,发生错误.";
                this.fileSizeMessageTextBlock.Visibility = Visibility.Collapsed;
                this.fileSizeTextBlock.Visibility = Visibility.Collapsed;
                this._curThread = new Thread(ServiceBackupData)
                {
                    IsBackground = true
                };
            }
            // No is the default answer. Choosing it returns before anything visible changes, but
            // _curThread already holds the new unstarted thread.
            var result = MessageBox.Show(message, App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            if (result == MessageBoxResult.No)
                return;
            if (this.paramerterHelper == null)
            {
                Commun.Logs.LogWrite("获取paramerterHelper参数为空.");
                this.ShowMessage(errorMessage);
                return;
            }
            // Clears the bar and texts left over from the previous task before the panel opens.
            this.myBorder.Width = 0;
            this.fileSizeTextBlock.Text = string.Empty;
            this.progressTextBlock.Text = string.Empty;
            this.contenBorder.Visibility = Visibility.Visible;
            // The clicked button grows from height 0 to its current height. The animation keeps
            // holding the value until ClickConverGridEvnet clears it.
            this._clickButtonAnimation.From = 0;
            this._clickButtonAnimation.To = button.Height;
            button.BeginAnimation(Button.HeightProperty, this._clickButtonAnimation);
            //禁用按钮
            IsEnabledButton(false);
            // When this storyboard completes, the handler set up in the constructor starts
            // _curThread.
            this._openBorderStoryboard.Begin();
            return;
        }
        /// <summary>
        /// 单击对话窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickConverGridEvnet(object sender, MouseButtonEventArgs e)
        {
            // The closing storyboard's Completed handler does the collapsing. Without that
            // storyboard, both elements are hidden at once.
            if (this._closeBorderStoryboard != null)
            {
                this._closeBorderStoryboard.Begin();
            }
            else
            {
                this.contenBorder.Visibility = Visibility.Collapsed;
                this.converGrid.Visibility = Visibility.Collapsed;
            }
            //启用按钮
            IsEnabledButton(true);
            // Passing null removes the click animation, so the button goes back to its own Height.
            this._curClickButton.BeginAnimation(Button.HeightProperty, null);
        }
        /// <summary>
        /// 单击取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickCancelEvent(object sender, MouseButtonEventArgs e)
        {
            if (this._curThread != null)
            {
                // Abort raises a ThreadAbortException inside the worker. Its catch and finally
                // still run, so the worker logs the abort and shows the dialog as well.
                this._curThread.Abort();
                this._curThread = null;
                this.ShowMessage("取消当前任务......");
            }
        }

        /// <summary>
        /// 上传数据
        /// </summary>
        private void UpLoadData()
        {
            try
            {
                #region
                ///关闭当前连接
                var sqliteHelper = Data.DataHelper.GetDataHelper() as Data.SqliteHelper;
                // The app's SQLite connection is closed before the file is touched. OpenConverGrid
                // sets CanConnection back to true when the task ends.
                if (sqliteHelper != null)
                    sqliteHelper.CloseConnection();
                var fileInfo = new FileInfo(this._dataFilePath);
                SetFileSizeMb(fileInfo.Length);
                string serviceFileName = string.Format("ftp://{0}/{1}", this.paramerterHelper.IntranetIP, fileInfo.Name);
                var ftpWebRequest = (FtpWebRequest)FtpWebRequest.Create(new Uri(serviceFileName));
                ftpWebRequest.Credentials = new NetworkCredential(paramerterHelper.FtpUserName, paramerterHelper.FtpPassword);
                ftpWebRequest.KeepAlive = false;
                ftpWebRequest.Method = "STOR";
                // The 5000 ms timeout bounds the wait for GetRequestStream.
                ftpWebRequest.Timeout = 5000;
                ftpWebRequest.ContentLength = fileInfo.Length;

                // The file is sent in 512-byte chunks, and progress is pushed after every chunk.
                // Dispatcher.Invoke is synchronous, so each chunk waits for the UI update.
                int bufferSize = 512;
                byte[] buffer = new Byte[bufferSize];//每次读取的字符数
                var requestStream = ftpWebRequest.GetRequestStream();//返回写入数据流
                //打开本地文件
                var fileStream = fileInfo.OpenRead();
                int contentLength = fileStream.Read(buffer, 0, bufferSize);
                long totalSize = 0;
                double progressValue = 0, percentageValue = 0;
                while (contentLength != 0)  //在读取文件的数据长度不为0时进行循环
                {
                    requestStream.Write(buffer, 0, contentLength);  //将buffer中的数据写入FTP写入数据流中
                    totalSize += contentLength;
                    // The upload fills only 90% of the bar, leaving room for the device step. With
                    // a 2,048,000-byte file, after 1,024,000 bytes percentageValue is 0.5, so the
                    // text reads 45.00% and the width is 0.5 × 500 × 0.9 = 225.
                    percentageValue = totalSize / (fileInfo.Length * 1.00);
                    progressValue = percentageValue * this._maxProgress;
                    this.ShowProgress(string.Format("{0:F}%", percentageValue * 100 * 0.9), progressValue * 0.9);
                    contentLength = fileStream.Read(buffer, 0, bufferSize);
                }
                // Closing the request stream ends the transfer and waits for the server to commit
                // the file, so the device is told to take the data only after that.
                requestStream.Close();
                // The local file is released only after the request stream has been closed.
                fileStream.Close();
                //提示成功消息
                var successMessage = "上传数据成功";
                var errorMessage = "上传数据成功,但是响应设备失败。";
                // Asks the device at HostIP/HostPort to take the uploaded data. The reply counts
                // as success only if the call succeeded and its string equals the expected
                // response code.
                var responseResutl = Commun.TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, DeviceOrderCode.UpLoadDataRequestCode());
                // After a full loop percentageValue is 1.0, so this shows 95.00% and 0.95 of the
                // bar. For an empty file the loop never ran and this stays at 0.
                this.ShowProgress(string.Format("{0:F}%", percentageValue * 100 * 0.95), progressValue * 0.95);
                // Both outcomes go through ShowSuccessMessage, so the bar reaches 100% either way;
                // only the message text differs.
                if (responseResutl.Result && responseResutl.StringValue == DeviceOrderCode.UpLoadDataResponseCode())
                {
                    ShowSuccessMessage(successMessage);
                }
                else
                {
                    ShowSuccessMessage(errorMessage);
                }
                Thread.Sleep(100);
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure in the FTP transfer, the file access or the device request is logged
                // and its text shown. The finally block still opens the dialog after this return.
                Commun.Logs.LogWrite(ex);
                this.ShowMessage(ex.Message);
                return;
            }
            finally
            {
                this.OpenConverGrid();
            }
        }
        /// <summary>
        /// 下载数据
        /// </summary>
        private void DownLoadData()
        {
            try
            {
                var sqliteHelper = Data.DataHelper.GetDataHelper() as Data.SqliteHelper;
                if (sqliteHelper != null)
                    sqliteHelper.CloseConnection();
                #region
                // Unlike upload, the remote name comes from _dataFileName and not from the local
                // path.
                string serviceFileName = string.Format("ftp://{0}/{1}", paramerterHelper.IntranetIP, this._dataFileName);
                FtpWebRequest ftpWebRequest = (FtpWebRequest)FtpWebRequest.Create(new Uri(serviceFileName));
                ftpWebRequest.Credentials = new NetworkCredential(paramerterHelper.FtpUserName, paramerterHelper.FtpPassword);
                ftpWebRequest.Method = "RETR";
                ftpWebRequest.Timeout = 5000;
                // GetResponse throws on an FTP error, and the catch below reports it before the
                // local file is opened.
                FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                // The local database file is emptied only once the server has answered.
                FileStream fileStream = new FileStream(this._dataFilePath, FileMode.Create);
                // The size display and the percentage both rely on the ContentLength the server
                // reports.
                SetFileSizeMb(ftpWebResponse.ContentLength);
                int bufferSize = 512;
                Byte[] buffer = new Byte[bufferSize];
                Stream stream = ftpWebResponse.GetResponseStream();//返回读取数据流
                int contentLength = stream.Read(buffer, 0, bufferSize);
                long totalSize = 0;
                double progressValue = 0, percentageValue = 0;
                while (contentLength > 0)
                {
                    fileStream.Write(buffer, 0, contentLength); //将buffer中的数据写入FileStream中
                    totalSize += contentLength;
                    // For example, after 1,048,576 of 4,194,304 bytes this gives 0.25, shown as
                    // 25.00% with a bar width of 125 at the default 500.
                    percentageValue = totalSize / (ftpWebResponse.ContentLength * 1.00);
                    progressValue = percentageValue * this._maxProgress;
                    this.ShowProgress(string.Format("{0:F}%", percentageValue * 100), progressValue);
                    contentLength = stream.Read(buffer, 0, bufferSize);
                }
                #endregion
                // The streams are closed before the restart, so the new file is complete on disk
                // when the next instance opens it.
                stream.Close();
                fileStream.Close();
                ftpWebResponse.Close();
                ShowSuccessMessage("下载数据成功");
                // Invoke is synchronous, so the restart waits until the user dismisses this
                // message box.
                this.Dispatcher.Invoke(new Action(() =>
                {
                 MessageBox.Show("下载数据成功，需要客户端系统.");
                }));
                // Windows Forms Application.Restart starts a new instance of the executable. The
                // current main window is then closed through the app's fade-out helper.
                System.Windows.Forms.Application.Restart();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    App.ColseWindowForOpacityDoubleAnimation(App.CurrentMainWindow);
                }));
            }
            catch (Exception ex)
            {
                // Failures before the file is opened leave the old database untouched. Failures
                // after that leave a partly written file.
                Commun.Logs.LogWrite(ex);
                this.ShowMessage(ex.Message);
            }
            finally
            {
                this.OpenConverGrid();
            }
        }
        /// <summary>
        /// 备份本地数据
        /// </summary>
        private void LocalBackupData()
        {
            try
            {
                var sqliteHelper = Data.DataHelper.GetDataHelper() as Data.SqliteHelper;
                if (sqliteHelper != null)
                    sqliteHelper.CloseConnection();
                // Backups go to a fixed folder under BaseDirectory, whatever DataBasePath is
                // configured to.
                string localBackupFilePath = AppDomain.CurrentDomain.BaseDirectory + "db\\LocalBackup";
                bool isExists = Directory.Exists(localBackupFilePath);
                if (!isExists) Directory.CreateDirectory(localBackupFilePath);
                // A local copy has no byte count to report, so the bar jumps through fixed steps:
                // 30%, 70%, then 100% from ShowSuccessMessage. The sleeps keep each step visible
                // briefly.
                this.ShowProgress("30%", this._maxProgress * 0.3);
                Thread.Sleep(100);
                var date = DateTime.Now;
                // The folder name has one-second resolution, so two backups within the same second
                // map to the same folder.
                string folderName = string.Format("{0}年{1}月{2}日{3}点{4}分{5}秒", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
                string folderFilePath = string.Format("{0}\\{1}", localBackupFilePath, folderName);
                isExists = Directory.Exists(folderFilePath);
                // Directory.Delete without the recursive flag only removes an empty folder. A
                // non-empty one raises an IOException, which the catch reports.
                if (isExists) Directory.Delete(folderFilePath);
                Directory.CreateDirectory(folderFilePath);
                this.ShowProgress("70%", this._maxProgress * 0.7);
                Thread.Sleep(100);
                string oldFilePath = this._dataFilePath;
                string newFilePath = string.Format("{0}\\{1}", folderFilePath, this._dataFileName);
                // Overwrite is true; the target folder was just created, so normally there is
                // nothing to overwrite.
                File.Copy(oldFilePath, newFilePath, true);
                //文件已经创建完毕，提示消息
                ShowSuccessMessage("备份本地数据成功");
                Thread.Sleep(100);
            }
            catch (Exception ex)
            {
                // The error text replaces the dialog message, and OpenConverGrid still shows the
                // dialog.
                Commun.Logs.LogWrite(ex);
                this.ShowMessage(ex.Message);
            }
            finally
            {
                this.OpenConverGrid();
            }
        }
        /// <summary>
        /// 备份服务器数据
        /// </summary>
        private void ServiceBackupData()
        {
            try
            {
                var sqliteHelper = Data.DataHelper.GetDataHelper() as Data.SqliteHelper;
                if (sqliteHelper != null)
                    sqliteHelper.CloseConnection();
                // Server backups use their own fixed folder beside the local backups, built the
                // same way with a one-second timestamp subfolder.
                string serviceBackupFilePath = AppDomain.CurrentDomain.BaseDirectory + "db\\ServicelBackup";
                bool isExists = Directory.Exists(serviceBackupFilePath);
                if (!isExists) Directory.CreateDirectory(serviceBackupFilePath);
                var date = DateTime.Now;
                string folderName = string.Format("{0}年{1}月{2}日{3}点{4}分{5}秒", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
                string folderFilePath = string.Format("{0}\\{1}", serviceBackupFilePath, folderName);
                isExists = Directory.Exists(folderFilePath);
                if (isExists) Directory.Delete(folderFilePath);
                Directory.CreateDirectory(folderFilePath);
                string localFilePath = string.Format("{0}\\{1}", folderFilePath, this._dataFileName);
                string serviceFilePath = string.Format("ftp://{0}/{1}", paramerterHelper.IntranetIP, this._dataFileName);
                FtpWebRequest ftpWebRequest = (FtpWebRequest)FtpWebRequest.Create(new Uri(serviceFilePath));
                ftpWebRequest.Credentials = new NetworkCredential(paramerterHelper.FtpUserName, paramerterHelper.FtpPassword);
                // No Timeout is set here, so this download waits as long as FtpWebRequest's
                // default allows.
                ftpWebRequest.Method = "RETR";
                FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                SetFileSizeMb(ftpWebResponse.ContentLength);
                int bufferSize = 512;
                Byte[] buffer = new Byte[bufferSize];
                // CreateNew throws if the file already exists. The folder was recreated just
                // above, so it is expected to be empty.
                FileStream localFileStream = new FileStream(localFilePath, FileMode.CreateNew);
                Stream serviceStream = ftpWebResponse.GetResponseStream();//返回读取数据流
                int contentLength = serviceStream.Read(buffer, 0, bufferSize);
                long totalSize = 0;
                double progressValue = 0, percentageValue = 0;
                while (contentLength > 0)
                {
                    localFileStream.Write(buffer, 0, contentLength); //将buffer中的数据写入FileStream中
                    totalSize += contentLength;
                    percentageValue = totalSize / (ftpWebResponse.ContentLength * 1.00);
                    progressValue = percentageValue * this._maxProgress;
                    // The bar tracks the bytes received against ContentLength, the same way as
                    // DownLoadData.
                    this.ShowProgress(string.Format("{0:F}%", percentageValue * 100), progressValue);
                    contentLength = serviceStream.Read(buffer, 0, bufferSize);
                }
                //文件已经创建完毕，提示消息
                ShowSuccessMessage("备份服务器数据成功");
                Thread.Sleep(100);
                // The streams are closed after the success text has been shown.
                serviceStream.Close();
                localFileStream.Close();
                ftpWebResponse.Close();

            }
            catch (Exception ex)
            {
                // Failures here never touch the live database file, only the backup folder.
                Commun.Logs.LogWrite(ex);
                this.ShowMessage(ex.Message);
            }
            finally
            {
                this.OpenConverGrid();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// 显示消息
        /// </summary>
        /// <param name="Message"></param>
        private void ShowMessage(string Message)
        {
            // Callable from the worker or the UI thread; Invoke runs the body on the UI thread and
            // returns when it is done. It sets the text and opens the dialog in one step.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.messageTextBlock.Text = Message;
                this.converGrid.Visibility = Visibility.Visible;
                this._openConverGridStoryboard.Begin();
            }));
        }
        /// <summary>
        /// 显示进度条
        /// </summary>
        /// <param name="PercentageValue">进度百分比</param>
        /// <param name="ProgressValue">进度值</param>
        private void ShowProgress(string PercentageValue, double ProgressValue)
        {
            // Both values are passed in already computed, so the callers decide the scaling, such
            // as the 0.9 factor in UpLoadData.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.progressTextBlock.Text = PercentageValue;
                this.myBorder.Width = ProgressValue;
            }));
        }
        /// <summary>
        /// 文件大小
        /// </summary>
        /// <param name="FileSize"></param>
        private void SetFileSizeMb(long FileSize)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Bytes are divided by 1024 twice, so 5,242,880 bytes shows as 5.00MB.
                this.fileSizeTextBlock.Text = string.Format("{0:F}MB", FileSize / 1024.00 / 1024.00);
            }));
        }
        /// <summary>
        /// 操作成功状态且得到100%进度
        /// </summary>
        /// <param name="SuccessMessage"></param>
        private void ShowSuccessMessage(string SuccessMessage)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Always sets 100% and a full bar, whatever the byte count reached. The message
                // appears when the dialog opens.
                this.progressTextBlock.Text = "100.0%";
                this.myBorder.Width = this._maxProgress;
                this.messageTextBlock.Text = SuccessMessage;
            }));
        }
        /// <summary>
        /// 打开对话窗口
        /// </summary>
        private void OpenConverGrid()
        {
            // Every task closed the SQLite helper for the file; it is opened again here.
            ((Data.SqliteHelper)Data.DataHelper.GetDataHelper()).CanConnection = true;
            // Stops the loading animation and shows the dialog. The panel stays up until the
            // dialog is clicked, which closes it and re-enables the toolbar.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this._loadStoryboard.Stop();
                this.converGrid.Visibility = Visibility.Visible;
                this._openConverGridStoryboard.Begin();
            }));
        }
        /// <summary>
        /// 禁用按钮
        /// </summary>
        /// <param name="IsEnabled"></param>
        private void IsEnabledButton(bool IsEnabled = false)
        {
            // Walks the toolbar panel's children in order and returns at the first child that is
            // not a Button, so any buttons after it keep their state.
            foreach (var item in this.functionStackPanel.Children)
            {
                var button = item as Button;
                if (button == null)
                    return;
                button.IsEnabled = IsEnabled;
            }
        }

        /// <summary>
        /// Reports whether the file can be opened for exclusive reading.
        /// </summary>
        private bool IsFileInUse(string fileName)
        {
            bool result = false;
            FileStream stream = null;
            try
            {
                // FileShare.None fails while any other handle is open on the file.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (Exception)
            {
                // Every exception counts as "in use", including a missing file or a denied path.
                result = true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }
            return result;
        }
        #endregion
    }
}
