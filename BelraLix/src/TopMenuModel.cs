using System.ComponentModel;
using System.Windows;

namespace BelraLix
{
    /// <summary>
    /// 上部菜单上部模型
    /// </summary>
    public class TopMenuModel : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// 当属性改变引发该事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 显示图片
        /// </summary>
        private string _showImage;

        /// <summary>
        /// 显示图片
        /// </summary>
        public string ShowImage
        {
            get { return _showImage; }
            // PropertyChanged is raised on every set, even when the value is unchanged. The name
            // string must match the property name exactly, or bindings will not refresh.
            set { _showImage = value;OnPropertyChanged("ShowImage"); }
        }

        /// <summary>
        /// 显示类型
        /// </summary>
        private string _showType;

        /// <summary>
        /// 显示种类
        /// </summary>
        public string ShowType
        {
            get { return _showType; }
            set { _showType = value; OnPropertyChanged("ShowType"); }
        }

        /// <summary>
        /// 显示标题
        /// </summary>
        public string ShowTitle
        {
            // Bindings on ShowTitle are notified by the dependency property system, and
            // PropertyChanged is never raised for it. Because the class is a DependencyObject,
            // GetValue and SetValue must run on the thread that created the instance.
            get { return (string)GetValue(ShowTitleProperty); }
            set { SetValue(ShowTitleProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ShowTitle.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowTitleProperty =
            DependencyProperty.Register("ShowTitle", typeof(string), typeof(TopMenuModel));


        /// <summary>
        /// 属性改变时引发该事件。
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so it is checked before being invoked.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
