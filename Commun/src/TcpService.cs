/*
 * Sends one request over a new TCP connection and returns the reply as a StringResult. The string
 * overload encrypts the message with AES under a fixed 16-character key, Base64-encodes it and
 * frames it with GetSendData; the byte-array overload sends the caller's bytes unchanged. Both
 * then read the reply with ReadReply, decode it as UTF-8 and close the stream and client. Any
 * exception leaves only its message in ErrorMessage.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography;
using Data;


namespace Commun
{
    public static class TcpService
    {
        /// <summary>
        /// 请求数据
        /// </summary>
        public static StringResult RequestData(string Ip,int Port, string Message)
        {
            StringResult result = new StringResult();
            try
            {
                TcpClient tcpClient = new TcpClient();
                tcpClient.Connect(Ip,Port);
                
                // A null message gives a null array, and an empty one makes AesEncrypt return
                // null; either way a NullReferenceException follows and is caught below.
                byte[] SendMessage = GetSendData(Message);
                NetworkStream networkStream = tcpClient.GetStream();

                networkStream.Write(SendMessage, 0, SendMessage.Length);

                byte[] ResultBytes = new byte[1024];
                // ResultBytes is passed by ref because ReadReply may replace it with a larger
                // array.
                int lengh = ReadReply(networkStream, ref ResultBytes);
                result.StringValue = BytesConvetToString(ResultBytes, lengh);

                networkStream.Close();
                tcpClient.Close();
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }

        public static StringResult RequestData(string Ip, int Port, byte[] SendMessage)
        {
            StringResult result = new StringResult();
            try
            {
                TcpClient tcpClient = new TcpClient();
                tcpClient.Connect(Ip, Port);
                NetworkStream networkStream = tcpClient.GetStream();

                networkStream.Write(SendMessage, 0, SendMessage.Length);

                byte[] ResultBytes = new byte[1024];
                int lengh = ReadReply(networkStream, ref ResultBytes);
                result.StringValue = BytesConvetToString(ResultBytes, lengh);

                networkStream.Close();
                tcpClient.Close();
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
            }
            return result;
        }


        #region +++++++++++++++++++++++++++  辅助函数
        private static byte[] StringConvetToBytes(string message)
        {
            try
            {
                return Encoding.UTF8.GetBytes(message);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string BytesConvetToString(Byte[] Bytes, int Length = 0)
        {
            string temp = string.Empty;
            try
            {

                // A Length of 0 decodes the whole buffer, so when the first read returns 0 the
                // result is 1024 NUL characters from the zero-filled array.
                if (Length == 0)
                    temp = Encoding.UTF8.GetString(Bytes, 0, Bytes.Length);
                else
                    temp = Encoding.UTF8.GetString(Bytes, 0, Length);
            }
            catch (Exception)
            {
            }
            return temp;
        }

       


        /// <summary>
        /// 读取回复: a reply "*...#" may come in several reads and be longer than the buffer, so it
        /// is read on to its closing '#' (or the end of the stream).
        /// </summary>
        private static int ReadReply(NetworkStream networkStream, ref byte[] ResultBytes)
        {
            int lengh = networkStream.Read(ResultBytes, 0, ResultBytes.Length);
            // Reading continues only when the reply starts with '*' and the last byte received is
            // not '#'; other replies come from the first read alone. A full buffer doubles first:
            // 1024 bytes without a closing '#' grow the array to 2048, and the next read fills
            // from offset 1024. A read of 0 means the peer closed and ends the loop.
            while (lengh > 0 && ResultBytes[0] == '*' && ResultBytes[lengh - 1] != '#')
            {
                if (lengh == ResultBytes.Length) Array.Resize(ref ResultBytes, lengh * 2);
                int more = networkStream.Read(ResultBytes, lengh, ResultBytes.Length - lengh);
                if (more == 0) break;
                lengh += more;
            }
            return lengh;
        }

        private static byte[] GetSendData(string message)
        {
            byte[] bytes = null;
            if (message != null)
            {
                var str = AesEncrypt(message, "0123456789012345");

                var ilen = str.Length;

                // Frame layout: four '#' bytes, the Base64 length as a big-endian 32-bit integer,
                // then the Base64 characters at one byte each, which loses nothing because Base64
                // is ASCII. A 15-byte message encrypts to one 16-byte block and 24 Base64
                // characters, so bytes 4–7 are 0, 0, 0, 24 and the frame is 32 bytes.
                bytes = new byte[str.Length + 8];
                bytes[0] = Convert.ToByte('#');
                bytes[1] = Convert.ToByte('#');
                bytes[2] = Convert.ToByte('#');
                bytes[3] = Convert.ToByte('#');
                bytes[4] = (byte)((ilen >> 24) & 0xFF);
                bytes[5] = (byte)((ilen >> 16) & 0xFF);
                bytes[6] = (byte)((ilen >> 8) & 0xFF);
                bytes[7] = (byte)(ilen & 0xFF);

                var cs = str.ToCharArray();
                for (int x = 0; x < cs.Length; x++)
                {
                    bytes[x + 8] = (byte)cs[x];
                }
            }
            return bytes;
        }


        /// <summary>
        /// Same transform as AesSecret.AesEncrypt, so AesSecret.AesDecrypt with the same key
        /// recovers the message from the Base64 payload.
        /// </summary>
        private static string AesEncrypt(string str, string key = "0123456789012345")
        {
            if (string.IsNullOrEmpty(str)) return null;
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(str);

            RijndaelManaged rm = new RijndaelManaged
            {
                Key = Encoding.UTF8.GetBytes(key),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            ICryptoTransform cTransform = rm.CreateEncryptor();
            Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }
        #endregion

    }
}
