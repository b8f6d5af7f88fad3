/*
 * Writes a StringBuilder's text to a file, creating the file or overwriting an existing one.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Mail;

namespace CommonUnit.Base
{
    public class FileUnit
    {
        /// <summary>
        /// 保存txt文件
        /// </summary>
        /// <param name="sb">数据串</param>
        /// <param name="file">文件名</param>
        public static void SaveTxt(StringBuilder sb, string file)
        {
            FileStream fs = new FileStream(file, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            try
            {
                sw.Write(sb.ToString());
            }
            catch (Exception ex)
            {
                // Only failures while writing are wrapped here, in a plain Exception whose message
                // adds the original message. The inner exception is not attached, and errors from
                // opening the file at construction are not caught.
                throw new Exception("写导出文件失败!" + ex.Message);
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
        }
    }
}
