using System.Windows;
using System.Windows.Input;
using Data;

namespace BelraLix
{
    /// <summary>
    /// DetectorDetail.xaml 的交互逻辑: a detector's name, index, icon and enabled flag, edited in
    /// place on the entity; SecurityControl saves it when the dialog returns true.
    /// </summary>
    public partial class DetectorDetail : Window
    {
        private DetectorDetail()
        {
            InitializeComponent();
        }

        public DetectorDetail(DetectorEntity entity)
            : this()
        {
            this.DataContext = entity;
        }

        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            SelectIcon selectIcon = new SelectIcon("d");
            if (selectIcon.ShowDialog().Value)
            {
                (this.DataContext as DetectorEntity).ImgIco = selectIcon.Result.Name;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
