/*
 * A task toggle control with two buttons that swap visibility when clicked. Each click reads the
 * TaskEntity from the clicked button's DataContext and the IMEI from the "paramerterHelper"
 * application resource. It builds a task command and sends it through a new CommonHelper. The
 * reply is written to the console, and the buttons are swapped before sending whatever the result.
 * BtnOff_Click sends "ON" and BtnOn_Click sends "OFF".
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Commun;
using Data;
/// <summary>
/// 小型任务开关控件
/// </summary>

namespace BelraLix
{
    public partial class TaskMiniItem : UserControl
    {
        /// <summary>
        /// 通信操作类
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();

        /// <summary>
        /// 设备列表构造方法
        /// </summary>
        public TaskMiniItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化加载设备列表
        /// </summary>
        private void LoadDeviceData()
        {
            
        }

        private void BtnOff_Click(object sender, RoutedEventArgs e)
        {
            this.btn_off.Visibility = Visibility.Collapsed;
            this.btn_on.Visibility = Visibility.Visible;

            //获取控件
            Button btn = sender as Button;
            //获取任务数据库内容
            TaskEntity taskEntity = btn.DataContext as TaskEntity;

            // Both the resource and the button's DataContext must be present with the right types;
            // otherwise the next line throws a NullReferenceException.
            ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string command = CommandHelper.taskCommand(1, helper.IMEI, taskEntity.ID, "ON");
            // A new helper is created for each click, and its receiving is started before the send
            // so that the reply reaches the Completed handler.
            CommonHelper helperOne = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                string reMessage = args.Data.ToString();
                Console.WriteLine("reMessage:" + reMessage);
            };
            helperOne.StartRevice();
            helperOne.SendAsync(command,args);
        }

        private void BtnOn_Click(object sender, RoutedEventArgs e)
        {
            this.btn_off.Visibility = Visibility.Visible;
            this.btn_on.Visibility = Visibility.Collapsed;
            //获取控件
            Button btn = sender as Button;
            //获取任务数据库内容
            TaskEntity taskEntity = btn.DataContext as TaskEntity;

            ParameterHelper helper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string command = CommandHelper.taskCommand(1, helper.IMEI, taskEntity.ID, "OFF");
            CommonHelper helperOne = CommonHelper.Create();
            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += (e1) =>
            {
                // The reply is only logged; the buttons were swapped before sending, so a failed
                // or missing reply leaves them showing the new state.
                string reMessage = args.Data.ToString();
                Console.WriteLine("reMessage:" + reMessage);
            };
            helperOne.StartRevice();
            helperOne.SendAsync(command, args);
        }
    }
}
