/*
 * Represents a lock user as a WPF DependencyObject so its fields can take part in data binding,
 * together with plain value-and-name classes that serve as the element types of its list
 * properties. Each field is a registered dependency property with a CLR wrapper. Only Name and
 * FingerValuE also raise INotifyPropertyChanged; the rest rely on the dependency-property system's
 * own change notification. Several settings come in pairs, a list property and a single value with
 * the same stem, and nothing in this class keeps a pair in step. Because it is a DependencyObject,
 * an instance can be used only from the thread that created it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Data
{
    /// <summary>
    /// The properties are registered without metadata, so each starts at its type's default: 0 for
    /// the long values, and null for LockDevIdText, the strings and the lists. The registered names
    /// match the wrapper names, which binding paths and XAML rely on.
    /// </summary>
    public class LockUserEntity : DependencyObject,INotifyPropertyChanged
    {
        /// <summary>
        /// 用户ID dependency属性
        /// </summary>
        public static readonly DependencyProperty IdProperty =
          DependencyProperty.Register("Id", typeof(long), typeof(LockUserEntity));

        /// <summary>
        /// 锁ID文本 dependency属性
        /// </summary>
        public static readonly DependencyProperty LockDevIdTextProperty =
            DependencyProperty.Register("LockDevIdText", typeof(long?), typeof(LockUserEntity));

        /// <summary>
        /// 用户名称text dependency属性
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string),typeof(LockUserEntity));

        /// <summary>
        /// 指纹值 dependency属性
        /// </summary>
        public static readonly DependencyProperty FingerValuEProperty =
            DependencyProperty.Register("FingerValuE", typeof(string), typeof(LockUserEntity));

        /// <summary>
        /// 适配情景 s dependency属性
        /// </summary>
        public static readonly DependencyProperty ModeIdsProperty =
            DependencyProperty.Register("ModeIds", typeof(List<SceneIds>), typeof(LockUserEntity));

        /// <summary>
        /// 适配情景 text dependency属性 
        /// </summary>
        public static readonly DependencyProperty ModeIdTextProperty =
            DependencyProperty.Register("ModeIdText", typeof(string), typeof(LockUserEntity));

        /// <summary>
        /// 布防解除方式 s dependency属性
        /// </summary>
        public static readonly DependencyProperty AutoDisArmsProperty =
            DependencyProperty.Register("AutoDisArms", typeof(List<AutoDisArmClass>), typeof(LockUserEntity));

        /// <summary>
        /// 布防解除方式 text dependency属性
        /// </summary>
        public static readonly DependencyProperty AutoDisArmTextProperty =
            DependencyProperty.Register("AutoDisArmText", typeof(long), typeof(LockUserEntity));

        /// <summary>
        /// 是否可用 s dependency属性
        /// </summary>
        public static readonly DependencyProperty EnablesProperty =
            DependencyProperty.Register("Enables", typeof(List<EnableClass>), typeof(LockUserEntity));

        /// <summary>
        /// 是否可用 text dependency属性
        /// </summary>
        public static readonly DependencyProperty EnableTextProperty =
            DependencyProperty.Register("EnableText", typeof(long), typeof(LockUserEntity));

        /// <summary>
        /// 是否推送到手机服务 s dependency属性
        /// </summary>
        public static readonly DependencyProperty PushEventsProperty =
            DependencyProperty.Register("PushEvents", typeof(List<PushEventClass>), typeof(LockUserEntity));

        /// <summary>
        /// 是否推送到手机服务 text dependency属性
        /// </summary>
        public static readonly DependencyProperty PushEventTextProperty =
            DependencyProperty.Register("PushEventText", typeof(long), typeof(LockUserEntity));

        /// <summary>
        /// 用户ID
        /// </summary>
        public long Id
        {
            // The cast is valid before any assignment because the registered default for long is
            // 0.
            get { return (long)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }
        /// <summary>
        /// 锁ID text
        /// </summary>
        public long? LockDevIdText
        {
            // Typed long? despite the Text name, so it reads null until assigned.
            get { return (long?)GetValue(LockDevIdTextProperty); }
            set { SetValue(LockDevIdTextProperty, value); }
        }

        /// <summary>
        /// 用户名称text
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            // SetValue already notifies dependency-property bindings; the extra PropertyChanged
            // serves listeners that use INotifyPropertyChanged. It is raised on every wrapper
            // assignment, but a value changed through a binding or a direct SetValue call skips
            // this wrapper and raises nothing.
            set { SetValue(NameProperty, value);  NoticePropertyChanged("Name"); }
        }
        /// <summary>
        /// 指纹值
        /// </summary>
        public string FingerValuE
        {
            get { return (string)GetValue(FingerValuEProperty); }
            set { SetValue(FingerValuEProperty, value);  NoticePropertyChanged("FingerValuE"); }
        }

        /// <summary>
        /// 适配情景 S
        /// </summary>
        public List<SceneIds> ModeIds
        {
            // Returns the list instance stored in the property, which is null until set. Adding
            // items to it raises no change notification, because only replacing the list goes
            // through SetValue.
            get { return (List<SceneIds>)GetValue(ModeIdsProperty); }
            set { SetValue(ModeIdsProperty, value); }
        }

        /// <summary>
        /// 适配情景 text
        /// </summary>
        public string ModeIdText
        {
            get { return (string)GetValue(ModeIdTextProperty); }
            set { SetValue(ModeIdTextProperty, value); }
        }

        /// <summary>
        /// 布防解除方式 S
        /// </summary>
        public List<AutoDisArmClass> AutoDisArms
        {
            get { return (List<AutoDisArmClass>)GetValue(AutoDisArmsProperty); }
            set { SetValue(AutoDisArmsProperty, value); }
        }

        /// <summary>
        /// 布防解除方式 text
        /// </summary>
        public long AutoDisArmText
        {
            // AutoDisArmText holds a long despite its name, the same type as AutoDisArm in
            // AutoDisArmClass; this class never derives it from AutoDisArms.
            get { return (long)GetValue(AutoDisArmTextProperty); }
            set { SetValue(AutoDisArmTextProperty, value); }
        }

        /// <summary>
        /// 是否可用 S
        /// </summary>
        public List<EnableClass> Enables
        {
            get { return (List<EnableClass>)GetValue(EnablesProperty); }
            set { SetValue(EnablesProperty, value); }
        }

        /// <summary>
        /// 是否可用 text
        /// </summary>
        public long EnableText
        {
            // Like the other single values in a pair, EnableText is a number and is not computed
            // from Enables.
            get { return (long)GetValue(EnableTextProperty); }
            set { SetValue(EnableTextProperty, value); }
        }

        /// <summary>
        /// 是否推送到手机服务 S
        /// </summary>
        public List<PushEventClass> PushEvents
        {
            get { return (List<PushEventClass>)GetValue(PushEventsProperty); }
            set { SetValue(PushEventsProperty, value); }
        }

        /// <summary>
        /// 是否推送到手机服务 text
        /// </summary>
        public long PushEventText
        {
            get { return (long)GetValue(PushEventTextProperty); }
            set { SetValue(PushEventTextProperty, value); }
        }

        /// <summary>
        /// DependencyObject has no SetBinding of its own (that method lives on FrameworkElement),
        /// so this forwards to BindingOperations.SetBinding so that code can bind one of the
        /// properties above to a source.
        /// </summary>
        public System.Windows.Data.BindingExpressionBase SetBinding(System.Windows.DependencyProperty dp, System.Windows.Data.BindingBase binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }

        #region INotifyPropertyChanged 成员

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; callers pass the wrapper's exact
        /// property name.
        /// </summary>
        protected void NoticePropertyChanged(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(PropertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// 统一选择类id显示
    /// </summary>
    public class DeviceIds
    {
        /// <summary>
        /// DeviceIds and the four classes below are plain value-and-name pairs with no change
        /// notification, so editing an instance after it is bound does not update the view.
        /// </summary>
        private long _deviceId;

        public long DeviceId
        {
            get { return _deviceId; }
            set { _deviceId = value; }
        }
        private string _deviceName;

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }
    }

    /// <summary>
    /// 情景单个id类型
    /// </summary>
    public class SceneIds
    {
        /// <summary>
        /// Element type of ModeIds; SceneId carries the id and SceneName the accompanying name.
        /// </summary>
        private long _sceneId;

        public long SceneId
        {
            get { return _sceneId; }
            set { _sceneId = value; }
        }
        private string _sceneName;

        public string SceneName
        {
            get { return _sceneName; }
            set { _sceneName = value; }
        }
    }

    /// <summary>
    /// 布防解除方式
    /// </summary>
    public class AutoDisArmClass
    {
        /// <summary>
        /// Element type of AutoDisArms: a long value paired with its display string.
        /// </summary>
        private long _autoDisArm;

        public long AutoDisArm
        {
            get { return _autoDisArm; }
            set { _autoDisArm = value; }
        }

        private string _autoDisArmDisplay;

        public string AutoDisArmDisplay
        {
            get { return _autoDisArmDisplay; }
            set { _autoDisArmDisplay = value; }
        }
    }

    /// <summary>
    /// 是否可用
    /// </summary>
    public class EnableClass
    {
        /// <summary>
        /// Element type of Enables; Enable is a long, the same type as EnableText.
        /// </summary>
        private long _enable;

        public long Enable
        {
            get { return _enable; }
            set { _enable = value; }
        }

        private string _enableDisplay;

        public string EnableDisplay
        {
            get { return _enableDisplay; }
            set { _enableDisplay = value; }
        }
    }

    /// <summary>
    /// 是否推送
    /// </summary>
    public class PushEventClass
    {
        /// <summary>
        /// Element type of PushEvents; PushEvent is a long, the same type as PushEventText.
        /// </summary>
        private long _pushEvent;

        public long PushEvent
        {
            get { return _pushEvent; }
            set { _pushEvent = value; }
        }

        private string _pushEventDisplay;

        public string PushEventDisplay
        {
            get { return _pushEventDisplay; }
            set { _pushEventDisplay = value; }
        }
    }

}
