/*
 * Shows host parameters by loading them into a ParameterHelper and binding the control to it once
 * it is loaded at run time. A load failure is shown in a message box, and the DataContext is then
 * left unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using Data;
using Commun;
using System;

namespace BelraLix
{
    /// <summary>
    /// HostParamterControl.xaml 的交互逻辑
    /// </summary>
    public partial class HostParamterControl : UserControl
    {
        ParameterHelper _helper = new ParameterHelper();
        public HostParamterControl()
        {
            InitializeComponent();
            this.Loaded += HostParamterControl_Loaded;
        }

        private void HostParamterControl_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer the load is skipped, so the design surface never queries parameter
            // data.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                LoadData();
            }
        }

        public void LoadData()
        {
            try
            {
                // Data is loaded into the same helper instance before it becomes the DataContext,
                // so bindings see the filled values on their first read.
                _helper.GetParameterTableAllData();
                Console.WriteLine("hostip:" + _helper.HostIP);
                this.DataContext = _helper;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message == null ? "" : ex.Message);
            }
        }
    }
}
