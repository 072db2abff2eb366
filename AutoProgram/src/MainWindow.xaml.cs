/*
 * Drives an update window that shows a running animation and the progress of downloading an update
 * package. The window builds a view model that reads the MaxProgress and LoadStoryboard resources
 * and hooks dragging, minimizing, quitting and the Loaded event. On load, a background thread
 * reads UpdateProgarm.xml and downloads the file named by DownLoadUrl into UpdatePc.zip, resuming
 * from any bytes already on disk. When the transfer ends it sets DownLoadSuccess to 1. Progress
 * flows through the model's Percent setter, which derives the bound CurrentProgress and
 * FileSizeProgress values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Net;
using System.Xml.Linq;
using System.Linq;

namespace AutoProgram
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindowViewModel ViewModel { get; private set; }
        public MainWindow()
        {
            InitializeComponent();
            // The view model must be built after InitializeComponent because it looks up window
            // resources and the named elements minImage and quitBtn.
            ViewModel = new MainWindowViewModel(this);
            this.DataContext = ViewModel;
        }
    }

    /// <summary>
    /// Only FileSize, FileSizeProgress and CurrentProgress raise PropertyChanged; the other
    /// properties change silently.
    /// </summary>
    public class MainWindowModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private long _fileSize;
        public long FileSize { get { return _fileSize; } set { _fileSize = value; OnPropertyChanged("FileSize"); } }

        private double _percent = 0.0;

        private string _fileSizeProgress;
        public string FileSizeProgress { get { return _fileSizeProgress; } set { _fileSizeProgress = value; OnPropertyChanged("FileSizeProgress"); } }

        private double _currentProgress;
        public double CurrentProgress { get { return _currentProgress; } set { _currentProgress = value; OnPropertyChanged("CurrentProgress"); } }

        /// <summary>
        /// Setting Percent, a fraction from 0 to 1, scales it to the progress range and formats it
        /// as a percentage with two decimals. With MaxProgress 300 and Percent 0.25,
        /// CurrentProgress becomes 75 and FileSizeProgress "25.00". Percent itself raises no
        /// notification.
        /// </summary>
        public double Percent { get { return _percent; } set { _percent = value; CurrentProgress = MaxProgress * _percent; FileSizeProgress = string.Format("{0:F}", (CurrentProgress / MaxProgress * 100).ToString("0.00")); } }

        private double _maxProgress;

        public double MaxProgress { get { return _maxProgress; } set { _maxProgress = value; } }

        Storyboard _loadStoryboard;
        public Storyboard LoadStoryboard { get { return _loadStoryboard; } set { _loadStoryboard = value; } }

        MainWindow _mainWindow;

        public MainWindow CurMainWindow { get { return _mainWindow; } set { _mainWindow = value; } }

        protected void OnPropertyChanged(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }

    public class MainWindowViewModel
    {
        public MainWindowModel Model { get; private set; }

        public MainWindowViewModel(MainWindow MyMainWindow)
        {
            Model = new MainWindowModel();
            Model.FileSizeProgress = "0";
            Model.CurMainWindow = MyMainWindow;
            // Both lookups throw if the resource is missing. The casts also require MaxProgress to
            // be a double and LoadStoryboard a Storyboard.
            Model.MaxProgress = (double)Model.CurMainWindow.FindResource("MaxProgress");
            Model.LoadStoryboard = (Storyboard)Model.CurMainWindow.FindResource("LoadStoryboard");
            //设置窗体事件
            Model.CurMainWindow.MouseDown += (sender, e) =>
            {
                //窗口移动事件
                Model.CurMainWindow.DragMove();
            };
            Model.CurMainWindow.Loaded += WindowLoadedEvent;
            Model.CurMainWindow.minImage.MouseDown += ClickMinSystemEvent;
            Model.CurMainWindow.quitBtn.Click += ClickQuitSystemEvent;
        }
        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private void WindowLoadedEvent(object sender, RoutedEventArgs e)
        {
            Model.LoadStoryboard.Begin();
            // The download runs on a background thread so the UI stays responsive, and that thread
            // does not keep the process alive once the application shuts down.
            new Thread(() =>
            {
                var localpath = AppDomain.CurrentDomain.BaseDirectory + "UpdateProgarm.xml";
                //判断是否存在XML配置文件
                if (!File.Exists(localpath))
                {
                    MessageBox.Show("无法找到xml文件.");
                }
                else
                {
                    XDocument doc = XDocument.Load(localpath);
                    var items = from xs in doc.Root.Elements("DownLoadUrl") select xs.Value;
                    //下载路径
                    string updatapath = items.FirstOrDefault();
                    // With no DownLoadUrl element, or an empty one, the thread ends without
                    // downloading or touching the XML.
                    if (string.IsNullOrEmpty(updatapath)) return;
                    //是否更新成功
                    var downLoadSuccess = (from xe in doc.Root.Elements("DownLoadSuccess") select xe).First();
                    int packsize = 512;
                    byte[] buff = new byte[packsize];
                    FileStream fileStream;//下载的文件

                    string packagePath = AppDomain.CurrentDomain.BaseDirectory + "UpdatePc.zip";
                    if (File.Exists(packagePath))
                    {
                        fileStream = File.OpenWrite(packagePath);
                        // A freshly opened stream sits at position 0, so seeking by its length
                        // from the current position moves to the end, and new bytes follow the
                        // partial download.
                        fileStream.Seek(fileStream.Length, SeekOrigin.Current);
                    }
                    else
                    {
                        fileStream = File.Create(packagePath);
                    }
                    try
                    {
                        var request = WebRequest.Create(updatapath) as HttpWebRequest;
                        //设置下载大小
                        if (fileStream.Length > 0) request.AddRange(fileStream.Length);
                        var res = request.GetResponse() as HttpWebResponse;
                        //获取文件总大小
                        if (fileStream.Length > 0) Model.FileSize = fileStream.Length + (res.ContentLength);
                        else Model.FileSize = res.ContentLength;
                        Model.Percent = fileStream.Length / ((Model.FileSize) * 1.0);
                        using (Stream str = res.GetResponseStream())
                        {
                            int count = 0;
                            // Reads up to 512 bytes at a time; a count of 0 means the response
                            // stream has ended.
                            count = str.Read(buff, 0, packsize);
                            while (count > 0)
                            {
                                fileStream.Write(buff, 0, count);
                                Model.Percent = fileStream.Length / ((Model.FileSize) * 1.0);
                                count = str.Read(buff, 0, packsize);
                            }
                            str.Close();
                            res.Close();
                            fileStream.Close();
                        }
                        // Marked successful only after the whole response has been written.
                        downLoadSuccess.Value = "1";
                        doc.Save(localpath);
                    }
                    catch (WebException wex)
                    {
                        // A 416 status means the requested range starts at or past the end of the
                        // file, which happens when the local file is already complete, so it is
                        // recorded as success too.
                        if (WebExceptionStatus.ProtocolError == wex.Status && wex.Message.Contains("416"))
                        {
                            //将下载成功设置为1
                            downLoadSuccess.Value = "1";
                            doc.Save(localpath);
                        }
                        else
                        {
                            Logs.LogWrite(wex);
                            MessageBox.Show(wex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logs.LogWrite(ex);
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        // Runs on every path; closing a FileStream that is already closed has no
                        // effect.
                        fileStream.Close();
                    }
                }
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// 关闭系统事件
        /// </summary>
        private void ClickQuitSystemEvent(object sender, RoutedEventArgs e)
        {
            // The application shuts down only when the user confirms with OK.
            MessageBoxResult mbr = MessageBox.Show("你确定要退出吗?", "信息提示", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (mbr == MessageBoxResult.OK)
            {
                Application.Current.Shutdown();
            }
        }
        /// <summary>
        /// 最小化窗口事件
        /// </summary>
        private void ClickMinSystemEvent(object sender, MouseButtonEventArgs e)
        {
            Model.CurMainWindow.WindowState = WindowState.Minimized;
        }

    }
}
