/*
 * Lets the user pick an icon image from the UserImages folder next to the executable and returns
 * it in Result. On Loaded, GetImages collects .png and .ico files, optionally only those whose
 * names start with the category given to the constructor, and CreateImage turns each one into a
 * clickable 60 by 60 thumbnail. Clicking a thumbnail outlines it in red, clears the previous
 * outline, shows its details and stores it as Result. OK closes with DialogResult true only if
 * something was picked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Media;
namespace BelraLix
{
    /// <summary>
    /// SelectIcon.xaml 的交互逻辑
    /// </summary>
    public partial class SelectIcon : Window
    {

        /// <summary>
        /// When null or empty, every image file is listed; otherwise only file names starting with
        /// this text.
        /// </summary>
        private string _ImageCategory { get; set; }
        /// <summary>
        /// Resolved from the running executable's folder, so it does not depend on the current
        /// working directory.
        /// </summary>
        private string _filePath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\UserImages\\";
        private List<IconImage> _imageList = new List<IconImage>();
        private IconImage _result;
        public IconImage Result
        {
            get { return _result; }
            set { _result = value; }
        }
        public SelectIcon()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SelectIcon_Loaded);
        }
        public SelectIcon(string imageCategory)
        {
            InitializeComponent();
            _ImageCategory = imageCategory;
            this.Loaded += new RoutedEventHandler(SelectIcon_Loaded);
        }
        #region SelectIconLoaded
        private void SelectIcon_Loaded(object sender, RoutedEventArgs e)
        {
            GetImages();
            CreateImage();
        }
        #endregion

        #region image_MouseDown
        /// <summary>
        /// Remembers the last outlined border, so that only one thumbnail is highlighted at a time.
        /// </summary>
        private Border _lastSelectBor = null;
        private void image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_lastSelectBor != null)
            {
                _lastSelectBor.BorderBrush = null;
                _lastSelectBor.BorderThickness = new Thickness(0);
            }
            var img = sender as Image;

            // Each Image sits directly inside a Border created by CreateImage, which is why its
            // Parent can be used as a Border.
            var bor = img.Parent as Border;
            bor.BorderBrush = Brushes.Red;
            bor.BorderThickness = new Thickness(1);
            _lastSelectBor = bor;

            brdDetail.DataContext = img.Tag;
            // The IconImage was stored in the Tag by CreateImage, so the selection and the detail
            // panel refer to the same object.
            Result = img.Tag as IconImage;
        }
        #endregion
        #region OKButton_Click
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (Result == null)
            {
                MessageBox.Show("请选择图标！");
                return;
            }
            // Setting DialogResult to true makes ShowDialog return true, and the caller then reads
            // Result.
            this.DialogResult = true;
            this.Close();
        }
        #endregion
        #region CancelButton_Click
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        #endregion
        #region CloseButton_Click
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region 拖动窗体
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        #endregion

        /// <summary>
        /// Setting DialogResult closes a window that was opened with ShowDialog, so no explicit
        /// Close is needed here.
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #region 读取images目录全部图片
        private void GetImages()
        {
            DirectoryInfo root = new DirectoryInfo(this._filePath);
            // GetFiles lists only files directly in the folder, not in subfolders.
            FileInfo[] files = root.GetFiles();
            foreach (FileInfo fi in files)
            {
                // This takes the extension in lower case without its dot. "a.b.png" and "x.PNG"
                // both yield "png", and a name without a dot yields "" and is skipped.
                string format = fi.Extension.TrimStart('.').ToLowerInvariant();
                if (format != "png" && format != "ico")
                {
                    continue;
                }
                // StartsWith is case-sensitive here: category "dev" accepts "dev_tv.png" but not
                // "Dev_tv.png" or "tv.png".
                if (!string.IsNullOrEmpty(_ImageCategory) && !fi.Name.StartsWith(_ImageCategory))
                {
                    continue;
                }
                // Size is in kilobytes: a 1536-byte file gives 1.5. Uri is the folder path
                // followed by "/" and the file name.
                IconImage image = new IconImage()
                {
                    Name = fi.Name,
                    Format = format,
                    Uri = _filePath + "/" + fi.Name,
                    Size = fi.Length / 1024d
                };
                this._imageList.Add(image);
            }
        }
        #endregion
        #region 根据集合创建图片列表

        private void CreateImage()
        {
            foreach (var item in _imageList)
            {
                Border bor = new Border();
                bor.Padding = new Thickness(2);
                bor.Margin = new Thickness(5);
                
                // The path is absolute because _filePath starts from the executable's directory.
                BitmapImage bitImage = new BitmapImage(new Uri(item.Uri, UriKind.Absolute));

                var image = new Image();
                // All thumbnails share image_MouseDown, which finds the clicked item through the
                // Image's Tag.
                image.MouseDown += image_MouseDown;
                image.Width = 60;
                image.Height = 60;

                image.Source = bitImage;
                
                image.Tag = item;
                image.ToolTip = item.Name;
                bor.Child = image;

                wpImageList.Children.Add(bor);
            }
        }

        #endregion







    }
}
