using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Data;

namespace BelraLix
{
    /// <summary>
    /// 区域编辑: name, parent area, index and icon of the area DeviceControl passes in, edited in
    /// place; the caller stores it when the dialog returns true.
    /// </summary>
    public partial class AreaDetail : Window
    {
        private AreaEntity _entity;

        private AreaDetail()
        {
            InitializeComponent();
        }

        /// <param name="entity">the area to edit</param>
        /// <param name="parentAreaID">the parent a new area (AreaID 0) starts under; 0 is the top level</param>
        public AreaDetail(AreaEntity entity, int parentAreaID)
            : this()
        {
            _entity = entity;
            if (_entity.AreaID == 0)
                _entity.ParentAreaID = parentAreaID;
            LoadBaseData();
            this.DataContext = _entity;
        }

        /// <summary>
        /// The parent choices: the top level, then the top-level areas other than this one.
        /// </summary>
        private void LoadBaseData()
        {
            List<AreaEntity> parents = new List<AreaEntity> { new AreaEntity { AreaID = 0, AreaName = App.Resource("AreaDetail_TopArea") } };
            parents.AddRange(DataManager.GetAreaEntityList(" And ParentAreaID=0", string.Empty).Where(a => a.AreaID != _entity.AreaID));
            cbbParentArea.ItemsSource = parents;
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

        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            SelectIcon selectIcon = new SelectIcon();
            if (selectIcon.ShowDialog().GetValueOrDefault())
            {
                _entity.ImgIco = selectIcon.Result.Name;
            }
        }
    }
}
