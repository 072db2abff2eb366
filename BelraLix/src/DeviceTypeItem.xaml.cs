using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Data;
using System.Windows.Media.Animation;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// Interaction logic for DeviceTypeItem.xaml
    /// </summary>
    public partial class DeviceTypeItem : UserControl
    {
        /// <summary>
        /// Defaults to false; the change callback does nothing, so the value has no effect on the
        /// control.
        /// </summary>
        public static readonly DependencyProperty IsExpandProperty = DependencyProperty.Register("IsExpand", typeof(bool), typeof(DeviceTypeItem),
             new FrameworkPropertyMetadata(false, IsExpandPropertyChanged));
        /// <summary>
        /// 设备展开收缩属性
        /// </summary>
        public bool IsExpand
        {
            get { return (bool)GetValue(IsExpandProperty); }
            set { SetValue(IsExpandProperty, value); }
        }

        /// <summary>
        /// 设备展开收缩属性改变对应事件
        /// </summary>
        /// <param name="dobj">泛型</param>
        /// <param name="args">参数</param>
        private static void IsExpandPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Bound through ElementName=root in the XAML, so the name text follows this property;
        /// setting it has no other effect here.
        /// </summary>
        public static readonly DependencyProperty DeviceTypeEntityProperty = DependencyProperty.Register("DeviceTypeEntity", typeof(DeviceTypeEntity), typeof(DeviceTypeItem),
            new FrameworkPropertyMetadata(null, DeviceTypeEntityPropertyChanged));
        /// <summary>
        /// 设备属性
        /// </summary>
        public DeviceTypeEntity DeviceTypeEntity
        {
            get { return (DeviceTypeEntity)GetValue(DeviceTypeEntityProperty); }
            set { SetValue(DeviceTypeEntityProperty, value); }
        }

        /// <summary>
        /// 设备属性改变对应事件
        /// </summary>
        /// <param name="dobj">泛型</param>
        /// <param name="args">参数</param>
        private static void DeviceTypeEntityPropertyChanged(DependencyObject dobj, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Each tile creates its own helper instance; none of the shown handlers are attached to
        /// its events.
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();

        /// <summary>
        /// Initializes a new instance of the DeviceTypeItem class.
        /// </summary>
        public DeviceTypeItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 加载设备绑定属性数据
        /// </summary>
        private void LoadDeviceData()
        {
        }

        /// <summary>
        /// 按钮点击默认事件
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void btn2_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 设备属性改变事件
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型(PropertyChanged默认泛型)</param>
        private void DeviceTypeEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 命令点击默认事件
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void btn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 命令点击接收服务器包
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void commonHelper_ReceivedEvent(object sender, ReceivedEventArgs e)
        {
        }

        /// <summary>
        /// 命令设置点击事件
        /// </summary>
        /// <param name="sender">事件的发出者</param>
        /// <param name="e">泛型</param>
        private void CommandContent_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
