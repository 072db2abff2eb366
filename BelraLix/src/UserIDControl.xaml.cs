/*
 * Reads and writes the device's user ID and shows the device and database versions. Each device
 * button takes the IMEI from the application-wide ParameterHelper resource and builds a
 * '*'-delimited command. It attaches a Completed handler to a fresh SocketAsyncEventArgs, then
 * calls StartRevice before SendAsync on a new CommonHelper. The handler splits the reply on '*',
 * strips '#' from one field and writes it through the Dispatcher; an error is shown in a message
 * box. The database version comes from the local Parameters table instead.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Commun;
using Data;

namespace BelraLix
{
    /// <summary>
    /// UserIDControl.xaml 的交互逻辑
    /// </summary>
    public partial class UserIDControl : UserControl
    {
        public UserIDControl()
        {
            InitializeComponent();
        }

        private void btnGet_Click(object sender, RoutedEventArgs e)
        {
            var paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
    

       string cmd = CommandHelper.GetUserIDCommand((short)1, paramerterHelper.IMEI);
       var _commonHelper = CommonHelper.Create();

       SocketAsyncEventArgs args = new SocketAsyncEventArgs();
       // The handler is attached before receiving starts and the command is sent, so it is in
       // place when the reply completes.
       args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
       {
           if (e1.Error != null)
           {
               MessageBox.Show(e1.Error.Message);
               return;
           }

           // For a reply a*b*c*d*e*f*g# the split gives seven parts; index 6 is g#, and removing
           // '#' leaves g. Shorter replies are ignored without a message.
           string[] arrData = args.Data.ToString().Split('*');
           if (arrData.Length >= 7)
           {
               var value = arrData[6].Replace("#", "");


             
               // Dispatcher.Invoke runs the text update on the control's own thread, whichever
               // thread raises Completed.
               this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
               {
                   this.txtUserID.Text = value;
               }));
           }
       });

       _commonHelper.StartRevice();
       _commonHelper.SendAsync(cmd, args);

        }

        private void btnSet_Click(object sender, RoutedEventArgs e)
        {
            var paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            string cmd = CommandHelper.SetUserIDCommand((short)1, paramerterHelper.IMEI, txtUserID.Text);
            var _commonHelper = CommonHelper.Create();

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
            {
                if (e1.Error != null)
                {
                    MessageBox.Show(e1.Error.Message);
                    return;
                }

                string[] arrData = args.Data.ToString().Split('*');
                if (arrData.Length >= 7)
                {
                    var value = arrData[6].Replace("#", "");
                    this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                    {
                       // Only the reply OK stores the new ID in the local UserID parameter and
                       // shows the confirmation; any other reply changes nothing and shows
                       // nothing.
                       if(value=="OK")
                       {
                                           // txtUserID is read when the reply arrives, not when
                                           // the command was sent.
                                           ParameterTableHelper.UpdateParaValue("UserID", txtUserID.Text);
                                            MessageBox.Show("成功.");
                       }
                    }));
                }
            });

            _commonHelper.StartRevice();
            _commonHelper.SendAsync(cmd, args);
        }

        private void btnGetVersion_Click(object sender, RoutedEventArgs e)
        {
            var paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            
            // With the IMEI abc this sends *HA*1*abc*VERSION*QUERY#. The version is read from
            // index 5, so only six parts are needed.
            string cmd =string.Format("*HA*{0}*{1}*VERSION*QUERY#", (short)1, paramerterHelper.IMEI);
            var _commonHelper = CommonHelper.Create();

            SocketAsyncEventArgs args = new SocketAsyncEventArgs();
            args.Completed += new SocketAsyncEventArgs.CompletedHander(delegate(SocketAsyncEventArgs e1)
            {
                if (e1.Error != null)
                {
                    MessageBox.Show(e1.Error.Message);
                    return;
                }

                string[] arrData = args.Data.ToString().Split('*');
                if (arrData.Length >= 6)
                {
                    var value = arrData[5].Replace("#", "");
                    this.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                    {
                        txtVersion.Text = value;
                    }));
                }
            });

            _commonHelper.StartRevice();
            _commonHelper.SendAsync(cmd, args);
        }

        private void dbBtnGetVersion_Click(object sender, RoutedEventArgs e)
        {
            string sql = "SELECT ParaValue from Parameters WHERE ParaName='DataBaseVersion'";
            var result = DbHelper.GetScalarObject(sql);
            // A failed query shows its error and leaves the text box unchanged.
            if (!result.Result)
            {
                MessageBox.Show(result.ErrorMessage);
            }
            else
            {
                // Used when the query succeeds but the parameter row is missing or its value is
                // null.
                var value = "1.0.0";
                if (result.ObjectValue!=null  )
                {
                    value = result.ObjectValue.ToString();
                }
                dbTb.Text = value;
            }
        }
    }
}
