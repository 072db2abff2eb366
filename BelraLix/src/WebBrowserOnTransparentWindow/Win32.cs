/*
 * Declares the user32 ClientToScreen and MoveWindow calls and a POINT struct laid out as the
 * native X, Y pair, so WPF coordinates can be converted to screen positions and windows moved.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace WebBrowserOnTransparentWindow
{
    internal static class Win32
    {
        [DllImport("user32.dll", EntryPoint = "ClientToScreen")]
        internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll", EntryPoint = "MoveWindow")]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        /// <summary>
        /// Field order X then Y matches the native POINT that ClientToScreen fills by reference.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }

            public POINT(Point pt)
            {
                // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4.
                X = Convert.ToInt32(pt.X);
                Y = Convert.ToInt32(pt.Y);
            }
        }
    }
}
