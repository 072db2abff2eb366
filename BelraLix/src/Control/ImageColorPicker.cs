/*
 * Maps the click position on the stretched control back to a bitmap pixel and reads that one
 * pixel. It stores the pixel as SelectedColor, then passes the event on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelraLix.Control
{
    /// <summary>
    /// 图片取色器：点击色板图片，SelectedColor 为点击处像素的颜色。
    /// 在窗口的 MouseLeftButtonDown 处理之前取色，处理程序读到的即是新颜色。
    /// </summary>
    public class ImageColorPicker : Image
    {
        public Color SelectedColor { get; private set; }

        public ImageColorPicker()
        {
            this.Source = new BitmapImage(new Uri("pack://application:,,,/Image/ColorPicker.png"));
            this.Stretch = Stretch.Fill;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            BitmapSource source = this.Source as BitmapSource;
            if (source != null && this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                Point point = e.GetPosition(this);
                // Control coordinates are scaled to pixels and clamped to the bitmap. For example,
                // a 200-wide control over a 100-pixel bitmap maps X 150 to 75, and maps X 200 to
                // 100, which is clamped to 99.
                int x = Math.Min(source.PixelWidth - 1, Math.Max(0, (int)(point.X * source.PixelWidth / this.ActualWidth)));
                int y = Math.Min(source.PixelHeight - 1, Math.Max(0, (int)(point.Y * source.PixelHeight / this.ActualHeight)));
                byte[] pixel = new byte[4];
                // Converting to Bgra32 gives a fixed 4-byte layout whatever the source format, so
                // the bytes are blue, green, red, alpha.
                new FormatConvertedBitmap(source, PixelFormats.Bgra32, null, 0).CopyPixels(new Int32Rect(x, y, 1, 1), pixel, 4, 0);
                this.SelectedColor = Color.FromArgb(pixel[3], pixel[2], pixel[1], pixel[0]);
            }
            base.OnMouseLeftButtonDown(e);
        }
    }
}
