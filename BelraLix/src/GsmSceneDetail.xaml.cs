/*
 * A modal dialog that takes the GsmSceneEntity it is given as its DataContext, so it works on the
 * caller's own object. Save sets DialogResult to true, while cancel and close set it to false. The
 * caller then decides whether to store the entity or reload the list. Picking a scene in the combo
 * box copies its display name into the entity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Data;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// GsmSceneDetail.xaml 的交互逻辑
    /// </summary>
    public partial class GsmSceneDetail : Window
    {
        private GsmSceneDetail()
        {
            InitializeComponent();
        }

        public GsmSceneDetail(GsmSceneEntity entity)
            : this()
        {
            LoadBaseData();
            this.DataContext = entity;
        }

        void LoadBaseData()
        {
            cbbScene.ItemsSource = DataManager.GetSceneList("", "");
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

        private void cbbScene_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SceneEntity entity = this.cbbScene.SelectedItem as SceneEntity;
            if (entity != null)
            {
                (this.DataContext as GsmSceneEntity).SceneName = entity.SceneDisplayName;
            }
        }
    }
}
