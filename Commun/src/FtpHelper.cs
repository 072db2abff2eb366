using System.IO;
using System.Net;

namespace Commun
{
    /// <summary>
    /// FTP帮助类: moves files to and from the host's FTP root over FtpWebRequest. ip may carry a
    /// port ("127.0.0.1:2121"); a refused login or transfer throws the WebException.
    /// </summary>
    public class FtpHelper
    {
        private readonly string _ip;
        private readonly NetworkCredential _credential;

        public FtpHelper(string ip, string user, string password)
        {
            _ip = ip;
            _credential = new NetworkCredential(user, password);
        }

        private FtpWebRequest Request(string fileName, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(string.Format("ftp://{0}/{1}", _ip, fileName));
            request.Credentials = _credential;
            request.Method = method;
            request.UseBinary = true;
            request.KeepAlive = false;
            return request;
        }

        /// <summary>
        /// 上传: the local file goes to the FTP root under its own name.
        /// </summary>
        public void Upload(string fileName)
        {
            FileInfo file = new FileInfo(fileName);
            FtpWebRequest request = Request(file.Name, WebRequestMethods.Ftp.UploadFile);
            request.ContentLength = file.Length;
            using (FileStream fileStream = file.OpenRead())
            using (Stream stream = request.GetRequestStream())
            {
                fileStream.CopyTo(stream);
            }
            request.GetResponse().Close();
        }

        /// <summary>
        /// 下载: the file's content; closing the stream ends the transfer.
        /// </summary>
        public Stream Download(string fileName)
        {
            return Request(fileName, WebRequestMethods.Ftp.DownloadFile).GetResponse().GetResponseStream();
        }
    }
}
