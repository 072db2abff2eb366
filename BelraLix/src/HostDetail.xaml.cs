/*
 * Dialog that edits a HostEntity. The public constructor binds the supplied entity as DataContext.
 * Save copies the displayName text into its Name and closes with DialogResult true; Cancel and the
 * close button return false.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Data;


namespace BelraLix
{
    /// <summary>
    /// HostDetail.xaml 的交互逻辑
    /// </summary>
    public partial class HostDetail : Window
    {
        List<DeviceTypeGrpEntity> _ListDeviceTypeGrp = new List<DeviceTypeGrpEntity>();      

        HostDetail()
        {
            InitializeComponent();

        }

        HostEntity _entity = new HostEntity();
        /// <summary>
        /// Chains to the private constructor so InitializeComponent has built the controls before
        /// the entity is bound.
        /// </summary>
        public HostDetail(HostEntity entity)
            : this()
        {
            _entity = entity;
            LoadBaseData();
            this.DataContext = _entity;
        }


        private void LoadBaseData()
        {
         
        }

        private void FindChild(DeviceTypeEntity node, List<DeviceTypeGrpEntity> allList)
        {
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Name is written back only here, so Cancel leaves it unchanged.
            _entity.Name = displayName.Text;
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
            // DragMove lets the borderless area under the mouse move the whole window.
            DragMove();
        }
       

    }
}
