/*
 * Shows a window that controls music playback for one device's area and lists the music files
 * stored for that device. The constructor fills the play-mode choices and starts a background
 * load. That load requests the list over HTTP from a CGI page, parses the bracketed part of the
 * reply, keeps names ending in .mp3, .mp4 or .mva, shows them and saves them to a text file. The
 * playback buttons, the volume slider and the play-mode combo box each build a command string from
 * the shared ParameterHelper's IMEI and the area ID, then send it through a newly created
 * CommonHelper client. Replies to playback commands swap which of the play and pause buttons is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Data;
using Commun;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;

namespace BelraLix
{
    /// <summary>
    /// ControlMusic.xaml 的交互逻辑
    /// </summary>
    public partial class ControlMusic : System.Windows.Window
    {
        /// <summary>
        /// The device whose ID selects the music list and the saved file name; its AreaID is also
        /// copied into _AreaID for every command.
        /// </summary>
        private DeviceEntity _deviceEntity;
        private Int32 _AreaID = 0;
        private Int32 _pageIndex = 0;
        private Int32 _FileCount = 0;
        public ControlMusic(DeviceEntity device)
        {
            this.InitializeComponent();
            _AreaID = device.AreaID;
            _deviceEntity = device;

            // Keys 1 to 4 pair each play mode with its localized label from the application
            // resources; the first entry is selected initially.
            Dictionary<Int32, string> list = new Dictionary<int, string>();
            list.Add(1, App.Resource("PlayMusic1"));
            list.Add(2, App.Resource("PlayMusic2"));
            list.Add(3, App.Resource("PlayMusic3"));
            list.Add(4, App.Resource("PlayMusic4"));
            cbPlayType.ItemsSource = list;
            cbPlayType.SelectedIndex = 0;
            // Shows the loading overlay and fetches the file list without blocking the
            // constructor.
            GetMusicFileFromWebCGI();
        }

        /// <summary>
        /// 点击窗口可以拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shared handler for the playback buttons; the sender decides which command string is
        /// built, and refresh reloads the list instead of sending anything.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;

            String strcmd = "";

            if (sender.Equals(btnLast))
            {
                strcmd = CommandHelper.SetMusicPREVCommand(1, paramer.IMEI, this._AreaID);
            }
            else if (sender.Equals(btnNext))
            {
                strcmd = CommandHelper.SetMusicNEXTCommand(1, paramer.IMEI, this._AreaID);
            }
            else if (sender.Equals(btnPasue))
            {
                strcmd = CommandHelper.SetMusicPAUSECommand(1, paramer.IMEI, this._AreaID);
            }
            else if (sender.Equals(btnPlay))
            {
                // Play needs a selected list entry; its Name is sent as the track to play, so with
                // nothing selected a localized prompt is shown and no command goes out.
                MusicEntity music = lvMusic.SelectedItem as MusicEntity;
                if (music == null)
                {
                    MessageBox.Show(App.Resource("MusicPlay_SelectMusic"));
                    return;
                }
                strcmd = CommandHelper.SetMusicPlayCommand(1, paramer.IMEI, this._AreaID, music.Name);
            }
            else if (sender.Equals(btnStop))
            {
                strcmd = CommandHelper.SetMusicStopCommand(1, paramer.IMEI, this._AreaID);
            }
            else if (sender.Equals(btnRefrshPage))
            {
                GetMusicFileFromWebCGI();
                return;
            }


            // Each click creates its own client and result object, and receiving is started before
            // the command is sent.
            CommonHelper clientHelper = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                if (e1.Error != null)
                {
                    MessageBox.Show(e1.Error.Message);
                    return;
                }
                // The reply is split on '*' and needs at least eight fields: field 6 names the
                // command and field 7, with '#' removed, its status. For example, fields "PLAY"
                // and "OK#" hide Play and show Pause, while "PAUSE" or "STOP" with "OK#" do the
                // reverse.
                String[] arrData = args.Data.ToString().Split('*');
                if (arrData.Length < 8)
                    return;
                // The completion callback is not assumed to run on the UI thread, so the button
                // changes go through the Dispatcher.
                this.Dispatcher.Invoke(new ThreadStart(() =>
                {
                    String value = arrData[7].Replace("#", "");
                    if (value == "OK")
                    {
                        switch (arrData[6])
                        {
                            case "PLAY":
                                btnPlay.Visibility = System.Windows.Visibility.Collapsed;
                                btnPasue.Visibility = System.Windows.Visibility.Visible;
                                break;
                            case "PAUSE":
                            case "STOP":
                                btnPlay.Visibility = System.Windows.Visibility.Visible;
                                btnPasue.Visibility = System.Windows.Visibility.Collapsed;
                                break;
                        }
                    }
                }));
                
            };
            clientHelper.StartRevice();
            clientHelper.SendAsync(strcmd, args);
        }

        #region

        /// <summary>
        /// 加载音乐
        /// </summary>
        private void GetMusicFileFromWebCGI()
        {
            this.gridLoading.Visibility = Visibility.Visible;
            // Background thread so the window stays responsive and the thread cannot keep the
            // process alive; it only starts the asynchronous download and then ends.
            new Thread(LoadMusicListThread) { IsBackground = true }.Start();
        }
        private void LoadMusicListThread()
        {
            ParameterHelper paramer = null;
            paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string strCGIPath = "";
            int intCGIPort = 0;
            // NetMode 1 takes the intranet host and port, any other value the outer-network ones.
            if (paramer.NetMode == 1)
            {
                strCGIPath = paramer.IntranetIP;
                intCGIPort = paramer.IntranetPort;
            }
            else
            {
                strCGIPath = paramer.OuterNetIP;
                intCGIPort = paramer.OuterNetPort;
            }
            // The port chosen above is replaced by 8088 here, so only the host depends on NetMode.
            intCGIPort = 8088;
            // The device ID is passed as devid, so each device gets its own list.
            strCGIPath = "http://" + strCGIPath + ":" + intCGIPort.ToString() + "/cgi-bin/main.cgi?cmd=musicget&devid=" + _deviceEntity.ID;//进入资源库.cgi地址
            try
            {
                var uri = new Uri(strCGIPath);

                var wc = new WebClient();

                wc.OpenReadCompleted += (sender, e) =>
                {


                    if (!e.Cancelled && e.Error == null)
                    {
                        // The list is taken as the text between the first '[' and the last ']'.
                        // With no '[', IndexOf gives -1 and the start becomes 0; with no ']' or an
                        // empty "[]", len is zero or less, so the overlay is hidden and nothing is
                        // shown.
                        var stream = new StreamReader(e.Result);
                        string value = "";
                        value = stream.ReadToEnd();
                        int startIndex = value.IndexOf("[") + 1;
                        int len = value.LastIndexOf("]") - startIndex;
                        if (len <= 0)
                        {
                            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                            {
                                this.gridLoading.Visibility = Visibility.Collapsed;
                            }));
                            return;
                        }
                        value = value.Substring(startIndex, len);

                        // Each comma-separated piece is stripped of the "name": key, quotes,
                        // braces and newlines. For example, {"name":"a.mp3"},{"name":"b.txt"}
                        // yields a.mp3, which is kept, and b.txt, which the extension check
                        // rejects.
                        String[] arrStr = value.Split(',');

                        List<MusicEntity> list = new List<MusicEntity>();
                        // IDs count only accepted names, so they run 1, 2, 3 without gaps and fix
                        // the display and file order.
                        int i = 1;
                        foreach (String f in arrStr)
                        {
                            // Empty pieces, such as one after a trailing comma, are skipped before
                            // any cleanup.
                            if (String.IsNullOrEmpty(f))
                                continue;
                            value = f.Replace("\"name\":", "").Replace("\"", "").Replace("{", "").Replace("}", "").Replace("\n", "");
                            if (!CheckMusicFileName(value))
                                continue;
                            MusicEntity mf = new MusicEntity();
                            mf.ID = i;
                            mf.Name = value;
                            list.Add(mf);
                            i++;
                        }

                        // The list is handed to the UI thread. The file save below runs on the
                        // callback's thread at the same time; a failed write is shown.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            this.gridLoading.Visibility = Visibility.Collapsed;
                            this.lvMusic.ItemsSource = list.OrderBy(f => f.ID);
                            if (list.Count > 0)
                                this.lvMusic.SelectedIndex = 0;

                        }));
                        try
                        {
                            SaveMusicNameToFile(list);
                        }
                        catch (Exception ex)
                        {
                            this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                            {
                                MessageBox.Show(ex.Message);
                            }));
                        }
                    }
                    else
                    {
                        // Reached on cancellation as well as on error.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            this.gridLoading.Visibility = Visibility.Collapsed;
                            MessageBox.Show(e.Error.Message, "");
                        }));
                    }

                };
                wc.OpenReadAsync(uri);//开启下载列表
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    this.gridLoading.Visibility = Visibility.Collapsed;
                    MessageBox.Show(ex.Message);
                }));
            }
        }
        /// <summary>
        /// Writes the names in ID order, one per line, to music_&lt;device ID&gt;.txt in the
        /// application base directory. Any earlier file is deleted first, and an empty list leaves
        /// an empty file.
        /// </summary>
        private void SaveMusicNameToFile(List<MusicEntity> list)
        {
            String[] arrList = list.OrderBy(f => f.ID).Select(f => f.Name).ToArray();
            String value = String.Join("\n", arrList);
            String fileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            fileName = fileName + "music_" + _deviceEntity.ID + ".txt";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (var write = new StreamWriter(fileName, false, Encoding.UTF8))
            {
                write.Write(value);
                write.Close();
            }
        }

        /// <summary>
        /// Accepts at least one character followed by .mp4, .mp3 or .mva at the end, and lowercases
        /// the name first so case does not matter. For example, "Song.MP3" passes, while ".mp3" and
        /// "song.wav" fail.
        /// </summary>
        private bool CheckMusicFileName(String fileName)
        {
            var reg = new Regex(@"^.+\.(mp4|mp3|mva)$");
            return reg.Match(fileName.ToLower()).Success;
        }

        #endregion

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            var paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            CommonHelper clientHelper = CommonHelper.Create();
            // The slider value is cast to int, so 37.8 is sent as volume 37; a command is sent for
            // every value change.
            string strcmd = CommandHelper.SetMusicVOLUMECommand(1, paramer.IMEI, this._AreaID, (int)slider.Value);

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                // This checks args.Error rather than the callback parameter; the reply text is
                // only converted into a local message on the UI thread.
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {

                        String value = args.Data.ToString();
                        String msg = App.Resource("MusicPlay_SetVol") + String.Format("{0},{1}.", (Int32)slider.Value, CommandHelper2.ReceiptMessageConverter(value));

                    }));
                }
            };
            clientHelper.SendAsync(strcmd, args);
        }

        private void lvMusic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Reuses the Play branch, so a double-click plays the selected entry or shows the
            // prompt; the null event args are never read.
            Button_Click(this.btnPlay, null);
        }

        private void cbPlayType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            var paramer = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            CommonHelper clientHelper = CommonHelper.Create();
            // Sends the selected value of the play-mode combo box as the mode number.
            string strcmd = CommandHelper.SetMusicPlayModeCommand(1, paramer.IMEI, this._AreaID, (int)cbPlayType.SelectedValue);

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {

                        String value = args.Data.ToString();

                    }));
                }
            };
            clientHelper.SendAsync(strcmd, args);
        }

        public delegate void UIInvoke();
    }


}
