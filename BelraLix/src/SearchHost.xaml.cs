/*
 * Lets the user find devices on the local network by UDP broadcast, view their network settings
 * and push new settings to one of them. On construction it fills the local adapter boxes and binds
 * the list to the shared Commons.listMaster. A search sends an empty datagram and then an ASK
 * broadcast on port 8000 through the one shared UdpClient, while a thread-pool loop reads replies
 * and adds MASTER entries on the UI thread. An update first checks the account over TCP, then
 * sends a SET datagram to the selected device. A double-click instead hands the device IMEI to
 * ClickHost and closes.
 */
using Commun;
using Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace BelraLix
{
    /// <summary>
    /// SearchHost.xaml 的交互逻辑
    /// 搜索主机
    /// </summary>
    public partial class SearchHost : Window
    {
         /// <summary>
        /// 工作站点击
        /// </summary>
        public RoutedEventHandler ClickHost;

        /// <summary>
        /// 常用方法
        /// </summary>
        private CommonHelper commonHelper = CommonHelper.Create();

        /// <summary>
        /// 广播客户端
        /// </summary>
        private UdpClient client = new UdpClient(AddressFamily.InterNetwork) { EnableBroadcast = true };

        /// <summary>
        /// 系统配置参数
        /// </summary>
        private ParameterHelper _helper = null;

        /// <summary>
        /// Only runs InitializeComponent; the public constructor chains to it so the text boxes
        /// exist before setLocalIp writes to them.
        /// </summary>
        private SearchHost() 
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the first known device at once, so the detail boxes are filled when results from
        /// an earlier search are already in Commons.listMaster.
        /// </summary>
        public SearchHost(ParameterHelper helper) :this()
        {
            this._helper = helper;
            //初始化数据
            setLocalIp();
            //绑定空的数据
            lvHost.ItemsSource = Commons.listMaster;
            if (Commons.listMaster != null && Commons.listMaster.Count > 0)
            {
                showMaster(Commons.listMaster[0]);
            }
        }

        /// <summary>
        /// Border拖动鼠标左键按下
        /// </summary>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// 点击按钮关闭搜索工作站窗口
        /// </summary>
        private void CloseWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog; WPF throws if the
            // window was opened with Show.
            this.DialogResult = false;
        }

        /// <summary>
        /// 选择设备更变数据
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, for example when
            // ItemsSource is reassigned in RecvMessage, so a null item is ignored.
            if (lvHost.SelectedItem != null)
            {
                MasterEntity masterEntity = lvHost.SelectedItem as MasterEntity;
                showMaster(masterEntity);
            }
        }

        /// <summary>
        /// Order matters: the empty send comes first and binds the shared socket to a local port,
        /// so the receive loop started next has a bound socket to read replies from.
        /// </summary>
        private void BtnSearchClick(object sender, RoutedEventArgs e)
        {
            //获取ip地址，发送一次空包，让windows机器进入防火墙判断。
            // GetBroadcastIp gives null when HostIP/HostSubnetMask do not parse, and then nothing
            // is searched.
            IPEndPoint host = App.GetBroadcastIp(8000);
            if (host == null) return;
            // The address goes through a string and is parsed back, so the same text can be passed
            // on to sendBroadcast.
            string broadcastIp = host.Address.ToString();
            client.Send(new byte[0],0,new IPEndPoint(IPAddress.Parse(broadcastIp),8000));
            //发送广播消息开始接收。
            ThreadPool.QueueUserWorkItem((o)=>{
                // The loop never returns, so it holds a thread-pool thread for as long as the
                // process runs.
                RecvMessage();
            });
            // Runs on the UI thread, so the window stays frozen for the 100 ms pause inside
            // sendBroadcast.
            sendBroadcast(broadcastIp);
        }

        /// <summary>
        /// 获取本机广播地址
        /// </summary>
        /// <returns>本机广播地址</returns>
        private string GetLocalIp()
        {
            // Returns the broadcast address of the last IP-enabled adapter that has an address, a
            // mask and a gateway, null if no adapter qualifies, and an empty string if WMI or
            // GetBroadcast throws.
            try
            {
                string bdip = null;
                //获取ip地址
                System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
                System.Management.ManagementObjectCollection moc = mc.GetInstances();
                foreach (System.Management.ManagementObject mo in moc)
                {
                    //判断是否启动Ip。
                    if (Convert.ToBoolean(mo["ipEnabled"]))
                    {
                        string ipAddress = null;
                        string ipSubnet = null;
                        string defaultIPGateway = null;
                        if (mo["IPAddress"] != null && mo["IPSubnet"] != null && mo["DefaultIPGateway"] != null)
                        {
                            // Only the first entry of each WMI array is used; on an adapter with
                            // several addresses the others are ignored.
                            ipAddress = (mo["IPAddress"] as string[])[0];
                            Console.WriteLine("IPAddress:" + ipAddress);
                            ipSubnet = (mo["IPSubnet"] as string[])[0];
                            Console.WriteLine("IPSubnet:" + (mo["IPSubnet"] as string[])[0]);
                            defaultIPGateway = (mo["DefaultIPGateway"] as string[])[0];
                            Console.WriteLine("DefaultIPGateway:" + (mo["DefaultIPGateway"] as string[])[0]);
                            bdip = GetBroadcast(ipAddress, ipSubnet);
                        }
                    }
                }
                return bdip;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 接收消息
        /// </summary>
        private void RecvMessage()
        {
            byte[] bytes;
            // Receive overwrites this endpoint with the sender of each datagram; the starting
            // value only fixes the address family.
            IPEndPoint end = new IPEndPoint(IPAddress.Any, 8000);
            while (true)
            {
                try
                {
                    //读取数据
                    bytes = client.Receive(ref end);
                    //读取数据
                    string strData = Encoding.UTF8.GetString(bytes);
                    System.Console.WriteLine("strData:" + strData);
                    //判断字符串,添加一条日志数据
                    if (strData != null && strData.Length > 0)
                    {
                        //*HA*V1*ASK*ALL*CLIENT*CRC#  
                        //*HA*V1*BACK*ALL*MASTER*WOOD*1234*192.168.0.110*0.0.0.0*0.0.0.0*192.168.0.110*8001#
                        string[] strs = strData.Split('*');
                        // A valid reply needs at least 11 '*'-separated fields. The leading '*'
                        // makes strs[0] empty. The client's own ASK message splits into 7 fields,
                        // so it would fail this check.
                        if (strs.Length >= 11)
                        {
                            if(strs[4].Equals("MASTER"))
                            {
                                // Commons.listMaster is bound to the ListView, so it is changed
                                // only through the dispatcher, never from this worker thread.
                                this.Dispatcher.Invoke(new ThreadStart(() =>
                                    {
                                        Commons.addMaster(strData);
                                        //重新赋值源
                                        lvHost.ItemsSource = new List<MasterEntity>();
                                        // The list is first set to an empty one and then back,
                                        // because assigning the same reference again would not
                                        // make the ListView re-read the changed contents.
                                        lvHost.ItemsSource = Commons.listMaster;
                                    }));
                            }
                        }
                    }
                }
                catch
                {
                    // Any receive or parse error pauses the loop for two seconds, then it tries
                    // again; errors are never passed to the user.
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// 发送广播消息
        /// </summary>
        private void sendBroadcast(string bdIP)
        {
            IPEndPoint end = new IPEndPoint(IPAddress.Broadcast, 8000);
            //广播地址 8000 端口
            IPEndPoint iep = new IPEndPoint(IPAddress.Parse(bdIP), 8000);
            byte[] data = Encoding.UTF8.GetBytes("*HA*V1*ASK*ALL*CLIENT*CRC#");
            //发送数据
            client.Send(data,data.Length, iep);
            //完成休息
            Thread.Sleep(100);
        }

        /// <summary>
        /// 获取本机的
        /// </summary>
        private void setLocalIp()
        {
            //获取ip地址
            string bdip = null;
            // Each IP-enabled adapter with an address, a mask and a gateway overwrites the local
            // boxes, so the last such adapter in WMI order is the one shown.
            System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
            System.Management.ManagementObjectCollection moc = mc.GetInstances();
            foreach (System.Management.ManagementObject mo in moc)
            {
                if (Convert.ToBoolean(mo["ipEnabled"]))
                {
                    string ipAddress = null;
                    string ipSubnet = null;
                    string defaultIPGateway = null;
                    if (mo["IPAddress"] != null && mo["IPSubnet"] != null && mo["DefaultIPGateway"] != null)
                    {
                        ipAddress = (mo["IPAddress"] as string[])[0];
                        Console.WriteLine("IPAddress:" + ipAddress);
                        if(ipAddress != null)
                        {
                            tb_local_ip.Text = ipAddress;
                        }
                        ipSubnet = (mo["IPSubnet"] as string[])[0];
                        Console.WriteLine("IPSubnet:" + (mo["IPSubnet"] as string[])[0]);
                        if(ipSubnet != null)
                        {
                            tb_local_subnet.Text = ipSubnet;
                        }
                        defaultIPGateway = (mo["DefaultIPGateway"] as string[])[0];
                        Console.WriteLine("DefaultIPGateway:" + (mo["DefaultIPGateway"] as string[])[0]);
                        if(defaultIPGateway != null)
                        {
                            tb_local_gateway.Text = defaultIPGateway;
                        }
                        bdip = GetBroadcast(ipAddress, ipSubnet);
                    }
                }
            }

            //获取dns地址
            string hostName = Dns.GetHostName();
            // The DNS boxes show the first and second addresses the resolver returns for the local
            // host name; if there are fewer, a box keeps its earlier text.
            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostByName(hostName);
            IPAddress[] adds = ipEntry.AddressList;
            string dns;
            if (adds != null && adds.Length > 0)
            {
               dns = adds[0].ToString();
               Console.WriteLine("dns1:" + dns);
               if (dns != null)
               {
                   tb_local_dns1.Text = dns;
               }
            }
            if (adds != null && adds.Length > 1)
            {
                dns = adds[1].ToString();
                Console.WriteLine("dns2:" + dns);
                if (dns != null)
                {
                   tb_local_dns2.Text = dns;
                }
            }
        }

        /// <summary>
        /// 显示
        /// </summary>
        private void showMaster(MasterEntity masterEntity)
        {
            if(masterEntity != null)
            {
                tb_host_imei.Text = masterEntity.IMEI;
                tb_host_ip.Text = masterEntity.IntranetIP;
                tb_host_subnet.Text = masterEntity.IPSubnet;
                tb_host_gateway.Text = masterEntity.DefaultIPGateway;
                tb_host_dns1.Text = masterEntity.DNS;
                // The empty-string concatenation turns the port into text and also gives an empty
                // box if the value is null.
                tb_host_port.Text = masterEntity.IntranetPort + "";
            }
        }

        /// <summary>
        /// 列表双击更变数据
        /// </summary>
        private void lvHost_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The IMEI is passed as the sender argument of ClickHost. The window closes only when
            // a handler is attached; otherwise the double-click does nothing.
            if (lvHost.SelectedItem != null)
            {
                //获取数据
                MasterEntity masterEntity = lvHost.SelectedItem as MasterEntity;
                string imei = masterEntity.IMEI;
                if (ClickHost != null)
                {
                    ClickHost(imei, null);
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in this order, and the first blank field stops the update with its
            // own message. The field values are not checked for format.
            if (string.IsNullOrWhiteSpace(this.account.Text.Trim()))
            {
                MessageBox.Show("认证信息:账户不能为空.");
                return;
            }
            if (string.IsNullOrWhiteSpace(this.password.Password))
            {
                MessageBox.Show("认证信息:密码不能为空.");
                return;
            }

            //列表数据
            if (lvHost.SelectedItem == null)
            {
                MessageBox.Show("请选择设备列表数据.");
                return;
            }
            //验证数据
            if (string.IsNullOrWhiteSpace(tb_host_ip.Text))
            {
                MessageBox.Show("Ip地址,不能为空.");
                return;
            }
            if (string.IsNullOrWhiteSpace(tb_host_subnet.Text))
            {
                MessageBox.Show("当前掩码,不能为空.");
                return;
            }
            if (string.IsNullOrWhiteSpace(tb_host_gateway.Text))
            {
                MessageBox.Show("网关,不能为空.");
                return;
            }
            if (string.IsNullOrWhiteSpace(tb_host_dns1.Text))
            {
                MessageBox.Show("DNS,不能为空.");
                return;
            }
            if (string.IsNullOrWhiteSpace(tb_host_port.Text))
            {
                MessageBox.Show("通信端口,不能为空.");
                return;
            }

            string account = this.account.Text;
            string password = this.password.Password;
            //错误消息
            string errorMessage = "认证信息失败,无法更新。请输入正确账号密码。";
            //进入
            MasterEntity masterEntity = (MasterEntity)lvHost.SelectedItem;

            //开启线程
            Thread thread = new Thread(() => {
               // The work runs on a background thread so the TCP round trip does not block the UI.
               // Any step that touches controls goes through the dispatcher.
               try
               {
                   //显示遮罩
                   this.Dispatcher.Invoke(new Action(()=>{
                        this.converGrid.Visibility = Visibility.Visible ; 
                   }));

                   //首先登陆指令
                   string accessCommand = CommandHelper.accessCommand(1, masterEntity.IMEI, "CHECK", account, Commons.MD5Encrypt(password), 0);
                   StringResult result = TcpService.RequestData(App.ParameterHelper.HostIP, App.ParameterHelper.HostPort, accessCommand);
                   if (!result.Result)
                   {
                       AsyShowMessage(result.ErrorMessage);
                       Logs.LogWrite(result.ErrorMessage);
                   }
                   else
                   {
                        //识别信息
                        string[] acceptStr = result.StringValue.Split('*');
                        // The authority sits in the eighth '*'-separated field of the reply. It is
                        // upper-cased and any '#' removed, so "admin#" counts as "ADMIN".
                        if (acceptStr.Length > 7)
                        {
                            string authority = acceptStr[7].ToUpper().Replace("#", "");
                            if (authority == "ADMIN")
                            {
                                //用户信息
                                string updateCode = string.Empty;
                                //更变工作站数据 
                                this.Dispatcher.Invoke(new Action(()=>{
                                    // The SET command is built on the UI thread because it reads
                                    // the text boxes. It uses their values at send time, in the
                                    // order IMEI, IP, mask, gateway, DNS, port, account, password
                                    // hash.
                                    updateCode = string.Format("*HA*V{0}*SET*{1}*CLIENT*{2}*{3}*{4}*{5}*{6}*{7}*{8}#",
                                                  1, tb_host_imei.Text, this.tb_host_ip.Text, this.tb_host_subnet.Text, this.tb_host_gateway.Text,
                                                  this.tb_host_dns1.Text, this.tb_host_port.Text, this.account.Text, Commons.MD5Encrypt(this.password.Password));
                                }));
                                
                                // If the dispatcher call fails to fill updateCode, nothing is
                                // sent; the finally block still hides the overlay.
                                if(string.IsNullOrEmpty(updateCode))
                                {
                                    AsyShowMessage("获取通信码失败。");
                                    return;
                                }
                            
                                //获取主机ip
                                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(masterEntity.IntranetIP), 8000);
                                byte[] data = Encoding.UTF8.GetBytes(updateCode);
                                // The settings go by UDP straight to the device's current intranet
                                // address on port 8000, and no reply is awaited.
                                client.Send(data, data.Length, ep);
                            }
                            else
                            {
                                AsyShowMessage(errorMessage);
                            }
                        }
                        else
                        {
                            AsyShowMessage(errorMessage);
                        }
                    }
                }
                catch (Exception ex)  
                {
                    AsyShowMessage(ex.Message);
                    Logs.LogWrite(ex.Message);
                }
                finally
                {
                    // Runs on every path, including the early return and any exception, so the
                    // overlay never stays visible.
                    this.Dispatcher.Invoke(new Action(()=>{
                         this.converGrid.Visibility = Visibility.Collapsed ;  
                    }));
                }
            });
            // As a background thread it does not keep the process alive if the window or
            // application closes during the update.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 异步显示
        /// </summary>
        private void AsyShowMessage(string Message)
        {
            // Invoke is synchronous and MessageBox.Show is modal, so the worker thread waits until
            // the user closes the box, and the overlay stays visible until then.
            this.Dispatcher.Invoke(new Action(() => { MessageBox.Show(Message); }));
        }
    
        /// <summary>
        /// 获取广播ip
        /// </summary>
        /// <param name="ipAddress">ip地址</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <returns></returns>
        public static string GetBroadcast(string ipAddress, string subnetMask)
        {
            // Parse throws FormatException on text that is not an address. An IPv4 mask with an
            // IPv6 address runs past the end of the mask array.
            byte[] ip = IPAddress.Parse(ipAddress).GetAddressBytes();
            byte[] subnet = IPAddress.Parse(subnetMask).GetAddressBytes();
            for (int i = 0; i < ip.Length; i++)
            {
                ip[i] = (byte)(~subnet[i] | ip[i]);
            }
            return new IPAddress(ip).ToString();
        }
    }
}
