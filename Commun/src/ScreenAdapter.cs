/*
 * Switches a WPF window between two sizes and recenters it on the primary work area. Each size is
 * a fixed target clamped to the work area: 1100×800 for Normal and 1400×1000 for Max. The
 * constructor applies the Normal size without moving the window. Each SetWindowState call flips
 * the state, and the private setter resizes at once and then animates Left and Top to the centered
 * position over 800 ms.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace Commun
{
    /// <summary>
    /// Normal 正常显示
    /// Max 全屏显示
    /// </summary>
    public enum ScreenState
    {
        Normal = 0,
        Max = 1
    }

    public class ScreenAdapter
    {
        /// <summary>
        /// Backing field; the constructor writes it directly, so construction resizes the window
        /// without starting an animation.
        /// </summary>
        private ScreenState _windowState;


        private Window CurWindow { get; set; }


        public ScreenState WindowState 
        {
            get
            {
                return _windowState;
            }
            private set
            {
                // Only one branch runs per assignment. The size is set before GetLeft and GetTop,
                // which read the new Width and Height to compute the centered position.
                _windowState = value;

                
                if (_windowState == ScreenState.Normal)
                {
                    this.CurWindow.Width = DefaultWidth;
                    this.CurWindow.Height = DefaultHeight;
                    double left = GetLeft(this.CurWindow.Width);
                    double top = GetTop(this.CurWindow.Height);

                    DoubleAnimation leftAnimation = new DoubleAnimation
                    {
                        Duration = System.TimeSpan.FromMilliseconds(800),
                        To = left,                                      //最终位置
                    };

                    DoubleAnimation topAnimation = new DoubleAnimation
                    {
                        Duration = System.TimeSpan.FromMilliseconds(800),
                        To = top,                                 //最终位置
                    };

                    // With DoubleAnimation's default HoldEnd fill, Left and Top stay held at the
                    // animated values after the 800 ms, so later direct assignments to them have
                    // no visible effect until the animation is removed.
                    this.CurWindow.BeginAnimation(Window.LeftProperty, leftAnimation);
                    this.CurWindow.BeginAnimation(Window.TopProperty, topAnimation);
                }
                if (_windowState == ScreenState.Max)
                {
                    this.CurWindow.Width = MaxWidth;
                    this.CurWindow.Height = MaxHeight;
                    double left = GetLeft(this.CurWindow.Width);
                    double top = GetTop(this.CurWindow.Height);

                    DoubleAnimation leftAnimation = new DoubleAnimation
                    {
                        Duration = System.TimeSpan.FromMilliseconds(800),
                        To = left,                                      //最终位置
                    };

                    DoubleAnimation topAnimation = new DoubleAnimation
                    {
                        Duration = System.TimeSpan.FromMilliseconds(800),
                        To = top,                                 //最终位置
                    };

                    this.CurWindow.BeginAnimation(Window.LeftProperty, leftAnimation);
                    this.CurWindow.BeginAnimation(Window.TopProperty, topAnimation);
                }

            }
        }

        /// <summary>
        /// Clamping to the work area means that on a 1366×728 work area, Normal becomes 1100×728
        /// and Max becomes 1366×728.
        /// </summary>
        public double DefaultWidth
        {
            get 
            {
                double width = 1100;
                if (width > SystemParameters.WorkArea.Width)
                    width = SystemParameters.WorkArea.Width;
                return width;
                    
            }
        }
        public double DefaultHeight
        {
            get
            {
                double height = 800;
                if (height > SystemParameters.WorkArea.Height)
                    height = SystemParameters.WorkArea.Height;
                return height;
            }
        }

        public double MaxWidth
        {
            get
            {
                double width = 1400;
                if (width > SystemParameters.WorkArea.Width)
                    width = SystemParameters.WorkArea.Width;
                return width;
            }
        }

        public double MaxHeight
        {
            get
            {
                double height = 1000;
                if (height > SystemParameters.WorkArea.Height)
                    height = SystemParameters.WorkArea.Height;
                return height;
            }
        }

        public ScreenAdapter(Window CurWindow)
        {
            this.CurWindow = CurWindow;
            _windowState = ScreenState.Normal;
            this.CurWindow.Width = DefaultWidth;
            this.CurWindow.Height = DefaultHeight;
        }

        /// <summary>
        /// Normal goes to Max and Max back to Normal, and each assignment runs the setter's resize
        /// and animation.
        /// </summary>
        public void SetWindowState()
        {
            if (this.WindowState == ScreenState.Normal)
            {
                this.WindowState = ScreenState.Max;
            }
            else
            {
                this.WindowState = ScreenState.Normal;
            }
        }

        private double GetLeft(double CurWidth)
        {
            // Half the free horizontal space, or 0 when the window fills or exceeds the work area:
            // a 1920-wide work area and a 1400-wide window give (1920 - 1400) / 2 = 260.
            double left = SystemParameters.WorkArea.Width - CurWidth;
            double result = 0;
            if (left > 0)
                result = left / 2;
            if (result < 0)
                result = 0;
            return result;
        }

        private double GetTop(double CurHeight)
        {
            double top = SystemParameters.WorkArea.Height - CurHeight;
            double result = 0;
            if (top > 0)
                result = top / 2;
            if (result < 0)
                result = 0;
            return result;
        }
    }
}
