/*
 * Keeps one shared TCP connection to a host and exchanges text messages over it. Create hands out
 * a single instance whose address and port depend on NetMode, taken from set values or else from
 * the parameter table. Send connects on demand and writes the message. Replies arrive only through
 * the receive loop that StartRevice runs. That loop gathers bytes into whole messages and raises
 * ReceivedEvent for each. It routes "*STATE*" pushes to ReceiveStatueDataEvent and completes the
 * SocketAsyncEventArgs that SendAsync left pending, so only one send can await a reply at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Data;

namespace Commun
{
    /// <summary>
    /// Socket帮助类
    /// </summary>
    public class CommonHelper
    {
        #region 属性

        /// <summary>
        /// 网络模型
        /// </summary>
        public int NetMode { get { return _NetMode; } set { _NetMode = value; } }

        /// <summary>
        /// While null, the getter reads the stored value again on every access.
        /// </summary>
        private string _IntranetIP;

        /// <summary>
        /// 内网IP地址; unset, the address and ports are the ones stored in Parameters (login, settings)
        /// </summary>
        public string IntranetIP { get { return _IntranetIP ?? ParameterTableHelper.GetParaValue("IntranetIP"); } set { _IntranetIP = value; } }

        private string _OuterNetIP;

        /// <summary>
        /// 外网IP地址
        /// </summary>
        public string OuterNetIP { get { return _OuterNetIP ?? ParameterTableHelper.GetParaValue("OuterNetIP"); } set { _OuterNetIP = value; } }

        /// <summary>
        /// Zero or less means unset, and the getter then parses the stored value with int.Parse on
        /// each read, which throws if it is not a number.
        /// </summary>
        private int _IntranetPort;

        /// <summary>
        /// 内网端口
        /// </summary>
        public int IntranetPort { get { return _IntranetPort > 0 ? _IntranetPort : int.Parse(ParameterTableHelper.GetParaValue("IntranetPort")); } set { _IntranetPort = value; } }

        private int _OuterNetPort;

        /// <summary>
        /// 外网端口
        /// </summary>
        public int OuterNetPort { get { return _OuterNetPort > 0 ? _OuterNetPort : int.Parse(ParameterTableHelper.GetParaValue("OuterNetPort")); } set { _OuterNetPort = value; } }

        #endregion 属性

        #region 字段

        /// <summary>
        /// Tcp客户端
        /// </summary>
        private TcpClient tcpClient = null;

        /// <summary>
        /// 网络模型
        /// </summary>
        private int _NetMode = 1;

        /// <summary>
        /// Single instance shared by Create and IsConnected; Create makes it on the first call and
        /// returns the same object afterwards.
        /// </summary>
        private static CommonHelper _commonHelper;

        /// <summary>
        /// Args of the send awaiting a reply: SendAsync sets them, and the receive loop clears them
        /// once it completes or drops them.
        /// </summary>
        private SocketAsyncEventArgs _socketAsyncEventArgs = null;

        /// <summary>
        /// True while a SendAsync awaits its reply; the receive loop completes args with a reply
        /// only while this is set.
        /// </summary>
        private bool _isRevice = false;

        /// <summary>
        /// Keeps the receive loop running. It is checked only between passes, so a loop blocked in
        /// Receive stops only after that call returns.
        /// </summary>
        private bool keepalive = false;

        /// <summary>
        /// 已接收的字节: a reply "*...#" until its closing '#' has come
        /// </summary>
        private List<byte> _received = new List<byte>();

        /// <summary>
        /// 接收处理事件
        /// </summary>
        public event ReceivedEventHandler ReceivedEvent;

        /// <summary>
        /// 设备状态处理: the pushed "id:value;..." list
        /// </summary>
        public delegate void ReceiveStatueData(string Message);

        /// <summary>
        /// 设备状态事件: raised when the host pushes "*STATE*id:value;...#" after a state change.
        /// </summary>
        public event ReceiveStatueData ReceiveStatueDataEvent;

        #endregion 字段

        /// <summary>
        /// 构造函数
        /// </summary>
        private CommonHelper()
        {
        }

        /// <summary>
        /// 通过域名获取IP地址
        /// </summary>
        /// <param name="hostNameOrAddress">域名</param>
        /// <returns>IP地址</returns>
        private IPAddress[] GetIPByDNS(string hostNameOrAddress)
        {
            // GetIPAddress uses only the first address of the result.
            return Dns.GetHostAddresses(hostNameOrAddress);
        }

        /// <summary>
        /// 检查连接状态
        /// </summary>
        /// <returns>返回状态</returns>
        public static bool IsConnected()
        {
            // Also false when Create has never been called or no connection has been made yet.
            if (_commonHelper != null && _commonHelper.tcpClient != null && _commonHelper.tcpClient.Connected)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 创建类对象
        /// </summary>
        public static CommonHelper Create()
        {
            if (_commonHelper == null)
            {
                _commonHelper = new CommonHelper();
            }
            return _commonHelper;
        }

        /// <summary>
        /// 关闭套接字连接
        /// </summary>
        public void Disconnect()
        {
            if (tcpClient != null && tcpClient.Connected)
            {
                // Disconnect(false) ends the connection without allowing the socket to be reused,
                // and Close releases it; the next Send or receive pass then builds a new
                // TcpClient.
                tcpClient.Client.Disconnect(false);
                tcpClient.Client.Close();
            }
        }

        /// <summary>
        /// 获取IP地址
        /// </summary>
        public IPAddress GetIPAddress()
        {
            string IP = string.Empty;
            // Mode 1 takes the intranet address, which must be a literal IP; mode 2 takes the
            // outer address, which may be a host name resolved through DNS.
            if (NetMode == 1)
            {
                IP = IntranetIP;
            }
            else if (NetMode == 2)
            {
                IP = OuterNetIP;
            }
            if (NetMode == 2)
            {
                return GetIPByDNS(IP)[0];
            }
            else
            {
                return IPAddress.Parse(IP);
            }
        }

        /// <summary>
        /// 获取端口号
        /// </summary>
        public int GetPort()
        {
            // Uses the same NetMode choice as GetIPAddress; any mode other than 1 or 2 fails here.
            if (NetMode == 1)
            {
                return IntranetPort;
            }
            else if (NetMode == 2)
            {
                return OuterNetPort;
            }
            else
            {
                throw new Exception("端口获取错误!");
            }
        }

        /// <summary>
        /// 连接Socket服务器
        /// </summary>
        public void Connect(IPAddress ipAddress, int port)
        {
            try
            {
                // Each call builds a new TcpClient that replaces the previous one, and Connect
                // blocks until the connection succeeds or fails.
                tcpClient = new TcpClient(AddressFamily.InterNetwork);
                IPEndPoint endPoint = new IPEndPoint(ipAddress, port);
                tcpClient.Connect(endPoint);
            }
            catch (SocketException ex)
            {
                // The socket error is rethrown as a plain Exception carrying the endpoint, so
                // callers that catch SocketException separately do not see it as one.
                throw new Exception(string.Format("连接[{0}:{1}]出现异常,异常信息:{2}。", ipAddress, port, ex.Message));
            }
        }

        /// <summary>
        /// 发送数据,并返回响应消息
        /// </summary>
        /// <param name="message">报文</param>
        /// <param name="receiveTimeout">接收超时时间</param>
        /// <returns>返回结果</returns>
        public string Send(string message, int receiveTimeout)
        {
            try
            {
                // Waits 100 ms before every send, which spaces out consecutive messages.
                Thread.Sleep(100);
                if (tcpClient == null || !tcpClient.Connected)
                {
                    Connect(GetIPAddress(), GetPort());
                }
                if (tcpClient.Connected)
                {
                    // Encodes with Encoding.Default, while the receive loop decodes incoming bytes
                    // as UTF-8.
                    byte[] buffer = System.Text.Encoding.Default.GetBytes(message);
                    tcpClient.Client.Send(buffer);
                    // The reply is not read here, so the result is always empty. It reaches the
                    // caller through the receive loop, via events or the pending args.
                    return string.Empty;
                }
                else
                {
                    throw new Exception("连接失败");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as the overload below with a fixed 5000 ms timeout.
        /// </summary>
        public void SendAsync(string message, SocketAsyncEventArgs args)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Marks the args pending before sending, so a reply read right after the send
                    // finds them; a failed send completes them at once with Error set and Data
                    // null.
                    _isRevice = true;
                    _socketAsyncEventArgs = args;
                    Send(message, 5000);
                }
                catch (Exception ex)
                {
                    args.Error = ex;
                    args.SocketCompleted(null);
                    _socketAsyncEventArgs = null;
                }
            });
        }

        public void SendAsync(string message, int receiveTimeout, SocketAsyncEventArgs args)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // As in the overload above, the args are marked pending first and completed
                    // with the error if the send throws.
                    _isRevice = true;
                    _socketAsyncEventArgs = args;
                    Send(message, receiveTimeout);
                }
                catch (Exception ex)
                {
                    args.Error = ex;
                    args.SocketCompleted(null);
                    _socketAsyncEventArgs = null;
                }
            });
        }

        /// <summary>
        /// 接收任务
        /// </summary>
        private void Receive()
        {
            while (keepalive)
            {
                try
                {
                    //连接
                    if (tcpClient == null || !tcpClient.Connected)
                    {
                        Connect(GetIPAddress(), GetPort());
                    }
                    if (tcpClient.Connected)
                    {
                        //初始化缓冲区存储空间
                        byte[] buffer = new byte[1024];
                        string result = string.Empty;
                        // Blocks until data arrives. Each call reads at most 1024 bytes, so a
                        // reply "*...#" is gathered over the calls and taken whole at its '#'.
                        int resultLen = tcpClient.Client.Receive(buffer);
                        if (resultLen > 0)
                        {
                            _received.AddRange(buffer.Take(resultLen));
                            // A message starting with '*' is held until its last byte is '#'. For
                            // example, the chunks "*AB" then "C#" give "*ABC#" on the second pass.
                            // Anything not starting with '*' is taken as soon as it arrives.
                            if (_received[0] == '*' && _received[_received.Count - 1] != '#')
                            {
                                continue;
                            }
                            byte[] resultBuffer = _received.ToArray();
                            // Cleared before decoding, so the next message starts in an empty
                            // buffer.
                            _received.Clear();
                            result = System.Text.Encoding.UTF8.GetString(resultBuffer);

                            // ReceivedEvent sees every message, state pushes and replies alike,
                            // before the handling below.
                            OnReceivedEvent(result);
                            // A state push is no reply, so it completes no pending args.
                            if (result.StartsWith("*STATE*"))
                            {
                                ReceiveStatueData handler = ReceiveStatueDataEvent;
                                if (handler != null)
                                {
                                    // Strips the prefix and every '#'; for example,
                                    // "*STATE*3:1;5:0;#" is delivered as "3:1;5:0;".
                                    handler(result.Replace("*STATE*", "").Replace("#", ""));
                                }
                            }
                            else if (_isRevice && _socketAsyncEventArgs != null)
                            {
                                // Completes the pending send with the reply text, then clears the
                                // pending state so a later message is not taken as its reply.
                                _socketAsyncEventArgs.SocketCompleted(result);
                                _socketAsyncEventArgs = null;
                                _isRevice = false;
                            }
                        }
                        else
                        {
                            // The host closed the connection: close it here too, so that the
                            // next pass connects again, and fail a reply still awaited.
                            tcpClient.Client.Close();
                            throw new SocketException((int)SocketError.ConnectionReset);
                        }

                    }
                }
                catch (SocketException ex)
                {
                    // The connection failed or closed: a reply still awaited completes the send
                    // with the error, as a failed send does.
                    _received.Clear();
                    // Takes the pending args and clears the field in one atomic step, then
                    // completes them with the socket error and Data null.
                    SocketAsyncEventArgs args = Interlocked.Exchange(ref _socketAsyncEventArgs, null);
                    _isRevice = false;
                    if (args != null)
                    {
                        args.Error = ex;
                        args.SocketCompleted(null);
                    }
                }
                catch (Exception)
                {
                    // Other failures, including a failed Connect, which surfaces as a plain
                    // Exception, clear the pending args without raising Completed. The loop then
                    // tries again on its next pass.
                    _socketAsyncEventArgs = null;
                    _isRevice = false;
                }
            }
        }

        public void StartRevice()
        {
            // Starts the loop on a pool thread only when keepalive is not already set; the flag
            // itself is set inside the queued work item.
            if (!keepalive)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    keepalive = true;
                    Receive();
                });
            }
        }

        public void StopRevice()
        {
            keepalive = false;
        }

        /// <summary>
        /// 激发接收事件
        /// </summary>
        /// <param name="message"></param>
        private void OnReceivedEvent(string message)
        {
            if (ReceivedEvent != null)
            {
                ReceivedEventArgs ev = new ReceivedEventArgs();
                ev.ReceivedMessage = message;
                ReceivedEvent(this, ev);
            }
        }
    }

    public delegate void ReceivedEventHandler(object sender, ReceivedEventArgs e);

    /// <summary>
    /// Carries the decoded text of one received message to ReceivedEvent handlers.
    /// </summary>
    public class ReceivedEventArgs : EventArgs
    {
        #region 字段

        private string _ReceivedMessage;

        #endregion 字段

        #region 属性

        public string ReceivedMessage
        {
            get
            {
                return _ReceivedMessage;
            }
            set
            {
                _ReceivedMessage = value;
            }
        }

        #endregion 属性
    }

    /// <summary>
    /// Inside Commun, the name SocketAsyncEventArgs means this class rather than the one in
    /// System.Net.Sockets, because types of the enclosing namespace take precedence over using
    /// directives. It carries one send's outcome: Data holds the reply text, or null with Error set
    /// on failure.
    /// </summary>
    public class SocketAsyncEventArgs : EventArgs
    {
        #region 事件
        /// <summary>
        /// 接收处理事件
        /// </summary>
        public event CompletedHander Completed;
        #endregion

        private void OnCompleted(SocketAsyncEventArgs args)
        {
            if (Completed != null)
            {
                Completed(args);
            }
        }

        public delegate void CompletedHander(SocketAsyncEventArgs args);

        /// <summary>
        /// Stores the result before raising Completed, so handlers read it from Data. It runs on
        /// the receive loop's thread, or on the send's pool thread when the send fails.
        /// </summary>
        public void SocketCompleted(object data) {
            this.Data = data;
            OnCompleted(this);
        }

        public object Data { get; set; }

        public Exception Error { get; set; }
    }
}
