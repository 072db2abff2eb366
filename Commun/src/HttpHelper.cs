/*
 * Sends form-encoded POST requests and returns a StringResult holding either the UTF-8 response
 * body in StringValue or an exception message in ErrorMessage. The overload with postcontent
 * writes that body first and defaults to a 3000 ms timeout; the URL-only overload sends no body
 * and defaults to 30000 ms. Response failures are also written to Logs, while a failure during the
 * body write is only returned. GetExtranetIp reads an external page and returns the text between
 * its first brackets, or null.
 */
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
            StringResult result = new StringResult();
            // Encoding the body and creating the request sit outside the try blocks, so a null
            // postcontent or an invalid url throws to the caller instead of filling ErrorMessage.
            var bodyBytes = UTF8Encoding.UTF8.GetBytes(postcontent);
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = bodyBytes.Length;
            request.Timeout = timeout;
            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                }
            }
            catch (Exception ex)
            {
                result.ErrorMessage = ex.Message;
                return result;
            }

            try
            {
                // GetResponse throws WebException for error status codes and timeouts, and the
                // catch turns that into ErrorMessage.
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (Stream stream = response.GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8")))
                    {
                        result.StringValue = sr.ReadToEnd();
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                result.ErrorMessage = ex.Message;
                return result;
            }

        }

        public StringResult HttpRequestData(string url, int timeout = 30000)
        {
            StringResult result = new StringResult();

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
                        result.StringValue = sr.ReadToEnd();
                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                result.ErrorMessage = ex.Message;
                return result;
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
                int start = content.IndexOf("[");
                int end = content.IndexOf("]");
                // Takes the text strictly inside the brackets: for "a[xy]b" start is 1 and end is
                // 4, giving Substring(2, 2) = "xy". With no brackets both indexes are -1,
                // Substring throws, and the catch logs and returns null.
                return content.Substring(start + 1, end - start - 1);
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                return null;
            }
        }


     
    }
}
