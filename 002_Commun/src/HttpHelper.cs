using System;
using System.Text;
using System.Net;
using System.IO;
using Data;

namespace Commun
{
    public class HttpHelper
    {
        public StringResult HttpRequestData(string url, string postcontent, int timeout = 3000)
        {
            StringResult records = new StringResult();
            var btBodyCookies = UTF8Encoding.UTF8.GetBytes(postcontent);
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = btBodyCookies.Length;
            request.Timeout = timeout;
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(btBodyCookies, 0, btBodyCookies.Length);
                }
            }
            catch (Exception ex)
            {
                records.ErrorMessage = ex.Message;
                return records;
            }

            try
            {
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                    {
                        records.StringValue = sr.ReadToEnd();
                        return records;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                records.ErrorMessage = ex.Message;
                return records;
            }

        }

        public StringResult HttpRequestData(string url, int timeout = 30000)
        {
            StringResult records = new StringResult();

            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Timeout = timeout;
            try
            {
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                    {
                        records.StringValue = sr.ReadToEnd();
                        return records;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                records.ErrorMessage = ex.Message;
                return records;
            }
        }

        public string GetExtranetIp()
        {
            try
            {
                string content;
                WebRequest request = WebRequest.Create("http://www.ip138.com/ip2city.asp");
                request.Method = "Get";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Timeout = 10000;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                    {
                        content = sr.ReadToEnd();
                    }
                }
                if (string.IsNullOrEmpty(content))
                    return null;
                int m = content.IndexOf("[");
                int n = content.IndexOf("]");
                int num = n - m;
                string ip = content.Substring(m + 1, num - 1);
                return ip;
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                return null;
            }
        }


     
    }
}
