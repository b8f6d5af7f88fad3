/*
 * Appends event entries with a time to text files in the directory named by the LogSite setting,
 * using "d:" when that setting is null or empty. Each call opens its file in append mode, creating
 * it if absent, writes one entry and closes it.
 */
using System;
using System.IO;
using System.Web;
using Microsoft.SqlServer.Server;

namespace CommonUnit.Base
{
    public class LogWriter
    {
        /// <summary>
        /// 记录错误到文件中
        /// </summary>
        /// <param name="readme">事件内容</param>
        public static void writestr(string readme)
        {
            String path = ConfigUtil.AppKeyValue("LogSite");
            if (path == null || path.Equals(""))
                path = "d:";
            StreamWriter writers = new StreamWriter(path+"/WX_SystemErrLog.txt", true);
            // Each entry is a blank line, then 事件 with the text, then 操作时间 with the current local
            // time.
            writers.WriteLine("\r\n" + "事件：" + readme + "\r\n" + "操作时间：" +
            DateTime.Now.ToString("yyy-MM-dd HH:mm:ss"));
            writers.Close();
        }
        /// <summary>
        /// 记录事件到指定名称的文件中
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="readme">事件内容</param>
        public static void writestr(String fileName, string readme)
        {
            String path = ConfigUtil.AppKeyValue("LogSite");
            if (path == null || path.Equals(""))
                path = "d:";
            // ".txt" is appended to the given name, so "pay" writes to pay.txt under the LogSite
            // directory.
            StreamWriter writers = new StreamWriter(path+"/"+fileName + ".txt", true);
            writers.WriteLine("\r\n" + "事件：" + readme + "\r\n" + "操作时间：" +
            DateTime.Now.ToString("yyy-MM-dd HH:mm:ss"));
            writers.Close();
        }
    }
}
