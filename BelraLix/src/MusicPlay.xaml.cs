/*
 * Lists media files held by a remote device and sends it playback commands. Each button and the
 * volume slider build a command string through CommandHelper and hand it to commonHelper.SendAsync
 * along with a new SocketAsyncEventArgs whose Completed handler reads the reply. Any UI change is
 * pushed through a Dispatcher. The list can be loaded two ways: btnRefrsh asks over the command
 * channel and splits the reply on newlines, while btnRefrshPage fetches a CGI page with WebClient
 * on a background thread, parses it, shows it and writes the names to music.txt. Both routes keep
 * only names accepted by CheckMusicFileName and number them from 1, and double-clicking a row
 * plays it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using Commun;
using System.Text.RegularExpressions;
using Data;

namespace BelraLix
{
    /// <summary>
    /// MusicPlay.xaml 的交互逻辑
    /// </summary>
    public partial class MusicPlay : System.Windows.Controls.UserControl
    {

        public delegate void UIInvoke();
        int _pageIndex = 0;
        int _FileCount = 0;
        /// <summary>
        /// Every command this control sends goes through this one helper's SendAsync.
        /// </summary>
        CommonHelper commonHelper = CommonHelper.Create();
        public MusicPlay()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(MusicPlay_Loaded);

            // Keys 1 to 4 pair with localized labels; setting SelectedIndex to 0 preselects key 1,
            // so the play branch has a selection to read from cbPlayType even if the user never
            // opens the box.
            var playKeyValues = new Dictionary<int, string>();
            playKeyValues.Add(1, App.Resource("PlayMusic1"));
            playKeyValues.Add(2, App.Resource("PlayMusic2"));
            playKeyValues.Add(3, App.Resource("PlayMusic3"));
            playKeyValues.Add(4, App.Resource("PlayMusic4"));
            cbPlayType.ItemsSource = playKeyValues;
            cbPlayType.SelectedIndex = 0;
        }

        private void MusicPlay_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Picks the action by comparing sender with each button field in turn; a sender matching
        /// none of them does nothing. Each branch builds its own args and subscribes Completed
        /// before calling SendAsync, so the handler is in place before any reply can arrive.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(btnLast))//上一首
            {
                string value = CommandHelper.GenerateMusicPREVString();
                var args = new SocketAsyncEventArgs();
                args.Completed += e2 =>
                {
                    // When Error is set, nothing further happens: no message is shown and no
                    // button changes.
                    if (args.Error == null)
                    {
                        // UI work inside every completion handler goes through
                        // Dispatcher.BeginInvoke, so it is queued on the UI thread whatever thread
                        // raised Completed.
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string receive = args.Data.ToString();
                            string word = App.Resource("MusicPlay_PlayLast") + String.Format(",{0}.", CommandHelper2.ReceiptMessageConverter(receive));
                        }));
                    }
                };
                commonHelper.SendAsync(value, args);
            }
            else if (sender.Equals(btnNext))//下一首
            {
                string value = CommandHelper.GenerateMusicNEXTString();
                var args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string receive = args.Data.ToString();
                            string word = App.Resource("MusicPlay_PlayNext") + String.Format(",{0}.", CommandHelper2.ReceiptMessageConverter(receive));
                        }));
                    }
                };
                commonHelper.SendAsync(value, args);
            }
            else if (sender.Equals(btnPasue))//暂停
            {
                string value = CommandHelper.GenerateMusicPAUSEString();
                var args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string receive = args.Data.ToString();
                            string word = App.Resource("MusicPlay_Pause") + String.Format(",{0}.", CommandHelper2.ReceiptMessageConverter(receive));
                            // The swap runs only after an error-free reply, so a failed pause
                            // leaves the pause button showing.
                            btnPlay.Visibility = Visibility.Visible;
                            btnPasue.Visibility = Visibility.Collapsed;
                        }));
                    }
                };
                commonHelper.SendAsync(value, args);
            }
            else if (sender.Equals(btnPlay))//播放
            {
                // With no row selected, including a double-click on empty space, the user is
                // prompted and nothing is sent.
                MusicEntity music = lvMusic.SelectedItem as MusicEntity;
                if (music == null)
                {
                    MessageBox.Show(App.Resource("MusicPlay_SelectMusic"));
                    return;
                }
                // The name's UTF-8 bytes are decoded again with the system default code page
                // before being built into the command. The play-mode argument comes from the combo
                // box's SelectedValue as text.
                string value = CommandHelper.GenerateMusicPLAYString(System.Text.Encoding.Default.GetString(System.Text.Encoding.GetEncoding("utf-8").GetBytes(music.Name)), cbPlayType.SelectedValue.ToString());
                var args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string receive = args.Data.ToString();
                            string word = App.Resource("MusicPlay_Play") + String.Format(",{0}.", CommandHelper2.ReceiptMessageConverter(receive));
                            // This is the reverse of the pause branch, so after confirmed replies
                            // only one of play and pause is visible at a time.
                            btnPlay.Visibility = Visibility.Collapsed;
                            btnPasue.Visibility = Visibility.Visible;
                        }));
                    }
                };
                commonHelper.SendAsync(value, args);
            }
            else if (sender.Equals(btnStop))//停止
            {
                string value = CommandHelper.GenerateMusicSTOPString();
                var args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Error == null)
                    {
                        this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                        {
                            string receive = args.Data.ToString();
                            string word = App.Resource("MusicPlay_Stop") + String.Format(",{0}.", CommandHelper2.ReceiptMessageConverter(receive));
                        }));
                    }
                };
                commonHelper.SendAsync(value, args);
            }
            else if (sender.Equals(btnRefrsh))//刷新
            {
                #region by udp
                // This list request goes over the same SendAsync channel as the playback commands,
                // not over HTTP.
                string value = CommandHelper.GenerateMuiscGetListString(2);
                var args = new SocketAsyncEventArgs();
                args.Completed += e1 =>
                {
                    if (args.Error == null)
                    {
                        // The fixed prefix and every "#" are removed before splitting; if nothing
                        // remains, the list on screen is left unchanged.
                        string receive = args.Data.ToString().Replace("*EVLEBEX*MP3*", "").Replace("#", "");
                        if (!string.IsNullOrEmpty(receive))
                        {
                            List<string> list = receive.Split('\n').ToList<string>();
                            List<MusicEntity> mlist = new List<MusicEntity>();
                            // key is incremented only for accepted names, so IDs run 1, 2, 3… in
                            // reply order. For example, "a.mp3\nb.txt\nc.MP4" gives ID 1 a.mp3 and
                            // ID 2 c.MP4.
                            var key = 1;
                            foreach (string line in list)
                            {
                                if (string.IsNullOrEmpty(line)) continue;

                                if (CheckMusicFileName(line))
                                {
                                    MusicEntity musicEntity = new MusicEntity();
                                    musicEntity.ID = key;
                                    musicEntity.Name = line;
                                    mlist.Add(musicEntity);
                                    key++;
                                }
                            }
                            // Parsing runs in the completion handler; only the ItemsSource
                            // assignment is sent to the list's dispatcher.
                            lvMusic.Dispatcher.BeginInvoke(new ThreadStart(() =>
                            {
                                lvMusic.ItemsSource = mlist.OrderBy(f => f.ID);
                            }));
                        }
                    }
                };
                commonHelper.SendAsync(value, args);
                #endregion
            }
            else if (sender.Equals(btnRefrshPage))//刷新
            {
                // Unlike btnRefrsh, this route also shows a loading overlay and rewrites music.txt
                // when it succeeds.
                this.GetMusicFileFromWebCGI();
            }
        }


        #region 从CGI获取
        /// <summary>
        /// 从WebCGI界面获取音乐
        /// </summary>
        private void GetMusicFileFromWebCGI()
        {
            // The loading overlay stays visible until wc_OpenReadCompleted or the catch below hides
            // it.
            gridLoading.Visibility = Visibility.Visible;
            // Marked as a background thread, so it does not keep the process alive when the
            // application closes.
            Thread thread = new Thread(new ThreadStart(LoadMusicListThread))
            {

                IsBackground = true//开线程
            };
            thread.Start(); //启动线程
        }
        /// <summary>
        /// 获取音乐
        /// </summary>
        private void LoadMusicListThread()
        {
            // Runs on the background thread. It reads connection settings from the
            // application-wide "paramerterHelper" resource, and a NetMode of 1 selects the
            // intranet address while any other value selects the outer-net address.
            ParameterHelper paramerterHelper = null;
            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string ip = "";
            int port = 0;
            if (paramerterHelper.NetMode == 1)
            {
                ip = paramerterHelper.IntranetIP;
                port = paramerterHelper.IntranetPort;
            }
            else
            {
                ip = paramerterHelper.OuterNetIP;
                port = paramerterHelper.OuterNetPort;
            }
            port = 8088;
            string url = "http://" + ip + ":" + port.ToString() + "/cgi-bin/main.cgi?cmd=musicget&devid=";
            // Only building the WebClient and starting OpenReadAsync are covered here; failures
            // during the download reach wc_OpenReadCompleted through e.Error.
            try
            {
                System.Net.WebClient wc = new System.Net.WebClient();
                wc.OpenReadCompleted += wc_OpenReadCompleted;
                wc.OpenReadAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    gridLoading.Visibility = Visibility.Collapsed;
                    System.Windows.MessageBox.Show(ex.Message);
                }));
            }
        }

        void wc_OpenReadCompleted(object sender, System.Net.OpenReadCompletedEventArgs e)
        {
            // On error or cancellation the overlay is hidden, the error is shown and the list and
            // file are left as they were.
            if (!e.Cancelled && e.Error == null)
            {
                var stream = new StreamReader(e.Result);

                string receive = "";
                receive = stream.ReadToEnd();
                // If "[" is missing, IndexOf returns -1 and start becomes 0; if "]" is missing or
                // comes before start, length is negative: the overlay is hidden and the list and
                // file are left as they were. For example, "{"list":[...]}" with "[" at index 8
                // gives start 9 and length equal to the index of the last "]" minus 9.
                int start = receive.IndexOf("[") + 1;
                int length = receive.LastIndexOf("]") - start;
                if (length < 0)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        gridLoading.Visibility = Visibility.Collapsed;
                    }));
                    return;
                }
                receive = receive.Substring(start, length);
                // Each comma-separated piece then loses the "name": label, its quotes and its
                // braces. For example, {"name":"a.mp3"},{"name":"b.wav"} yields "a.mp3", which is
                // kept, and "b.wav", which the extension check rejects.
                string[] receiveArr = receive.Split(',');
                List<MusicEntity> list = new List<MusicEntity>();
                var key = 1;
                foreach (string piece in receiveArr)
                {
                    if (string.IsNullOrEmpty(piece)) continue;
                    receive = piece.Replace("\"name\":", "").Replace("\"", "").Replace("{", "").Replace("}", "");
                    if (CheckMusicFileName(receive))
                    {
                        MusicEntity musicEntity = new MusicEntity();
                        musicEntity.ID = key;
                        musicEntity.Name = receive;
                        list.Add(musicEntity);
                        key++;
                    }
                }
                // The overlay is hidden and the list shown in one queued UI action, with rows
                // ordered by their ascending IDs.
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    gridLoading.Visibility = Visibility.Collapsed;
                    lvMusic.ItemsSource = list.OrderBy(f => f.ID);
                }));
                // This runs on the WebClient callback thread, not the UI thread, so the file is
                // written even while the list is still waiting to be shown. The file is rewritten
                // on every successful page refresh; a failed write is shown.
                try
                {
                    SaveMusicNameToFile(list);
                }
                catch (Exception ex)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        System.Windows.MessageBox.Show(ex.Message);
                    }));
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                {
                    gridLoading.Visibility = Visibility.Collapsed;
                    System.Windows.MessageBox.Show(e.Error.Message);
                }));
            }
        }

        /// <summary>
        /// Writes one name per line, in ID order, to music.txt in the application's base folder.
        /// </summary>
        private void SaveMusicNameToFile(List<MusicEntity> list)
        {
            var fileLis = list.OrderBy(f => f.ID).Select(f => f.Name).ToArray();
            // Names are joined with "\n" and no trailing newline, so an empty list produces a file
            // with no names.
            var files = string.Join("\n", fileLis);
            string filePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "music.txt";
            if (File.Exists(filePath))
            {
                // Any earlier file is removed first; together with append set to false, this means
                // the file holds only the latest list.
                File.Delete(filePath);
            }
            // Encoding.UTF8 makes the StreamWriter write a UTF-8 byte order mark at the start of
            // the file.
            using (StreamWriter streamWriter = new StreamWriter(filePath, false, UTF8Encoding.UTF8))
            {

                streamWriter.Write(files);
                streamWriter.Close();
            }
        }
        #endregion



        private bool CheckMusicFileName(string fileName)
        {
            // A name matches if it ends in ".mp4", ".mp3" or ".mva" after at least one character;
            // input is lowercased first, so case does not matter.
            var reg = new Regex(@"^.+\.(mp4|mp3|mva)$");
            return reg.Match(fileName.ToLower()).Success;
        }



        /// <summary>
        /// Runs on every change of the slider value, so dragging sends one volume command per step.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            // The value is cast to int, which truncates, so 37.8 is sent as 37.
            string value = CommandHelper.GenerateMusicVOLUMEString((int)slider.Value);
            var args = new SocketAsyncEventArgs();
            args.Completed += e1 =>
            {
                if (args.Error == null)
                {
                    this.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        string receive = args.Data.ToString();
                        // slider.Value is read again when the reply arrives, so it can differ from
                        // the value that was sent if the slider has moved since.
                        string word = App.Resource("MusicPlay_SetVol") + string.Format("{0},{1}.", (int)slider.Value, CommandHelper2.ReceiptMessageConverter(receive));
                    }));
                }
            };
            commonHelper.SendAsync(value, args);
        }

        /// <summary>
        /// Reuses the play branch by passing btnPlay as the sender; a null event argument is fine
        /// because Button_Click never reads e.
        /// </summary>
        private void lvMusic_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Button_Click(btnPlay, null);
        }
    }



    /// <summary>
    /// Holds Win32 window-style constants and imports, plus imports from P2PAPI.dll. The constants
    /// are declared as long, while the imported functions take int or uint, so callers have to cast
    /// them.
    /// </summary>
    public class NativeMethods
    {
        public const long WS_CAPTION = 0xC0000L;
        public const long WS_EX_LAYERED = 0x00080000L;
        public const long LWA_ALPHA = 0x00000002;
        public const long LWA_COLORKEY = 0x00000001;
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;

        /// <summary>
        /// GWL_STYLE (-16) and GWL_EXSTYLE (-20) are the index values these two functions take to
        /// read or write a window's normal or extended style.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern void SetWindowLong(IntPtr handle, int oldStyle, int newStyle);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int GetWindowLong(IntPtr handle, int style);
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int SetWindowRgn(IntPtr handle, IntPtr handleRegion, bool regraw);
        /// <summary>
        /// CreateRoundRectRgn builds a rounded-rectangle region that can be handed to SetWindowRgn
        /// to clip a window to that shape.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern IntPtr CreateRoundRectRgn(int x1, int y1, int x2, int y2, int width, int height);
        /// <summary>
        /// SetLayeredWindowAttributes applies alpha or a color key to a window that carries the
        /// WS_EX_LAYERED extended style, with LWA_ALPHA or LWA_COLORKEY choosing which of the two
        /// is used.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern bool SetLayeredWindowAttributes(IntPtr handle, uint colorKey, byte alpha, uint flags);


        #region p2p
        /// <summary>
        /// Every P2P import uses the Cdecl calling convention and returns a long status value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern long P2PAPI_Initial();

        /// <summary>
        /// The handle comes back through a pointer to a long, so calling this import needs an
        /// unsafe context; the other instance calls take that handle by value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static unsafe extern long P2PAPI_CreateInstance(long* nHandle);

        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern long P2PAPI_Connect(long nHandle, string uid, string user, string pwd);

        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern long P2PAPI_StartVideo(long nHandle);

        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern long P2PAPI_DestroyInstance(long nHandle);
        [System.Runtime.InteropServices.DllImport("P2PAPI.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern long P2PAPI_DeInitial();
        #endregion
    }
}
