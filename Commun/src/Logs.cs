/*
 * Appends error records to one text file per day in a Logs folder under the application base
 * directory. The static constructor fixes the folder path and creates the folder once, before any
 * LogWrite runs. Each overload rebuilds the day's file name from the current time. Then, under one
 * shared lock, it creates the file if needed and appends a header, the details and a separator
 * line. The overloads differ only in those details: an exception's type, message and stack trace,
 * one text line, or one line per array element.
 */
using System;
using System.IO;

namespace Commun
{
    public static class Logs
    {
        /// <summary>
        /// initFileLock guards folder creation; openFileLock serializes writers within this process
        /// so records from different threads do not interleave.
        /// </summary>
        static Object initFileLock = new Object();
        static Object openFileLock = new Object();
        static string fullLog;

        static Logs()
        {
            fullLog = AppDomain.CurrentDomain.BaseDirectory + "\\Logs";
            lock (initFileLock)
            {
                if (!Directory.Exists(fullLog))
                    Directory.CreateDirectory(fullLog);
            }
        }

        /// <summary>
        /// 打日志
        /// </summary>
        public static void LogWrite(Exception errormessage)
        {
            DateTime t = DateTime.Now;
            // Year, month and day are concatenated with no separators or zero padding, so month 3,
            // day 5 follows the year as "35".
            string LogFile = fullLog + @"\" + t.Year.ToString() + t.Month.ToString() + t.Day.ToString() + "log.txt";
            lock (openFileLock)
            {
                if (!File.Exists(LogFile))
                {
                    using (FileStream fs = File.Create(LogFile)) { }
                }

                using (StreamWriter sw = File.AppendText(LogFile))
                {
                    sw.WriteLine("捕获出错信息");
                    sw.WriteLine("出错时间:" + DateTime.Now);
                    // A null exception throws NullReferenceException here, after the file has
                    // already been created.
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
        /// 打日志
        /// </summary>
        public static void LogWrite(string errormessage)
        {
            DateTime t = DateTime.Now;
            string LogFile = fullLog + @"\" + t.Year.ToString() + t.Month.ToString() + t.Day.ToString() + "log.txt";
            lock (openFileLock)
            {
                if (!File.Exists(LogFile))
                {
                    using (FileStream fs = File.Create(LogFile)) { }
                }
                using (StreamWriter sw = File.AppendText(LogFile))
                {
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
        /// 打日志
        /// </summary>
        public static void LogWrite(string[] errormessages)
        {
            DateTime t = DateTime.Now;
            string LogFile = fullLog + @"\" + t.Year.ToString() + t.Month.ToString() + t.Day.ToString() + "log.txt";

            lock (openFileLock)
            {
                if (!File.Exists(LogFile))
                {
                    using (FileStream fs = File.Create(LogFile)) { }
                }
                using (StreamWriter sw = File.AppendText(LogFile))
                {
                    sw.WriteLine("捕获出错信息");
                    sw.WriteLine("出错时间:" + DateTime.Now);
                    // An empty array writes only the header lines and the separator; a null array
                    // throws NullReferenceException at this loop.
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
