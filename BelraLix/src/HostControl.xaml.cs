/*
 * A WPF user control that lists host devices from the Host table, lets administrators add, edit
 * and delete them through a context menu, and discovers devices over UDP. On load it makes sure
 * the devID 0 row exists and carries the current intranet IP, then fills the observable list bound
 * to lbHost. The last non-null selection is kept in _selectedEntity, and the menu handlers act on
 * it. Search sends a query from the shared UdpClient and starts a thread-pool loop that reads
 * replies on that same socket. Each SLAVE reply is written to the database, and the matching list
 * entry is replaced on the UI thread.
 */
using Commun;
using Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BelraLix
{
    /// <summary>
    /// HostControl.xaml 的交互逻辑
    /// </summary>
    public partial class HostControl : UserControl
    {
        /// <summary>
        /// Shared by btnSearch_Click, sendBroadcast and RecvMessage: replies are read on the same
        /// socket that sent the query, so they arrive on the local port the first Send bound it to.
        /// </summary>
        UdpClient client;
        /// <summary>
        /// Bound as lbHost's ItemsSource; the receive loop changes it only through
        /// Dispatcher.Invoke.
        /// </summary>
        ObservableCollection<HostEntity> _hostEntityList;
        ParameterHelper paramerterHelper;
        CommonHelper commonHelper;
        /// <summary>
        /// Last non-null selection in lbHost; menuEdit and menuDel act on it, and
        /// lbHost_ContextMenuOpening enables their items only while it is set.
        /// </summary>
        object _selectedEntity;
        public HostControl()
        {
            InitializeComponent();

            // IPv4 socket with no explicit bind; the first Send in btnSearch_Click gives it a
            // local port.
            client = new UdpClient(AddressFamily.InterNetwork);
            _hostEntityList = new ObservableCollection<HostEntity>();
            commonHelper = CommonHelper.Create();
            // The resource must exist, because the subscription below dereferences the result.
            paramerterHelper = Application.Current.Resources["paramerterHelper"] as ParameterHelper;
            // Listens for logins after load so that an admin gets the context menu without
            // reloading the control, and a non-admin loses it.
            paramerterHelper.PropertyChanged += delegate(object o, PropertyChangedEventArgs propery)
            {
                // Only CurrentUser changes matter here; other property notifications are ignored.
                if (propery.PropertyName == ParameterHelper.Parameters.CurrentUser.ToString())
                {
                    // Unlike the check in HostControl_Loaded, this one also requires a non-empty
                    // UserName before the menu is attached.
                    if (paramerterHelper.CurrentUser != null && !string.IsNullOrEmpty(paramerterHelper.CurrentUser.UserName) && paramerterHelper.CurrentUser.IsAdmin)
                    {
                        ContextMenu contextMenu = this.Resources["contextMenu"] as ContextMenu;
                        if (contextMenu != null)
                        {
                            lbHost.ContextMenu = contextMenu;
                        }
                    }
                    else
                    {
                        lbHost.ContextMenu = null;
                    }
                }
            };

        }

        private void HostControl_Loaded(object sender, RoutedEventArgs e)
        {
             // In the designer the database is not touched, and the list stays empty.
             if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }


             // Counts the devID 0 row, which is also the one row menuDel refuses to delete.
             string strSql = string.Format(" Select count(*) From Host Where devid=0 ");
             var hresult = DbHelper.GetScalarObject(strSql);
             // A failed query is logged and shown, but the method carries on.
             if (!hresult.Result) { Logs.LogWrite(hresult.ErrorMessage); MessageBox.Show(hresult.ErrorMessage); }

             int masterCount = 0;
             // A DBNull result leaves the count at 0, which leads to the insert branch.
             if (hresult.ObjectValue != DBNull.Value)
                 masterCount = Convert.ToInt32(hresult.ObjectValue);

             // Example: with a count of 0, a devID 0 row is inserted with the intranet IP and the
             // fixed name; with a count of 1, only its IP is rewritten, so a name edited later
             // survives reloads.
             if (masterCount <= 0)
             {
                 strSql = string.Format(" Insert Into Host ( [devID],[communicateType],[proVersion],[IP],[Name] ) Values ( 0,0,'V1','{0}','{1}' ) ", App.ParameterHelper.IntranetIP, "主机");
             }
             else
             {
                 strSql = string.Format(" Update Host Set [IP]='{0}' Where [devID]=0 ", App.ParameterHelper.IntranetIP);
             }

             var result = DbHelper.ExecuteNonQuery(strSql);
             if (!result.Result) { Logs.LogWrite(result.ErrorMessage); MessageBox.Show(result.ErrorMessage); }

         
            // Clearing first means a repeated Loaded event reloads the list instead of duplicating
            // its rows.
            _hostEntityList.Clear();
            List<HostEntity> list = DataManager.GetHostList(string.Empty, string.Empty);
            // devID is a string, so the order is string order: "10" sorts before "2".
            list = list.OrderBy(p => p.devID).ToList();
            list.ForEach(a => _hostEntityList.Add(a));
            lbHost.ItemsSource = _hostEntityList;

            // The edit and delete menu is attached only for administrators. The PropertyChanged
            // handler in the constructor attaches it when an admin logs in later, and removes it
            // when a non-admin logs in.
            if (paramerterHelper.CurrentUser != null && paramerterHelper.CurrentUser.IsAdmin)
            {
                ContextMenu contextMenu = this.Resources["contextMenu"] as ContextMenu;
                if (contextMenu != null)
                {
                    lbHost.ContextMenu = contextMenu;
                }
            }
        }

        private void lbHost_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The first two menu items are taken to be edit and delete, in that order.
            ListBox lb = sender as ListBox;
            // Non-administrators have no menu attached, so there is nothing to enable.
            if (lb.ContextMenu == null)
                return;
            MenuItem menuItemEdit = lb.ContextMenu.Items.GetItemAt(0) as MenuItem;
            MenuItem menuItemDel = lb.ContextMenu.Items.GetItemAt(1) as MenuItem;

            if (_selectedEntity != null)
            {
                menuItemEdit.IsEnabled = true;
                menuItemDel.IsEnabled = true;
            }
            else
            {
                menuItemEdit.IsEnabled = false;
                menuItemDel.IsEnabled = false;
            }
        }

        private void lbHost_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection keeps the previous entity, so the menu can still act on a host
            // that is no longer selected, until that host is deleted.
            if (lbHost.SelectedItem != null)
            {  
                _selectedEntity = lbHost.SelectedItem;
            }
        }


        /// <summary>
        /// Dispatches on the clicked MenuItem's Name. Any exception, whether from a dialog or a
        /// data call, ends up in a message box.
        /// </summary>
        private void menuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                switch (menuItem.Name)
                {
                    case "menuAdd":
                        {
                            // The new host starts with an empty name. It is written and listed
                            // only if the dialog is confirmed.
                            HostEntity entity = new HostEntity();
                            entity.Name = string.Empty;
                            HostDetail dialog = new HostDetail(entity);
                            // ShowDialog returns a nullable bool, and only true counts as
                            // confirmation.
                            if (dialog.ShowDialog().Value)
                            {
                                // The ID returned by the insert is stored on the entity before it
                                // joins the list.
                                entity.ID = DataManager.InsertHostEntity(entity);
                                // ChangeDataVersion follows each add and delete.
                                paramerterHelper.ChangeDataVersion();
                                _hostEntityList.Add(entity);
                            }
                        }
                        break;
                    case "menuEdit":
                        {
                            if (_selectedEntity is HostEntity)
                            {
                                HostEntity entity = _selectedEntity as HostEntity;
                                // The dialog edits the same object the list shows, so its changes
                                // appear before they are saved.
                                HostDetail dialog = new HostDetail(entity);
                                if (dialog.ShowDialog().Value)
                                {
                                    //只允许修改名称
                                    string strSql = string.Format("update Host set Name='{1}' where devID='{0}'", SqlText(entity.devID), SqlText(entity.Name));
                                    // Only Name is written, keyed by devID. Both values pass
                                    // through SqlText so quotes inside them are doubled.
                                    var result = DbHelper.ExecuteNonQuery(strSql);
                                    if (result.Result)
                                    {
                                        MessageBox.Show("保存成功.");
                                    }
                                    else
                                    {
                                        MessageBox.Show("保存失败.\r\n原因:" + result.ErrorMessage);
                                        // On failure the in-memory name is cleared, so the list
                                        // stops showing the rejected name.
                                        entity.Name = string.Empty;
                                    }
                                }
                            }
                        }
                        break;
                    case "menuDel":
                        //delete
                        {
                            if (_selectedEntity is HostEntity)
                            {
                                MessageBoxResult result = MessageBox.Show(App.Resource("MSG_Delete"), "", MessageBoxButton.YesNo);
                                if (result == MessageBoxResult.Yes)
                                {
                                    HostEntity entity = _selectedEntity as HostEntity;
                                    // The devID "0" row is refused with a message; return leaves
                                    // the handler without deleting.
                                    if (entity.devID == "0")
                                    {
                                        MessageBox.Show(App.Resource("DeleteHost_HostControl"));
                                        return;
                                    }
                                    DataManager.DeleteHostEntity(entity.devID);
                                    paramerterHelper.ChangeDataVersion();
                                    _hostEntityList.Remove(entity);
                                    // Clearing the selection disables edit and delete until
                                    // another host is selected.
                                    _selectedEntity = null;
                                }
                            }
                        }
                        break;
                    case "menuReName":
                        break;
                    case "menuTop":
                        break;
                    case "menuUp":
                        break;
                    case "menuDown":
                        break;
                    case "menuBotton":
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        private void BtnExec_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
             // Aimed by the HostIP/HostSubnetMask parameters (127.0.0.1 here), like Login's search.
             // GetBroadcastIp gives null when they do not parse, and then nothing is searched.
             IPEndPoint host = App.GetBroadcastIp(8000);
             if (host == null) return;
             string ip = host.Address.ToString();

             // An empty datagram goes out first, which also binds the socket so the receive loop
             // can run. Each click queues another receive loop on the shared socket.
             client.Send(new byte[0], 0, new IPEndPoint(IPAddress.Parse(ip), 8000));
            //接收消息
            ThreadPool.QueueUserWorkItem(o => RecvMessage());
            //广播
            sendBroadcast(ip);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Uses WMI to walk IP-enabled adapters that report an address, a subnet mask and a
        /// gateway, and computes the broadcast address from the first entry of each. The last
        /// matching adapter wins. It returns null when none matches and an empty string on any
        /// exception.
        /// </summary>
        private string GetLocalIp()
        {
            try
            {
                string ip = null;
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (Convert.ToBoolean(mo["ipEnabled"]))
                    {
                        string ipAddress, subnetMask, defaultGateway;
                        ipAddress = subnetMask = defaultGateway = null;
                        if (mo["IPAddress"] != null && mo["IPSubnet"] != null && mo["DefaultIPGateway"] != null)
                        {
                            ipAddress = (mo["IPAddress"] as string[])[0];
                            Console.WriteLine("IPAddress:" + ipAddress);
                            subnetMask = (mo["IPSubnet"] as string[])[0];
                            Console.WriteLine("IPSubnet:" + (mo["IPSubnet"] as string[])[0]);
                            defaultGateway = (mo["DefaultIPGateway"] as string[])[0];
                            Console.WriteLine("DefaultIPGateway:" + (mo["DefaultIPGateway"] as string[])[0]);
                            ip = GetBroadcast(ipAddress, subnetMask);
                        }
                    }
                }  
                return ip;
            }
            catch (Exception)
            {
                
                return "";
            }
           
        }
        /// <summary>
        /// Static, so one lock serialises reply handling across every receive loop in every
        /// instance of this control.
        /// </summary>
        static object HostLock=new object();
        /// <summary>
        /// Loops without end: it blocks in Receive, splits each reply on '*', and handles only
        /// SLAVE replies with at least 11 fields. Exceptions are logged and the loop carries on.
        /// </summary>
        void RecvMessage()
        {
            byte[] datagram;
            // Receive overwrites ep with the sender's endpoint. The starting value does not filter
            // which replies are read.
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, 8000);
            while (true)
            {
                try
                {
                    //接收下位机消息，并展示至nogrid
                    datagram = client.Receive(ref ep);
                    string strMessage = Encoding.UTF8.GetString(datagram);
                    Console.WriteLine(strMessage);
                    if (strMessage == null && strMessage.Length <= 0) return;
                    string [] fields =strMessage.Split('*');
                    // Example: the sample reply below starts with '*', so it splits into 11
                    // fields, the first one empty. fields[4] is "MASTER", so it is skipped; a
                    // SLAVE reply takes devID from fields[5], version from fields[2] and IP from
                    // fields[6].
                    if (fields.Length < 11) continue;
                    //*HA*1.0*REP*MASTER*000000001708**0*255.255.0.7*8888*CFCA#
                    lock (HostLock)
                    {
                        if (fields[4] == "SLAVE")
                        {
                            HostEntity entity = new HostEntity();
                            entity.devID = fields[5];
                            entity.communicateType = 0;
                            entity.Name = "";
                            entity.ProVersion = fields[2];
                            entity.IP = fields[6];
                            // A reply is matched to an existing row by devID only.
                            HostEntity curHostEntity = _hostEntityList.Where(p => p.devID == entity.devID).FirstOrDefault();
                            List<string> lstSql = new List<string>();
                            // A device id already listed is updated in place, so a repeated reply
                            // does not add a second row. It keeps the name it already has.
                            if (curHostEntity != null)
                            {
                                entity.Name = curHostEntity.Name;
                                string strSql = " Update Host Set Name='{0}',[communicateType]='{1}',[proVersion]='{2}',[IP]='{3}' where [devID]='{4}' ";
                                strSql = string.Format(strSql, SqlText(entity.Name), entity.communicateType, SqlText(entity.ProVersion), SqlText(entity.IP), SqlText(entity.devID));
                                lstSql.Add(strSql);
                                

                            }
                            else
                            {
                                string strSql = " Insert into [Host] (Name,[devID],[communicateType],[proVersion],[IP]) values ('{0}','{1}',{2},'{3}','{4}')";
                                strSql = string.Format(strSql, SqlText(entity.Name), SqlText(entity.devID), entity.communicateType, SqlText(entity.ProVersion), SqlText(entity.IP));
                                lstSql.Add(strSql);                                
                            }
                            // Each branch adds one statement, which is sent through the list
                            // overload; success is judged by BoolValue.
                            var result = DbHelper.ExecuteNonQuery(lstSql);
                            if (result.BoolValue)
                            {
                                // Invoke is synchronous and runs on the UI thread, which owns the
                                // bound collection. Removing and then adding moves the updated
                                // host to the end of the list.
                                this.Dispatcher.Invoke(new Action(() =>
                                {
                                    if (curHostEntity != null) _hostEntityList.Remove(curHostEntity);
                                    _hostEntityList.Add(entity);
                                }));
                            }
                            else
                            {
                                // A failed write is shown and logged, and the loop moves on to the
                                // next reply.
                                MessageBox.Show(result.ErrorMessage);
                                Logs.LogWrite(result.ErrorMessage);
                            }

                        }
                    }                       

                }
                catch (Exception e)
                {
                    Logs.LogWrite(e.Message);
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal: a'b becomes a''b. A
        /// null stays null, and string.Format renders it as an empty literal.
        /// </summary>
        static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Sends the fixed query text to bdIP on port 8000, then sleeps 100 ms on the calling
        /// thread, which is the UI thread when called from btnSearch_Click.
        /// </summary>
        void sendBroadcast(string bdIP)
        {            
            IPEndPoint bdep = new IPEndPoint(IPAddress.Broadcast, 8000);

            // The query goes to the address btnSearch_Click computed; bdep is built but not
            // used.
            IPEndPoint ep = new IPEndPoint(IPAddress.Parse(bdIP), 8000);
            byte[] msg = Encoding.UTF8.GetBytes("*HA*V1*ASK*ALL*CLIENT*CRC#");
            client.Send(msg, msg.Length, ep);
            Thread.Sleep(100);
        }
        /// <summary>
        /// Sets every host bit of the address, so ipAddress and subnetMask must be the same address
        /// family or the index runs past the mask's bytes. Parse throws on text that is not an
        /// address.
        /// </summary>
        public static string GetBroadcast(string ipAddress, string subnetMask)
        {
            byte[] bIP = IPAddress.Parse(ipAddress).GetAddressBytes();
            byte[] bSubnet = IPAddress.Parse(subnetMask).GetAddressBytes();

            for (int i = 0; i < bIP.Length; i++)
            {
                bIP[i] = (byte)(~bSubnet[i] | bIP[i]);
            }
            return new IPAddress(bIP).ToString();
        }


 

    }
}
