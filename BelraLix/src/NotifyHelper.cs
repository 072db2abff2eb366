/*
 * Owns the system tray icon and its right-click menu. The constructor creates the NotifyIcon first
 * and loads its icon from UserImages\Notify.ico under the base directory. It then builds five menu
 * items whose Tag strings are the keys that the shared ClickMenuItemEvent handler switches on.
 * Hovering resets the tooltip, and a double click shows or collapses the main window. The menu
 * switches language, restarts, turns auto login off or quits, and its labels are re-read from
 * App.Resource after each language change.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Commun;
using Data;

namespace BelraLix
{
    public class NotifyHelper
    {
        #region 属性

        private string _notifyIconPath;

        public string NotifyIconPath
        {
            get { return _notifyIconPath; }
            // A missing file leaves the tray without an icon and writes a log entry rather than
            // throwing. The setter writes to CurrentNotifyIcon, so the icon object must already
            // exist.
            set
            {
                _notifyIconPath = value;
                if (File.Exists(_notifyIconPath))
                {
                    CurrentNotifyIcon.Icon = new System.Drawing.Icon(_notifyIconPath);
                }
                else
                {
                    CurrentNotifyIcon.Icon = null;
                    Logs.LogWrite("找不到系统托盘图标");
                }
            }
        }

        private NotifyIcon _currentNotifyIcon;

        public NotifyIcon CurrentNotifyIcon
        {
            get { return _currentNotifyIcon; }
            private set { _currentNotifyIcon = value; }
        }

        private MenuItem _chineseMenuItem;

        private MenuItem ChineseMenuItem
        {
            get { return _chineseMenuItem; }
            set { _chineseMenuItem = value; }
        }

        private MenuItem _englishMenuItem;

        private MenuItem EnglishMenuItem
        {
            get { return _englishMenuItem; }
            set { _englishMenuItem = value; }
        }

        private MenuItem _restartMenuItem;

        private MenuItem RestartMenuItem
        {
            get { return _restartMenuItem; }
            set { _restartMenuItem = value; }
        }

        private MenuItem _autoLoginItem;

        private MenuItem AutoLoginItem
        {
            get { return _autoLoginItem; }
            set { _autoLoginItem = value; }
        }


        private MenuItem _quitMenuItem;

        private MenuItem QuitMenuItem
        {
            get { return _quitMenuItem; }
            set { _quitMenuItem = value; }
        }

        #endregion

        #region 构造方法

        public NotifyHelper()
        {
            // Created before NotifyIconPath is assigned below, because that setter writes
            // CurrentNotifyIcon.Icon.
            this.CurrentNotifyIcon = new NotifyIcon();
            this.CurrentNotifyIcon.Visible = true;

            var notifyfullPath = AppDomain.CurrentDomain.BaseDirectory + "UserImages\\Notify.ico";

            this.NotifyIconPath = notifyfullPath;

            #region 菜单项,添加事件

            this.ChineseMenuItem = new MenuItem();
            this.ChineseMenuItem.Click += ClickMenuItemEvent;
            // Tag values must match the case labels in ClickMenuItemEvent; any other tag falls to
            // the default branch and does nothing.
            this.ChineseMenuItem.Tag = "Chinese";
            // Only the item for the current language starts checked.
            if (App.LanguageHelper.CurrentLanguage == LanguageType.Chinses)
                this.ChineseMenuItem.Checked = true;

            this.EnglishMenuItem = new MenuItem();
            this.EnglishMenuItem.Click += ClickMenuItemEvent;
            this.EnglishMenuItem.Tag = "English";
            if (App.LanguageHelper.CurrentLanguage == LanguageType.English)
                this.EnglishMenuItem.Checked = true;

            this.RestartMenuItem = new MenuItem();
            this.RestartMenuItem.Click += ClickMenuItemEvent;
            this.RestartMenuItem.Tag = "Restart";

            this.AutoLoginItem = new MenuItem();
            this.AutoLoginItem.Click += ClickMenuItemEvent;
            this.AutoLoginItem.Tag = "AutoLogin";


            this.QuitMenuItem = new MenuItem();
            this.QuitMenuItem.Click += ClickMenuItemEvent;
            this.QuitMenuItem.Tag = "Quit";

            // Called only after all five items exist, since it sets the text of each of them.
            this.UpdataMenuItemText();

            #endregion

            #region 添加右键菜单,双击,及事件

            this.CurrentNotifyIcon.ContextMenu = new ContextMenu(new[]
                    {
                        this.ChineseMenuItem, this.EnglishMenuItem,
                        this.RestartMenuItem,
                        this.AutoLoginItem,
                        this.QuitMenuItem
                    });
            // Each mouse move restores the default tooltip, so a message set through
            // UpdataNotifyText shows only until the next hover.
            this.CurrentNotifyIcon.MouseMove += (x, y) =>
                {
                    this.UpdataNotifyText("");
                };

            this.CurrentNotifyIcon.MouseDoubleClick += this.DoubleClickNotifyEvent;

            #endregion
        }

        #endregion

        #region 公共方法

        public void HideNotify()
        {
            CurrentNotifyIcon.Visible = false;
        }

        /// <summary>
        /// 更新提示框文字
        /// </summary>
        public void UpdataNotifyText(string Message = "")
        {
            var text = App.Resource("NotifyMessage3_Common") + "\r\n" +
                       App.Resource("NotifyMessage2_Common") + ConfigurationManager.AppSettings["Version"];

            // An empty message selects the default text, built from two resources and the Version
            // app setting.
            if (Message != "")
                CurrentNotifyIcon.Text = Message;
            else
                CurrentNotifyIcon.Text = text;
        }

        /// <summary>
        /// 最小化系统
        /// </summary>
        public void MinSystem(int time = 100)
        {
            var title = App.Resource("MessageTilp_Common");
            var message = App.Resource("NotifyMessage4_Common");

            // time is the balloon timeout in milliseconds handed to ShowBalloonTip.
            CurrentNotifyIcon.ShowBalloonTip(time, title, message, ToolTipIcon.Info);
        }
        #endregion

        #region 私有方法

        /// <summary>
        /// 每个菜单点击事件
        /// </summary>
        private void ClickMenuItemEvent(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            // Set before the tag is checked, so every menu choice, even one cancelled with No,
            // leaves the main window visible.
            App.CurrentMainWindow.Visibility = Visibility.Visible;
            switch (menuItem.Tag.ToString())
            {
                case "Chinese":
                    App.LanguageHelper.CurrentLanguage = LanguageType.Chinses;
                    // Both Checked flags are set so exactly one language stays checked, then the
                    // labels are re-read from resources.
                    this.ChineseMenuItem.Checked = true;
                    this.EnglishMenuItem.Checked = false;
                    this.UpdataMenuItemText();
                    break;
                case "English":
                    App.LanguageHelper.CurrentLanguage = LanguageType.English;
                    this.EnglishMenuItem.Checked = true;
                    this.ChineseMenuItem.Checked = false;
                    this.UpdataMenuItemText();
                    break;
                case "Restart":
                    var restartReslut = System.Windows.MessageBox.Show(App.Resource("ChangerUserMessage_MainWindow"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (restartReslut == MessageBoxResult.No)
                        return;
                    // A new instance is requested before the current main window is closed with
                    // the opacity animation.
                    System.Windows.Forms.Application.Restart();
                    App.ColseWindowForOpacityDoubleAnimation(App.CurrentMainWindow);
                    break;
                case "AutoLogin":
                    // Only writes IsAutoLogin as False in the parameter table; nothing else
                    // changes at once.
                    ParameterTableHelper.UpdateParaValue("IsAutoLogin", "False");
                    break;
                case "Quit":
                    var quitReslut = System.Windows.MessageBox.Show(App.Resource("QuitMessage_Common"), App.Resource("MessageTilp_Common"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                    if (quitReslut == MessageBoxResult.No)
                        return;
                    // Quitting goes through the same closing call as Restart, without requesting a
                    // new instance.
                    App.ColseWindowForOpacityDoubleAnimation(App.CurrentMainWindow);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 任务栏双击事件
        /// </summary>
        private void DoubleClickNotifyEvent(object sender, MouseEventArgs e)
        {
            // Ignored while two or more windows are open, so the main window is toggled only when
            // it is the sole window.
            if (System.Windows.Application.Current.Windows.Count >= 2)
                return;

            // Collapsed rather than hidden; the next double click makes it visible again.
            if (App.CurrentMainWindow.Visibility == Visibility.Visible)
            {
                App.CurrentMainWindow.Visibility = Visibility.Collapsed;
            }
            else
            {
                App.CurrentMainWindow.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 更新菜单文字
        /// </summary>
        private void UpdataMenuItemText()
        {
            this.ChineseMenuItem.Text = App.Resource("Chinses_Common");
            this.EnglishMenuItem.Text = App.Resource("English_Common");

            this.RestartMenuItem.Text = App.Resource("ChangerUser_MainWindow");
            this.AutoLoginItem.Text = App.Resource("Message6_MainWindow");
            this.QuitMenuItem.Text = App.Resource("QuitSystem_Common");
        }

        #endregion
    }
}
