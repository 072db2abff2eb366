/*
 * Appends error records to one text file per day in a Logs folder under the application base
 * directory. The folder is created once in the static constructor, and each day's file is created
 * on its first write. All three LogWrite overloads build the path, take the lock and lay out the
 * record the same way: a header line and the current time, then exception details, one message, or
 * each message of an array, and finally a separator line and a blank line.
 */
using System;
using System.IO;

namespace AutoProgram
{
    public static class Logs
    {
        /// <summary>
        /// Taken only around folder creation in the static constructor.
        /// </summary>
        private static object initFileLock = new object();

        /// <summary>
        /// Shared by every LogWrite overload so that writes from the UI thread and background
        /// threads never interleave in the same file.
        /// </summary>
        private static object openFileLock = new object();
        /// <summary>
        /// 记录日志所在文件夹路径
        /// </summary>
        private static string fullLog;

        /// <summary>
        /// 初始化日志文件夹
        /// </summary>
        static Logs()
        {
            fullLog = AppDomain.CurrentDomain.BaseDirectory + @"\Logs";
            lock (initFileLock)
            {
                //判断文件是否存在 是否创建目录与日志文件
                if (!Directory.Exists(fullLog)) Directory.CreateDirectory(fullLog);
            }
        }

        /// <summary>
        /// 向日志文件写入Exception内容
        /// </summary>
        /// <param name="errormessage">异常信息内容</param>
        public static void LogWrite(Exception errormessage)
        {
            var dateTime = DateTime.Now;
            // Year, month and day are joined without separators or zero padding, so month 3 day 5
            // yields a name ending in 35log.txt.
            var fullName = fullLog + @"\" + dateTime.Year + dateTime.Month + dateTime.Day + "log.txt";

            lock (openFileLock)
            {
                //判断文件是否存在 是否创建目录与日志文件
                if (!File.Exists(fullName))
                {
                    // The stream returned by File.Create is disposed at once, which releases the
                    // file handle before AppendText opens the file.
                    using (File.Create(fullName)) { }
                }
                using (var sw = File.AppendText(fullName))
                {
                    //写入日志
                    sw.WriteLine("捕获出错信息");
                    sw.WriteLine("出错时间:" + DateTime.Now);
                    // Only the short type name is written, without its namespace.
                    sw.WriteLine("异常类型:" + errormessage.GetType().Name);
                    sw.WriteLine("异常内容:" + errormessage.Message);
                    sw.WriteLine("异常堆栈:" + errormessage.StackTrace);
                    sw.WriteLine("------------------------------------------------------------------------");
                    sw.WriteLine();
                    sw.Close();
                }
            }

        }
        /// <summary>
        /// 向日志文件写入字符串内容
        /// </summary>
        public static void LogWrite(string errormessage)
        {
            var dateTime = DateTime.Now;
            var fullName = fullLog + @"\" + dateTime.Year + dateTime.Month + dateTime.Day + "log.txt";

            lock (openFileLock)
            {
                //判断文件是否存在 是否创建目录与日志文件
                if (!File.Exists(fullName))
                {
                    using (File.Create(fullName)) { }
                }
                using (var sw = File.AppendText(fullName))
                {
                    //写入日志
                    sw.WriteLine("捕获出错信息");
                    sw.WriteLine("出错时间:" + DateTime.Now);
                    sw.WriteLine("信息内容:" + errormessage);
                    sw.WriteLine("------------------------------------------------------------------------");
                    sw.WriteLine();
                    sw.Close();
                }
            }
        
        }
        /// <summary>
        /// 记录字符串内容
        /// </summary>
        public static void LogWrite(string[] errormessages)
        {
            var dateTime = DateTime.Now;
            var fullName = fullLog + @"\" + dateTime.Year + dateTime.Month + dateTime.Day + "log.txt";
            lock (openFileLock)
            {
                //判断文件是否存在 是否创建目录与日志文件
                if (!File.Exists(fullName))
                {
                    using (File.Create(fullName)) { }
                }
                using (var sw = File.AppendText(fullName))
                {
                    //写入日志
                    sw.WriteLine("捕获出错信息");
                    sw.WriteLine("出错时间:" + DateTime.Now);
                    // Each element gets its own prefixed line, so an empty array leaves just the
                    // header, time and separator. A null array throws here, after the header and
                    // time have been written.
                    for (int i = 0; i < errormessages.Length; i++)
                    {
                        sw.WriteLine("信息内容:" + errormessages[i]);
                    }

                    sw.WriteLine("------------------------------------------------------------------------");
                    sw.WriteLine();
                    sw.Close();
                }
            }

        }
    }
}
