/*
 * Sets up the application's shared state at start-up. ApplicationStartup reads the
 * paramerterHelper resource, loads its parameter table and builds the language helper. It then
 * runs the update check, and either shuts down or creates the tray helper that ApplicationExit
 * hides. GetBroadcastIp reads the static ParameterHelper, so it needs start-up to have run first.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media.Animation;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// App.xaml 的交互逻辑：加载系统参数和语言，检查更新，显示托盘图标；随后打开登录窗口。
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 系统参数，即应用资源 "paramerterHelper"
        /// </summary>
        public static ParameterHelper ParameterHelper { get; set; }

        /// <summary>
        /// 当前主窗口（登录窗口，登录后为主窗体）
        /// </summary>
        public static Window CurrentMainWindow { get; set; }

        public static LanguageHelper LanguageHelper { get; private set; }

        private static NotifyHelper _notifyHelper;

        /// <summary>
        /// 当前语言的文字资源，找不到时为空串
        /// </summary>
        public static string Resource(string key)
        {
            return Convert.ToString(Current.TryFindResource(key));
        }

        /// <summary>
        /// 淡出后关闭窗口
        /// </summary>
        public static void ColseWindowForOpacityDoubleAnimation(Window window)
        {
            DoubleAnimation animation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(300));
            animation.Completed += (sender, e) => window.Close();
            // Close runs from Completed, so the window stays open during the 300 ms fade from its
            // current opacity to 0.
            window.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// 主机所在网段的广播地址（由参数 HostIP、HostSubnetMask 计算）
        /// </summary>
        public static IPEndPoint GetBroadcastIp(int port)
        {
            try
            {
                string broadcast = SearchHost.GetBroadcast(ParameterHelper.HostIP, ParameterHelper.HostSubnetMask);
                return new IPEndPoint(IPAddress.Parse(broadcast), port);
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                // Any exception from computing or parsing the address is logged, and the caller
                // gets null instead, so callers must check for null.
                return null;
            }
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            ParameterHelper = (ParameterHelper)Resources["paramerterHelper"];
            ParameterHelper.GetParameterTableAllData();
            LanguageHelper = new LanguageHelper();

            IUpdateProgram updateProgram = new UpdateHelper();
            // StratAutoProgram is called only when IsUpdateDeal returns true. A true Result shuts
            // the application down before the tray helper is created, which is why ApplicationExit
            // checks _notifyHelper for null.
            if (updateProgram.IsUpdateDeal() && updateProgram.StratAutoProgram().Result)
            {
                Shutdown();
                return;
            }

            _notifyHelper = new NotifyHelper();
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            if (_notifyHelper != null)
                _notifyHelper.HideNotify();
        }
    }
}
