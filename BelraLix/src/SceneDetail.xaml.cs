/*
 * Edits one scene in a WPF dialog: its area, its icon, and three ordered lists of device commands,
 * security commands and music entries. The constructor fills the pickers and binds the passed
 * entity as DataContext, and the dialog changes that entity's lists in place. curModeType is set
 * by the tab buttons or by the control-type combo box; it picks the visible panels and the list
 * that Add, Delete and the move buttons work on. Picking an area refills its device list, and
 * picking a device loads its commands and music file names. Save writes the area, numbers the
 * device commands and closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Data;
using System.Text.RegularExpressions;
using System.IO;

namespace BelraLix
{
    /// <summary>
    /// SceneDetail.xaml 的交互逻辑
    /// </summary>
    public partial class SceneDetail : Window
    {
		/// <summary>
		/// Scene-area choices: the areas from DataManager with an extra top-level entry (AreaID 0)
		/// in front. The constructor searches this list to preselect the scene's area, so it must
		/// be filled first.
		/// </summary>
		List<AreaEntity> listArea = new List<AreaEntity>();

        /// <summary>
        /// Values run 1 to 3. It starts at 1, which matches tab 1 and the first key of
        /// cbbSceneCommandType. Add, Delete, the move buttons and cbbArea_SelectionChanged all
        /// branch on it.
        /// </summary>
        int curModeType = 1; //场景控件，安防控件，音乐控件类型

        /// <summary>
        /// Private, so every window comes from the public constructor, which chains here to build
        /// the XAML controls first.
        /// </summary>
        private SceneDetail()
        {
            InitializeComponent();
        }

		/// <summary>
		/// Keeps the passed entity and binds it as DataContext, so every later edit goes straight
		/// into the caller's object and its lists.
		/// </summary>
		public SceneDetail(SceneEntity entity)
			: this()
		{
			_entity = entity;
			// Must run before the area lookup below, because it fills listArea.
			LoadBaseData();
            // A scene with AreaID 0 matches the inserted top-level entry. An ID with no match
            // leaves the area picker empty.
            AreaEntity area = listArea.FirstOrDefault(ss => ss.AreaID == entity.AreaID);
            if (area != null)
                cbbSenceArea.SelectedItem = area;
            foreach (SceneMusicEntity music in entity.SceneMusicList)
            {
                string strValue = "";
                // The resource key is built from the mode: Mode 2 reads "PlayMusic2". If the
                // lookup throws, the text stays empty.
                try { strValue = Application.Current.TryFindResource("PlayMusic" + music.Mode).ToString(); }
                catch { }
                music.Mode_Text = strValue;

                string music_value = "";
                // MusicCMD values other than 1 and 2 leave the command text empty.
                switch (music.MusicCMD)
                {
                    case 1:
                        music_value = Application.Current.TryFindResource("PlayMusic").ToString();
            						break;
                    case 2:
                        music_value = Application.Current.TryFindResource("Disable").ToString();
                        break;
                }
                music.MusicCMD_Text = music_value;
            }
            // Set last, after the music texts are filled in, so the bound lists show them from the
            // start.
            this.DataContext = entity;
		}

        /// <summary>
        /// Each picker gets a dictionary keyed from 1 with localized text. SelectedIndex 0 then
        /// selects key 1 in each one.
        /// </summary>
        private void LoadBaseData() //加载基础数据
        {
            //场景控件类型
            Dictionary<int, string> types = new Dictionary<int, string>();
            types.Add(1, Application.Current.TryFindResource("DeviceControl").ToString());
            types.Add(2, Application.Current.TryFindResource("SecurityControl").ToString());
            types.Add(3, Application.Current.TryFindResource("MusicControl").ToString());
            cbbSceneCommandType.ItemsSource = types;
            cbbSceneCommandType.SelectedIndex = 0;
            //加载所属区域
            listArea = DataManager.GetAreaAndDeviceList("", "");
            AreaEntity allArea = new AreaEntity()
            {
                AreaID = 0,
                AreaName = "顶级"
            };
            // Placed at index 0 so the top-level choice comes first.
            listArea.Insert(0, allArea);
            cbbSenceArea.ItemsSource = listArea;
            //设备控件区域
            cbbArea.ItemsSource = DataManager.GetAreaAndDeviceList("", "");
            //安防控件类型
            Dictionary<int, string> securityTypes = new Dictionary<int, string>();
            securityTypes.Add(1, Application.Current.TryFindResource("On").ToString());
            securityTypes.Add(2, Application.Current.TryFindResource("Off").ToString());
            cbbSecurityCMD.ItemsSource = securityTypes;
            cbbSecurityCMD.SelectedIndex = 0;
            //安防区域
            Dictionary<int, string> securityArea = new Dictionary<int, string>();
            securityArea.Add(1, Application.Current.TryFindResource("Area1").ToString());
            securityArea.Add(2, Application.Current.TryFindResource("Area2").ToString());
            securityArea.Add(3, Application.Current.TryFindResource("Area3").ToString());
            cbbSecurityArea.ItemsSource = securityArea;
            cbbSecurityArea.SelectedIndex = 0;
            //音乐控件类型
            Dictionary<int, string> musicType = new Dictionary<int, string>();
            musicType.Add(1, Application.Current.TryFindResource("PlayMusic").ToString());
            musicType.Add(2, Application.Current.TryFindResource("Disable").ToString());
            cbbMusicCMD.ItemsSource = musicType;
            cbbMusicCMD.SelectedIndex = 0;
            //音乐播放模式
            Dictionary<int, string> musicMode = new Dictionary<int, string>();
            musicMode.Add(1, Application.Current.TryFindResource("PlayMusic1").ToString());
            musicMode.Add(2, Application.Current.TryFindResource("PlayMusic2").ToString());
            musicMode.Add(3, Application.Current.TryFindResource("PlayMusic3").ToString());
            musicMode.Add(4, Application.Current.TryFindResource("PlayMusic4").ToString());
            cbbMusicPlay.ItemsSource = musicMode;
            cbbMusicPlay.SelectedIndex = 0;
        }

        /// <summary>
        /// Reads one music name per line from "music_&lt;id&gt;.txt" in the application folder;
        /// device 7 gives "music_7.txt". If the file is missing, the method returns early and
        /// cbbMusicName keeps the list it already had.
        /// </summary>
        private void LoadMusicFiles(int deiviceID)
        {
            string filename = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "music_" + deiviceID + ".txt";
            if (!File.Exists(filename)) return;
            // The file is read with the system default encoding and not with a fixed one.
            using (StreamReader sr = new StreamReader(filename, Encoding.Default))
            {
                // Carriage returns are dropped so that both CRLF and LF line ends split on '\n'.
                // "a.mp3\r\n\r\nb.mp3" gives "a.mp3", "", "b.mp3", and the empty line is skipped
                // below.
                string content = sr.ReadToEnd().Replace("\r", "");
                sr.Close();
                string[] files = content.Split('\n');
                List<string> list = new List<string>();
                for (int i = 0; i < files.Count(); i++)
                {
                    if (files[i].Length < 1) continue;
                    list.Add(files[i]);
                }
                cbbMusicName.ItemsSource = list;

            }
        }

        private bool CheckMusicFileName(string fileName)
        {
            Regex regex = new Regex("^.+\\.(mp4)|(mp3)|(mva)$ ");
            return regex.Match(fileName.ToLower()).Success;
        }

        /// <summary>
        /// Replaced in the constructor by the passed entity, so it is the same object as
        /// DataContext.
        /// </summary>
        private SceneEntity _entity = new SceneEntity();
        int _pageIndex = 0;
        int _FileCount = 0;

        /// <summary>
        /// Sends the relate command from RelateButton_Click.
        /// </summary>
        Commun.CommonHelper commonHelper = Commun.CommonHelper.Create();

        /// <summary>
        /// Copies the chosen scene area onto the entity, numbers the device commands by their list
        /// position, then closes the dialog.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // If no area is selected, or the item is not an AreaEntity, the entity keeps its
            // current area.
            if (cbbSenceArea.SelectedItem != null)
            {
                AreaEntity area = cbbSenceArea.SelectedItem as AreaEntity;
                if (area != null)
                {
                    _entity.AreaID = area.AreaID;
                    _entity.AreaName = area.AreaName;
                }
            }

            // Numbers the commands from 1 in their current order, so gaps left by deletes and the
            // order set by the move buttons both end up in Index. Commands with indexes 1, 4, 6
            // become 1, 2, 3. The security and music lists are not numbered.
            int index = 1;
            foreach (SceneCommandEntity cmd in (this.DataContext as SceneEntity).SceneCommandList)
            {
                cmd.Index = index;
                index++;
            }

            // Setting DialogResult closes a window opened with ShowDialog and returns this value
            // to the caller.
            this.DialogResult = true;
        }

        /// <summary>
        /// The dialog only closes here. Items already added, removed or moved stay changed in the
        /// entity's lists.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// DragMove is only valid while the left mouse button is down, so it belongs in this
        /// handler.
        /// </summary>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// The last color picked from the picker image or from a swatch.
        /// </summary>
        private Color _SelectedColor;

        /// <summary>
        /// Stores only the Name of the chosen icon, and only when the icon dialog returns true.
        /// </summary>
        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            SelectIcon selectIcon = new SelectIcon("s");
            if (selectIcon.ShowDialog().Value)
            {
                (this.DataContext as SceneEntity).ImgIco = selectIcon.Result.Name;
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

		/// <summary>
		/// Returns one more than the highest existing Index, so the order holds even after deletes:
		/// indexes 1, 2, 5 give 6. A null or empty list gives 1.
		/// </summary>
		private int GetNextIndex(IList<SceneCommandEntity> list)
		{
			if (list == null || list.Count <= 0)
			{
				return 1;
			}
			else
			{
				int max = list.Select(item => item.Index).Max();
				return max + 1;
			}
		}

		/// <summary>
		/// Builds one entry from the current pickers and appends it to the list for the current
		/// mode. Every failed check shows a message and adds nothing.
		/// </summary>
		private void btnAddCmd_Click(object sender, RoutedEventArgs e)
        {
            SceneEntity entity = this.DataContext as SceneEntity;
            if (cbbSceneCommandType.SelectedItem == null)
            {
                MessageBox.Show(Application.Current.TryFindResource("MSG_ControlType").ToString());
                return;
            }
            if (cbbArea.SelectedItem == null)
            {
                MessageBox.Show(App.Resource("SelectRegionMessage_Common"));
                return;
            }

            // curModeType follows the three tab buttons and the type picked in cbbSceneCommandType.
            if (curModeType == 1)
            {
                SceneCommandEntity cmd = new SceneCommandEntity();
                if (cbbArea.SelectedItem == null)
                {
                    MessageBox.Show(Application.Current.TryFindResource("MSG_SelectArea").ToString());
                    return;
                }
                if (cbbDevice.SelectedItem == null)
                {
                    MessageBox.Show(Application.Current.TryFindResource("MSG_SelectDevice").ToString());
                    return;
                }
                // The command keeps both the area and the device. The value comes from the slider,
                // the color tag or the command picker, chosen by device type.
                cmd.AreaID = (cbbArea.SelectedItem as AreaEntity).AreaID;
                cmd.DeviceID = (cbbDevice.SelectedItem as DeviceEntity).ID;
                int devicetypeid = 0;
                if (cbbDevice.SelectedItem == null) return;
                devicetypeid = (cbbDevice.SelectedItem as DeviceEntity).DeviceTypeID;
                switch (devicetypeid)
                {
                    case 13:   //灯光
                    case 14:   //线控器
                    case 31:   //台灯
                    case 33:   //环境探测器
                        {
                            // The slider value is truncated toward zero before widening, so 63.8
                            // becomes 63.
                            cmd.CMDValue = Convert.ToInt64((int)sliderCommand.Value);
                            cmd.Description = Application.Current.TryFindResource("Exec").ToString() + string.Format("{0}{1}{2}", (cbbArea.SelectedItem as AreaEntity).AreaName, (cbbDevice.SelectedItem as DeviceEntity).DeviceName, cmd.CMDValue) + Application.Current.TryFindResource("Command").ToString();
                            break;
                        }
                    case 15:
                        {
                            // If no color has been picked yet, 255 is used. In ShowColor's packing
                            // this is G = 255 with R and B at 0.
                            if (gridColor.Tag == null) gridColor.Tag = 255;
                            cmd.CMDValue = Convert.ToInt64((int)gridColor.Tag);
                            cmd.Description = Application.Current.TryFindResource("Exec").ToString() + string.Format("{0}{1}{2}", (cbbArea.SelectedItem as AreaEntity).AreaName, (cbbDevice.SelectedItem as DeviceEntity).DeviceName, cmd.CMDValue) + Application.Current.TryFindResource("Command").ToString();

                            break;
                        }
                    default:
                        {
                            if (cbbCommand.SelectedItem == null)
                            {
                                MessageBox.Show(Application.Current.TryFindResource("MSG_SelectCommand").ToString());
                                return;
                            }
                            cmd.CommandID = (cbbCommand.SelectedItem as CommandEntity).ID;
                            // long.Parse throws a FormatException if CommandTypeValue is not a
                            // whole number.
                            cmd.CMDValue = long.Parse((cbbCommand.SelectedItem as CommandEntity).CommandTypeValue);
                            // The description shows the command's display name, while the device
                            // types above show the raw number.
                            cmd.Description = Application.Current.TryFindResource("Exec").ToString() + string.Format("{0}{1}{2}", (cbbArea.SelectedItem as AreaEntity).AreaName, (cbbDevice.SelectedItem as DeviceEntity).DeviceName, (cbbCommand.SelectedItem as CommandEntity).CommandTypeDisplayName) + Application.Current.TryFindResource("Command").ToString();
                            break;
                        }
                }

                cmd.Enabled = true;
                // A delay that does not parse, such as empty text, becomes 0, as does the security
                // delay.
                int delay = 0; int.TryParse(tbDaley.Text.Trim(), out delay);
                cmd.SceneCommandDelay = delay;
				// Index comes from the highest existing value, not from the count, so it stays
				// unique after deletes.
				cmd.Index = GetNextIndex(entity.SceneCommandList);
                entity.SceneCommandList.Add(cmd);
            }
            else if (curModeType == 2)
            {
                if (cbbSecurityCMD.SelectedItem == null)
                {
                    MessageBox.Show(Application.Current.TryFindResource("MSG_SelectSafeCommand").ToString());
                    return;
                }

                SceneSecurityEntity cmd = new SceneSecurityEntity();
                // The security area comes from cbbArea, the same picker the device tab uses.
                cmd.SecurityAreaID = (cbbArea.SelectedItem as AreaEntity).AreaID;
                cmd.AreaName = (cbbArea.SelectedItem as AreaEntity).AreaName;
                // SelectedValue is the boxed int key of the securityTypes dictionary, 1 or 2.
                cmd.SecurityCMD = (int)cbbSecurityCMD.SelectedValue;
                int delay = 0; int.TryParse(tbDaley.Text.Trim(), out delay);
                cmd.SecurityDelay = delay;
                entity.SceneSecurityList.Add(cmd);
            }
            else if (curModeType == 3)
            {
                if (cbbMusicName.SelectedItem == null)
                {
                    MessageBox.Show(App.Resource("SelectNameMessage_Common"));
                    return;
                }
                if (cbbMusicCMD.SelectedItem == null)
                {
                    MessageBox.Show(Application.Current.TryFindResource("MSG_SelectMusicCommand").ToString());
                    return;
                }
                if (cbbMusicPlay.SelectedItem == null)
                {
                    MessageBox.Show(Application.Current.TryFindResource("MSG_SelectMusicPlayType").ToString());
                    return;
                }

                SceneMusicEntity music = new SceneMusicEntity();
                music.Area = (cbbArea.SelectedItem as AreaEntity).AreaID;
                music.Mode = (int)cbbMusicPlay.SelectedValue;
                // Volume text that does not parse becomes 0.
                int volume = 0; int.TryParse(txtVolume.Text.Trim(), out volume);
                music.Volume = volume;
                //模式名称
                string strValue = "";
                // The same key lookup as in the constructor: Mode 3 reads "PlayMusic3".
                try { strValue = Application.Current.TryFindResource("PlayMusic" + music.Mode).ToString(); }
                catch { }
                music.Mode_Text = strValue;

                music.MusicCMD = (int)cbbMusicCMD.SelectedValue;
                string music_value = "";
                switch (music.MusicCMD)
                {
                    case 1:
                        music_value = Application.Current.TryFindResource("PlayMusic").ToString();
            						break;
                    case 2:
                        music_value = Application.Current.TryFindResource("Disable").ToString();
                        break;
                }
                music.MusicCMD_Text = music_value;

                // The music name is the selected line from the music file.
                music.MusicName = (string)cbbMusicName.SelectedValue;
                music.Mode = (int)cbbMusicPlay.SelectedValue;
                // Music entries get neither a delay nor an Index.
                entity.SceneMusicList.Add(music);
            }


        }

        /// <summary>
        /// Removes the item selected in the list for the current mode. Nothing happens if nothing
        /// is selected, and the remaining indexes are not changed until Save.
        /// </summary>
        private void btnDeleteCmd_Click(object sender, RoutedEventArgs e)
        {
            switch (curModeType)
            {
                case 1://设备控制
                    {
                        SceneCommandEntity cmd = lvDeviceCmd.SelectedItem as SceneCommandEntity;
                        if (cmd != null)
                        {
                            (this.DataContext as SceneEntity).SceneCommandList.Remove(cmd);
                        }
                        break;
                    }
                case 2://安防控制
                    {

                        SceneSecurityEntity cmd = lvSecurityCmd.SelectedItem as SceneSecurityEntity;
                        if (cmd != null)
                        {
                            (this.DataContext as SceneEntity).SceneSecurityList.Remove(cmd);
                        }
                        break;
                    }
                case 3://音乐控制
                    {
                        SceneMusicEntity cmd = lvMusic.SelectedItem as SceneMusicEntity;
                        if (cmd != null)
                        {
                            (this.DataContext as SceneEntity).SceneMusicList.Remove(cmd);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the input panel and list for one mode and hides the others. Any value other than 1
        /// to 3 changes nothing.
        /// </summary>
        private void selectTab(int index)
        {
            if (index == 1)
            {
                spDevice.Visibility = System.Windows.Visibility.Visible;
                // The device picker also stays visible for music (index 3), because music entries
                // are chosen per device.
                spDeviceName.Visibility = System.Windows.Visibility.Visible;
                spSecurity.Visibility = System.Windows.Visibility.Hidden;
                spMusic.Visibility = System.Windows.Visibility.Hidden;
                lvDeviceCmd.Visibility = System.Windows.Visibility.Visible;
                lvSecurityCmd.Visibility = System.Windows.Visibility.Hidden;
                lvMusic.Visibility = System.Windows.Visibility.Hidden;
                // The delay box is shown for devices and security. It is hidden for music, whose
                // entries have no delay.
                spDaley.Visibility = System.Windows.Visibility.Visible;

                btnDevice.Foreground = Brushes.White;
                btnSecurity.Foreground = Brushes.Black;
                btnMusic.Foreground = Brushes.Black;
                // The selected tab button gets white text on dark gray (76), and the others get
                // black text on light gray (210).
                btnDevice.Background = new SolidColorBrush(Color.FromRgb(76, 76, 76));
                btnSecurity.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
                btnMusic.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
            }
            else if (index == 2)
            {
                spDevice.Visibility = System.Windows.Visibility.Hidden;
                spDeviceName.Visibility = System.Windows.Visibility.Hidden;
                spSecurity.Visibility = System.Windows.Visibility.Visible;
                spMusic.Visibility = System.Windows.Visibility.Hidden;
                lvDeviceCmd.Visibility = System.Windows.Visibility.Hidden;
                lvSecurityCmd.Visibility = System.Windows.Visibility.Visible;
                lvMusic.Visibility = System.Windows.Visibility.Hidden;
                spDaley.Visibility = System.Windows.Visibility.Visible;

                btnDevice.Foreground = Brushes.Black;
                btnSecurity.Foreground = Brushes.White;
                btnMusic.Foreground = Brushes.Black;
                btnDevice.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
                btnSecurity.Background = new SolidColorBrush(Color.FromRgb(76, 76, 76));
                btnMusic.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
            }
            else if (index == 3)
            {
                spDevice.Visibility = System.Windows.Visibility.Hidden;
                spDeviceName.Visibility = System.Windows.Visibility.Visible;
                spSecurity.Visibility = System.Windows.Visibility.Hidden;
                spMusic.Visibility = System.Windows.Visibility.Visible;
                lvDeviceCmd.Visibility = System.Windows.Visibility.Hidden;
                lvSecurityCmd.Visibility = System.Windows.Visibility.Hidden;
                lvMusic.Visibility = System.Windows.Visibility.Visible;
                // Music entries take no delay, so the delay panel is hidden.
                spDaley.Visibility = System.Windows.Visibility.Hidden;

                btnDevice.Foreground = Brushes.Black;
                btnSecurity.Foreground = Brushes.Black;
                btnMusic.Foreground = Brushes.White;
                btnDevice.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
                btnSecurity.Background = new SolidColorBrush(Color.FromRgb(210, 210, 210));
                btnMusic.Background = new SolidColorBrush(Color.FromRgb(76, 76, 76));
            }
        }

        /// <summary>
        /// Only the mode and the visible panels change here. The control-type combo box is left as
        /// it is.
        /// </summary>
        private void btnDevice_Click(object sender, RoutedEventArgs e)
        {
            curModeType = 1;
            selectTab(1);
        }

        private void btnSecurity_Click(object sender, RoutedEventArgs e)
        {
            curModeType = 2;
            selectTab(2);
        }

        private void btnMusic_Click(object sender, RoutedEventArgs e)
        {
            curModeType = 3;
            selectTab(3);
        }

        private void cbbSceneCommandType_SelectionChanged(object sender, SelectionChangedEventArgs e) //选择场景中控制类型
        {
            // SelectedValue is a boxed int key, so Equals compares it against the int literals.
            // The chosen type is also the tab Add works on; the keys are only 1 to 3.
            curModeType = (int)cbbSceneCommandType.SelectedValue;
            if (cbbSceneCommandType.SelectedValue.Equals(1))
            {
                selectTab(1);
            }
            else if (cbbSceneCommandType.SelectedValue.Equals(2))
            {
                selectTab(2);
            }
            else if (cbbSceneCommandType.SelectedValue.Equals(3))
            {
                selectTab(3);
            }
        }

        /// <summary>
        /// Sends the relate command for a scene that has already been stored. The reply is handled
        /// asynchronously in Completed.
        /// </summary>
        private void RelateButton_Click(object sender, RoutedEventArgs e)
        {
            SceneEntity entity = this.DataContext as SceneEntity;
            // SceneID 0 means the scene has no stored ID yet, so the user gets a message and
            // nothing is sent.
            if (entity.SceneID == 0)
            {
                MessageBox.Show(Application.Current.TryFindResource("MSG_SaveArea").ToString());
                return;
            }
            // The command string is built from the whole entity, including its current lists.
            string command = Commun.CommandHelper.GenerateSceneRelateString(entity);

            Commun.SocketAsyncEventArgs args = new Commun.SocketAsyncEventArgs();
            // Runs when the send finishes. On an error nothing is shown.
            args.Completed += (seg) =>
            {
                if (args.Error != null)
                    return;
                String reply = args.Data.ToString();
                // A message appears only for this exact reply string. Any other reply is ignored.
                if (reply == "*EVLEBEX*OK#")
                    MessageBox.Show(Application.Current.TryFindResource("Link").ToString() + string.Format("{0}", Commun.CommandHelper2.ReceiptMessageConverter(reply)));
            };

            // Returns at once; the outcome only arrives through the Completed handler above.
            commonHelper.SendAsync(command, args);
        }

        /// <summary>
        /// Reloads the chosen area's devices into its own DeviceList. The filter depends on
        /// curModeType at the time of the pick, so after switching tabs the list stays as it was
        /// until an area is picked again.
        /// </summary>
        private void cbbArea_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The device selection is reset before the list is rebuilt.
            cbbDevice.SelectedIndex = 0;
            if (cbbArea.SelectedItem == null) return;
            AreaEntity area = cbbArea.SelectedItem as AreaEntity;
            if (area == null) return;
            // The list is cleared and refilled in place, so the same collection object is kept.
            area.DeviceList.Clear();
            switch (curModeType)
            {
                case 1:
                case 2:
                    // Device and security modes load every device in the area. The filter text is
                    // built by joining the numeric AreaID into the string.
                    List<DeviceEntity> deviceList = DataManager.GetDeviceEntityList(" And Devices.AreaID=" + area.AreaID, "");
                    if (deviceList != null)
                    {
                        for (int i = 0; i < deviceList.Count; i++)
                        {
                            area.DeviceList.Add(deviceList[i]);
                        }
                    }
                    break;
                case 3:
                    // Music mode adds a DeviceTypeID filter to the area filter.
                    List<DeviceEntity> listDevices = DataManager.GetDeviceEntityList(" And Devices.AreaID=" + area.AreaID + " and Devices.DeviceTypeID=63", "");
                    if (listDevices != null)
                    {
                        for (int i = 0; i < listDevices.Count; i++)
                        {
                            area.DeviceList.Add(listDevices[i]);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the chosen device's music names, then shows the slider, color picker or command
        /// picker that Add reads for its device type.
        /// </summary>
        private void cbbDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The command selection is reset before anything else is checked.
            cbbCommand.SelectedIndex = 0;
            int deviceTypeId = 0;
            if (cbbDevice.SelectedItem == null) return;
            DeviceEntity dev = cbbDevice.SelectedItem as DeviceEntity;

            //获取音乐文件
            LoadMusicFiles(dev.ID);

            deviceTypeId = (cbbDevice.SelectedItem as DeviceEntity).DeviceTypeID;
            // These cases match those in btnAddCmd_Click. A type moved from one group to another
            // must change in both places.
            switch (deviceTypeId)
            {
                case 13://灯光
                case 14://线控器
                case 31:
                case 33://环境探测器
                    {
                        spSlider.Visibility = System.Windows.Visibility.Visible;
                        cbbCommand.Visibility = System.Windows.Visibility.Hidden;
                        spColorPicker.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    }
                case 15://彩灯
                    spSlider.Visibility = System.Windows.Visibility.Hidden;
                    cbbCommand.Visibility = System.Windows.Visibility.Hidden;
                    spColorPicker.Visibility = System.Windows.Visibility.Visible;
                    break;
                default:
                    {
                        spSlider.Visibility = System.Windows.Visibility.Hidden;
                        cbbCommand.Visibility = System.Windows.Visibility.Visible;
                        spColorPicker.Visibility = System.Windows.Visibility.Hidden;
                        // Commands are fetched only while the device's list is empty and are kept
                        // on the device object. A fetch that returns nothing is tried again on the
                        // next pick.
                        if ((cbbDevice.SelectedItem as DeviceEntity).CommandList.Count == 0)
                        {
                            List<CommandEntity> commandList = DataManager.GetCommandEntityList(" And DeviceTypeID=" + deviceTypeId + " And DeviceID=0", "");
                            if (commandList != null)
                            {
                                for (int i = 0; i < commandList.Count; i++)
                                {
                                    dev.CommandList.Add(commandList[i]);
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Moves the selected item up one place in the list for the current mode. The first item
        /// stays where it is. Index only changes when Save numbers the list.
        /// </summary>
        private void btnMoveUP_Click(object sender, RoutedEventArgs e)
        {
            switch (curModeType)
            {
                case 1:
                    SceneCommandEntity cmd = lvDeviceCmd.SelectedItem as SceneCommandEntity;
                    if (cmd != null)
                    {
                        // With [A, B, C] and C selected, index 2 moves to 1 and the list becomes
                        // [A, C, B].
                        int index = (this.DataContext as SceneEntity).SceneCommandList.IndexOf(cmd);
                        if (index == 0)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneCommandList.Move(index, index - 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
                case 2:
                    SceneSecurityEntity SecurityCmd = lvSecurityCmd.SelectedItem as SceneSecurityEntity;
                    if (SecurityCmd != null)
                    {
                        int index = (this.DataContext as SceneEntity).SceneSecurityList.IndexOf(SecurityCmd);
                        if (index == 0)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneSecurityList.Move(index, index - 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
                case 3:
                    SceneMusicEntity MusicCmd = lvMusic.SelectedItem as SceneMusicEntity;
                    if (MusicCmd != null)
                    {
                        int index = (this.DataContext as SceneEntity).SceneMusicList.IndexOf(MusicCmd);
                        if (index == 0)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneMusicList.Move(index, index - 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
            }
        }

        /// <summary>
        /// Moves the selected item down one place. The last item stays where it is, and a missing
        /// selection shows a message.
        /// </summary>
        private void btnMoveDown_Click(object sender, RoutedEventArgs e)
        {
            switch (curModeType)
            {
                case 1:
                    SceneCommandEntity cmd = lvDeviceCmd.SelectedItem as SceneCommandEntity;
                    if (cmd != null)
                    {
                        int index = (this.DataContext as SceneEntity).SceneCommandList.IndexOf(cmd);
                        // Count - 1 is the last position. For an item already there, the move
                        // stops.
                        if (index == (this.DataContext as SceneEntity).SceneCommandList.Count - 1)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneCommandList.Move(index, index + 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
                case 2:
                    SceneSecurityEntity SecurityCmd = lvSecurityCmd.SelectedItem as SceneSecurityEntity;
                    if (SecurityCmd != null)
                    {
                        int index = (this.DataContext as SceneEntity).SceneSecurityList.IndexOf(SecurityCmd);
                        if (index == (this.DataContext as SceneEntity).SceneSecurityList.Count - 1)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneSecurityList.Move(index, index + 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
                case 3:
                    SceneMusicEntity MusicCmd = lvMusic.SelectedItem as SceneMusicEntity;
                    if (MusicCmd != null)
                    {
                        int index = (this.DataContext as SceneEntity).SceneMusicList.IndexOf(MusicCmd);
                        if (index == (this.DataContext as SceneEntity).SceneMusicList.Count - 1)
                        {
                            return;
                        }
                        (this.DataContext as SceneEntity).SceneMusicList.Move(index, index + 1);
                    }
                    else
                    {
                        MessageBox.Show(App.Resource("MSG_ChooseRowAndMove"));

                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the color under the picker and applies it with the current opacity.
        /// </summary>
        private void imgColorPicker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _SelectedColor = imgColorPicker.SelectedColor;
            ShowColor(_SelectedColor);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border swatch = sender as Border;
            if (swatch == null) return;
            // A SolidColorBrush's text form is a "#AARRGGBB" string, which ColorConverter parses
            // back into a Color. The alpha part has no effect in ShowColor.
            _SelectedColor = (Color)ColorConverter.ConvertFromString(swatch.Background.ToString());
            ShowColor(_SelectedColor);
        }

        /// <summary>
        /// Stores the opacity-scaled color as a packed integer in gridColor.Tag for Add to read,
        /// and shows the same scaled color as a preview.
        /// </summary>
        private void ShowColor(Color color)
        {
            // Slider value truncated to a whole percentage. The packing below treats it as 0 to
            // 100.
            int opacity = (int)sliderOpacity.Value;

            // Packs the color into one integer with B in bits 16-23, R in bits 8-15 and G in bits
            // 0-7, each channel scaled by the opacity percentage using integer division before it is
            // shifted, so no fraction spills into the next byte. For pure red at opacity 100:
            // 0*65536 + 255*256 + 0 = 65280.
            int packedColor = (color.B * opacity / 100 * (int)Math.Pow(2, 16)) + (color.R * opacity / 100 * (int)Math.Pow(2, 8)) + (color.G * opacity / 100 * (int)Math.Pow(2, 0));
            // btnAddCmd_Click reads this tag as CMDValue for device type 15.
            gridColor.Tag = packedColor;
            Color c;
            c = new Color();
            // Alpha stays at 255, so a lower opacity shows as a darker color, not a see-through
            // one.
            c.A = 255;
            // Unpacks the channels from the same bit positions. Red at opacity 50 gives 255*50/100
            // = 127, packed as 127*256 = 32512, and (32512 >> 8) & 0xFF returns 127 to R.
            c.B = (byte)((packedColor >> 16) & 0xFF);
            c.R = (byte)((packedColor >> 8) & 0xFF);
            c.G = (byte)((packedColor >> 0) & 0xFF);
            gridColor.Background = new SolidColorBrush(c);
        }
    }
}
