/*
 * Edits one user group and the areas it is granted. The constructor builds a two-level tree of
 * areas with check boxes, ticks each child area already granted to the group, and hooks every
 * child so its parent's tick follows the children. On save the group row is updated or inserted,
 * the ticked area IDs are written as the group's grants, and a true DialogResult tells the list
 * control that the data changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Data;

namespace BelraLix
{
    #region UserGRPDetail
    /// <summary>
    /// <see cref="UserGRPDetail"/>
    /// </summary>
    public partial class UserGRPDetail : Window
    {
        #region 成员变量
        private List<DeviceTypeGrpEntity> _ListDeviceTypeGrp = new List<DeviceTypeGrpEntity>();

        private UserGRPEntity _entity = new UserGRPEntity();

        private List<AreaEntity> _listTree = new List<AreaEntity>();
        #endregion

        #region 成员方法
        /// <summary>
        /// 窗体加载状态
        /// </summary>
        private bool isLoaded = false;
        #endregion

        #region 私有方法
        /// <summary>
        /// 默认构造器
        /// </summary>
        private UserGRPDetail()
        {
            this.InitializeComponent();
            
        }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="entity"><see cref="UserGRPEntity"/></param>
        public UserGRPDetail(UserGRPEntity entity)
            : this()
        {
            // The entity must be stored before LoadBaseData runs, because that method reads its
            // GRPID to find the granted areas.
            this._entity = entity;
            this.LoadBaseData();
            this.DataContext = this._entity;
        }

        /// <summary>
        /// 加载基础数据
        /// </summary>
        private void LoadBaseData()
        {
            List<AreaEntity> areaList=DataManager.GetAreaEntityList("","");
            // A null list returns early, leaving the tree without items.
            if (areaList == null) return;
            List<AreaEntity> grantedAreas=DataManager.GetGrpAuthAreaID(_entity.GRPID);
            if (areaList == null) return;

            // Only child areas (ParentAreaID above zero) take their tick from the grant list; a
            // top-level area is ticked below, from its children. Example: if the grants contain
            // AreaID 5 and area 5 has ParentAreaID 2, area 5 starts ticked.
            foreach (var item in areaList)
            {
                if (item.ParentAreaID > 0)
                {
                    var granted = grantedAreas.FirstOrDefault(ss => ss.AreaID == item.AreaID);
                    if(granted!=null)
                        {
                            item.IsChecked = true;
                    }
                }
            }

            // Roots are the areas with ParentAreaID 0, ordered by Index. Only direct children of a
            // root are placed in the tree, so areas nested deeper are not shown.
            _listTree = areaList.Where(ss => ss.ParentAreaID == 0).OrderBy(ss => ss.Index).ToList();

            foreach (var item in _listTree)
            {
                item.Children = new System.Collections.ObjectModel.ObservableCollection<AreaEntity>();
                var all = areaList.Where(ss => ss.ParentAreaID == item.AreaID).OrderBy(ss => ss.Index).ToList();
                var childs=all.Where(ss => ss.IsChecked).ToList();
                // A root starts ticked only when it has at least one child and every child is
                // ticked. Example: root 2 with children 5 and 6, both granted, gives a ticked
                // root; with only 5 granted, the root keeps its loaded state.
                if (childs != null&&childs.Count>0&&childs.Count()==all.Count)
                {
                    if (!item.IsChecked) item.IsChecked = true;
                }
                if (all != null && all.Count > 0)
                {
                    foreach (var child in all)
                    {
                        // The handler runs on any property change of a child and recomputes the
                        // parent's tick. The parent's IsChecked is changed only while
                        // NotToChangeChildsCheckStatus is true, and the flag is reset afterwards.
                        child.PropertyChanged += (send,pce)=>{
                            var area=send as AreaEntity;
                             var pentity = _listTree.FirstOrDefault(ss => ss.AreaID ==area.ParentAreaID);
                        if (pentity != null)
                        {
                            pentity.NotToChangeChildsCheckStatus = true;
                            var checkedChildren=pentity.Children.Where(ss=>ss.IsChecked).ToList();
                            var uncheckedChildren=pentity.Children.Where(ss=>!ss.IsChecked).ToList();
                            // A mix of ticked and unticked children unticks the parent. Example: 5
                            // ticked and 6 unticked gives an unticked root; ticking 6 too makes
                            // the next check tick it. When no child is ticked, neither branch runs
                            // and the parent keeps its state.
                            if (checkedChildren == null || (checkedChildren != null&&uncheckedChildren!=null&&checkedChildren.Count > 0 && uncheckedChildren.Count > 0))
                            {
                                if (pentity.IsChecked) pentity.IsChecked = false;
                            }
                            if (uncheckedChildren == null||uncheckedChildren.Count==0)
                            {
                                if (!pentity.IsChecked) pentity.IsChecked = true;
                            }
                            pentity.NotToChangeChildsCheckStatus = false;
                        }
                        };
                        // The child is added only after its handler is attached, so every child in
                        // the tree is hooked.
                        item.Children.Add(child);
                    }
                }
            }
            this.tvArea.ItemsSource = _listTree;
        }

        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void cbbDeviceTypeParent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Ticked roots and ticked children are collected together. Example: root 2 ticked with
            // children 5 and 6 ticked gives [2, 5, 6].
            List<int> areaIds = new List<int>();
            foreach (var item in _listTree)
            {
                if (item.IsChecked)
                    areaIds.Add(item.AreaID);
                foreach (var child in item.Children)
                {
                    if (child.IsChecked)
                        areaIds.Add(child.AreaID);
                }
            }
                // A GRPID above zero marks an existing group to update; zero or less takes the
                // insert path.
                if (_entity.GRPID > 0)
                {
                    DataManager.UpdateUserGRPEntity(_entity);
                }
                else
                {
                    DataManager.InsertUserGRPEntity(_entity);
                }
                // The grants are written after the group row, using the GRPID the entity holds at
                // that point.
                DataManager.InsertGRPAuth(_entity.GRPID, areaIds);
                this.DialogResult = true;
           
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion
    }
    #endregion
}
