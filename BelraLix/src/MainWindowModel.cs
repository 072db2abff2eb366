using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Commun;

namespace BelraLix
{
    /// <summary>
    /// MainWindow窗体MVVM模式使用的Model类基类
    /// </summary>
    public class MainWindowModel
    {
        /// <summary>
        /// 导航区域
        /// </summary>
        public int Area { get; set; }

        /// <summary>
        /// 导航类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 功能菜单索引
        /// </summary>
        public int Funtion { get; set; }

        /// <summary>
        /// 系统参数菜单索引
        /// </summary>
        public int SystemParameter { get; set; }

        /// <summary>
        /// 用户中心菜单索引
        /// </summary>
        public int UserCenter { get; set; }

        /// <summary>
        /// 每个列表对应的按钮控件列表
        /// </summary>
        public List<Button> listMenuButton { get; set; }
        /// <summary>
        /// 每个列表框控件列表
        /// </summary>
        public List<ListBox> listMenuBox { get; set; }

        /// <summary>
        /// 已经加载了Loaded事件的父级菜单编号
        /// </summary>
        public List<int> listOpenedBigArea { get; set; }

        /// <summary>
        /// 左侧菜单Expander展开时Button的颜色
        /// </summary>
        public Brush LeftExpanderOn { get; set; }

        /// <summary>
        /// 左侧菜单Expander收缩时Button的颜色
        /// </summary>
        public Brush LeftExpanderOff { get; set; }


        /// <summary>
        /// 顶部菜单的Button背景
        /// </summary>
        public Brush HeadButtonBackground { get; set; }

        /// <summary>
        /// 当前打开父级区域编号
        /// </summary>
        public int curOpenedAreaID { get; set; }

        /// <summary>
        /// 板卡状态 0:无数据接收；1：一体化板；-1：分体板
        /// </summary>
        public int boardType { get; set; }


        /// <summary>
        /// 顶部菜单动画
        /// </summary>
        public Storyboard TopMenuStoryboard { get; set; }

        /// <summary>
        /// 屏幕适配器
        /// </summary>
        public ScreenAdapter MyScreenAdapter { get; set; }

        /// <summary>
        /// 右侧用户信息ContextMenu
        /// </summary>
        public ContextMenu RightContextMenu { get; set; }

        /// <summary>
        /// 列表ContextMenu
        /// </summary>
        public ContextMenu InnerListBoxContextMenu { get; set; }

        /// <summary>
        /// 系统参数
        /// </summary>
        public ParameterHelper ParameterHelper { get; set; }

        /// <summary>
        /// 顶部菜单区域选中的索引
        /// </summary>
        public int HeadMenuIndex { get; set; }

        /// <summary>
        /// 顶部菜单区域选中索引
        /// </summary>
        public int TopMenuSelectIndex { get; set; }
    }
}
