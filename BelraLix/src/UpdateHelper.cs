/*
 * Checks a remote service for an update and hands off to a separate updater program, using an XML
 * file in an update folder. The constructor builds three paths under the application's base
 * directory from app settings: the folder, the XML file inside it and the updater executable.
 * IsUpdateDeal first runs CheckFile so that the folder and file exist. It then queries the update
 * URL and, on success, writes the returned download address into the XML file. StratAutoProgram
 * starts the updater from its path.
 */
using System;
using System.Linq;
using System.Text;
using Commun;
using System.Configuration;
using System.Diagnostics;
using System.Xml.Linq;
using Data;

namespace BelraLix
{
    /// <summary>
    /// 更新助手类
    /// </summary>
    public class UpdateHelper : IUpdateProgram
    {

        #region 属性和构造

        private string DirPath { get; set; }
        private string FilePath { get; set; }
        private string ProgramPath { get; set; }

        public UpdateHelper()
        {
            // The folder setting is appended directly to BaseDirectory, and the file names are
            // joined to the folder with a backslash.
            DirPath = AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["UpdateDirectoryName"];
            FilePath = DirPath + @"\" + ConfigurationManager.AppSettings["UpdateXmlName"];
            ProgramPath = DirPath + @"\" + ConfigurationManager.AppSettings["UpdateProgarmName"];//更新程序目录 

        }

        #endregion

        #region 接口
        public bool IsUpdateDeal()
        {
            CheckFile();
            bool result = false;
            var url = ConfigurationManager.ConnectionStrings["UpdateUrl"].ConnectionString;
            // An empty URL means no check is made: the method returns false without a request,
            // although CheckFile has already run.
            if (string.IsNullOrEmpty(url)) return result;
            HttpHelper helper = new HttpHelper();
            var version = ConfigurationManager.AppSettings["Version"];
            // Only the last dot-separated part of the version is sent, so "1.0.7" appends "7" to
            // the URL; a version with no dot is sent whole.
            var vers = version.Split('.');
            version = vers[vers.Length - 1];
            url = url + version;
            // If the request fails, the method returns false and the XML file is left as it was.
            StringResult response = helper.HttpRequestData(url, 30000);
            if (response.Result)
            {
                var dict = JsonHelper.JsonDeserializeToDictionary(response.StringValue);   //JSON字符串生成字典
                // The first entry of the response object is taken whatever its key, and its value
                // is parsed again as JSON to reach downLoadUrl; there is no catch here, so a
                // malformed reply or a missing key throws to the caller.
                var data = dict.First().Value.ToString();     //取出data段的字符串
                dict = JsonHelper.JsonDeserializeToDictionary(data);
                var downUrl = dict["downLoadUrl"].ToString();       //取出downLoadUrl
                //更新文件
                var doc = XElement.Load(FilePath);
                // XElement.Load returns the Data root, so Elements finds DownLoadUrl among its
                // children, where CheckFile writes it.
                doc.Elements("DownLoadUrl").First().Value = downUrl;
                doc.Save(FilePath);
                result = response.Result;
            }
            return result;
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 创建文件
        /// </summary>
        public void CheckFile()
        {
            // The file is written only when it is missing, so an existing file keeps its earlier
            // paths and flag.
            if (!System.IO.Directory.Exists(DirPath))
            {
                System.IO.Directory.CreateDirectory(DirPath);
            }
            if (!System.IO.File.Exists(FilePath))
            {
                StringBuilder sb = new StringBuilder();
                var playPath = System.Windows.Forms.Application.ExecutablePath;//更新文件中的地址
                var nowPath = System.Windows.Forms.Application.StartupPath;//解压后的目录
                // DownLoadSuccess starts as "0", and DownLoadUrl stays empty until IsUpdateDeal
                // fills it.
                var isdown = "0";
                sb.AppendLine("<Data>");
                sb.AppendLine(string.Format("<SystemPath>{0}</SystemPath>", playPath));
                sb.AppendLine(string.Format("<UnzipPath>{0}</UnzipPath>", nowPath));
                sb.AppendLine(string.Format("<DownLoadSuccess>{0}</DownLoadSuccess>", isdown));
                sb.AppendLine("<DownLoadUrl></DownLoadUrl>");
                sb.AppendLine("</Data>");
                var doc = XDocument.Parse(sb.ToString());
                doc.Save(FilePath);

            }
        }
        public BoolResult StratAutoProgram()
        {
            BoolResult result = new BoolResult();
            try
            {
                // Start does not wait for the updater to finish. BoolValue is true once the
                // process has started, and any failure is logged with its message returned rather
                // than thrown.
                Process proce = new Process();
                proce.StartInfo.FileName = ProgramPath;
                proce.Start();
                result.BoolValue = true;
            }
            catch (Exception ex)
            {
                Logs.LogWrite(ex);
                result.ErrorMessage = ex.Message;
            }
            return result;

        }

        #endregion
    }
}
