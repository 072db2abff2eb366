/*
 * Provides a modal dialog for editing a CommandEntity supplied by the caller, which becomes the
 * window's DataContext. Save, Cancel and the close button only set DialogResult; that closes the
 * window and tells the caller of ShowDialog whether to keep the entity. None of them copies or
 * restores the entity's values. The icon button opens a SelectIcon dialog and writes the chosen
 * Uri into the bound entity's ImgIco.
 */
using Data;
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.ComponentModel;

namespace BelraLix
{
    /// <summary>
    /// CommandDetail.xaml 的交互逻辑
    /// </summary>
    public partial class CommandDetail : Window
    {
        private CommandEntity _entity;

        private CommandDetail()
        {
            InitializeComponent();
        }

        public CommandDetail(CommandEntity entity)
            : this()
        {
            try
            {
                // In the XAML designer no entity is attached, so the designer can render the
                // window without data.
                if (!DesignerProperties.GetIsInDesignMode(this))
                {
                    _entity = entity;
                    // Builds a map from each DisplayType value to its localized label.
                    LoadBaseData();
                    this.DataContext = _entity;

                }
            }
            catch (Exception eEx)
            {
                // Any failure while loading is shown to the user, but the window is still
                // constructed and can be shown.
                MessageBox.Show(eEx.Message);
            }
        }

        private void LoadBaseData()
        {
            Dictionary<int, string>  allTypes = new Dictionary<int,string>();
            allTypes.Add((int)Commons.DisplayType.MenuCmd, App.Resource("CommandDetail_Menu"));
            allTypes.Add((int)Commons.DisplayType.MenuAttachCmd, App.Resource("CommandDetail_MenuExtra"));
            allTypes.Add((int)Commons.DisplayType.Other, App.Resource("CommandDetail_MenuOther"));
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, and ShowDialog returns this value to
            // the caller.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// 取消操作
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BtnImg_Click(object sender, RoutedEventArgs e)
        {
            SelectIcon selectIcon = new SelectIcon("d");
            // ShowDialog returns a nullable bool, and Value reads it directly; ImgIco changes only
            // when the icon dialog reports true.
            if (selectIcon.ShowDialog().Value)
            {
                (this.DataContext as CommandEntity).ImgIco = selectIcon.Result.Uri;
            }
        }

    }
}
