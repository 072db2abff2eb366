/*
 * Extends the DWM glass frame into a WPF window's client area. The requested margins are scaled
 * from 96-DPI units to the window's device DPI before DwmExtendFrameIntoClientArea is called.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Security;


namespace Commun
{
    /// <summary>
    /// Field order matches the native MARGINS struct (left, right, top, bottom), which the P/Invoke
    /// passes by reference.
    /// </summary>
    public struct Margins
    {
        public int LeftWidth;
        public int RightWidth;
        public int TopHeight;
        public int BottomHeight;
    }
    public class VistaGlassHelper
    {
        [DllImport("DwmApi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref Margins pMarInset);

        public static bool HasGlassEffect
        {
            get
            {
                // Vista through Windows 8.1 report major version 6, so this is true only for later
                // reported versions.
                return Environment.OSVersion.Version.Major > 6;
            }
        }


        public static Margins GetDpiMargins(IntPtr hwnd, int Left, int Right, int Top, int Bottom)
        {
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(hwnd);    //get   dpi   by  the  graphics   object   of  WinForm
            float dpix = g.DpiX;
            float dpiy = g.DpiY;
            // Scale is DpiX / 96: at 144 DPI a margin of 10 becomes 15, and the default -1 becomes
            // -1.5, which Convert.ToInt32 rounds to even as -2. Any negative margin makes the
            // whole window glass.
            Margins m = new Margins()
            {
                LeftWidth = Convert.ToInt32(Left * (dpix / 96)),
                RightWidth = Convert.ToInt32(Right * (dpix / 96)),
                TopHeight = Convert.ToInt32(Top * (dpix / 96)),
                BottomHeight = Convert.ToInt32(Bottom * (dpix / 96)),
            };
            return m;
        }

        public static int GlassEffect(Window CurWindow, int Left = -1, int Right = -1, int Top = -1, int Bottom = -1)
        {
            try
            {
                var hwnd = new WindowInteropHelper(CurWindow).Handle;

                Margins m = GetDpiMargins(hwnd, Left, Right, Top, Bottom);

                return DwmExtendFrameIntoClientArea(hwnd, ref m);
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                return 0;
            }
        }
    }
}
