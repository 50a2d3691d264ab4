/*
 * Appends one exception record to a per-day log file under the add-in's base log path, creating
 * the base folder, a yyyyMMdd day folder and an error_yyyy-MM-dd.log file when they are missing.
 * Every exception raised inside is caught and discarded, so a logging failure never reaches the
 * caller.
 */
using System;
using System.Text;

namespace AlroNex.Adapter
{
    class ErrorAdapter
    {
        /// <summary>
        /// 保存异常信息
        /// </summary>
        public static void saveerror(string type, string filename, string Message, string StackTrace)
        {
            try
            {
                string filetitle = "error_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";//文件名
                string filepath = Globals.ThisAddIn.baselogpath;//文件路径
                // A null or empty base path skips logging entirely and nothing is written.
                if (!string.IsNullOrEmpty(filepath)) {
                    if (!System.IO.Directory.Exists(filepath))
                    {
                        //如果不存在就创建file文件夹　　             　　                
                        System.IO.Directory.CreateDirectory(filepath);
                    }
                    // Parts are joined with a backslash, giving
                    // <base>\<yyyyMMdd>\error_<yyyy-MM-dd>.log.
                    filepath = filepath + "\\" + DateTime.Now.ToString("yyyyMMdd");
                    if (!System.IO.Directory.Exists(filepath))
                    {
                        //如果不存在就创建file文件夹　　             　　                
                        System.IO.Directory.CreateDirectory(filepath);
                    }
                    filepath = filepath + "\\" + filetitle;
                    if (!System.IO.File.Exists(filepath))
                    {
                        // The handle from File.Create is closed at once so the StreamWriter below
                        // can open the same file.
                        System.IO.FileStream fs1 = System.IO.File.Create(filepath);  //创建写入文件  
                        fs1.Close();
                    }

                    if (System.IO.File.Exists(filepath))
                    {
                        // Passing true opens in append mode, so each record goes after the earlier
                        // ones of that day; text uses the system default encoding.
                        using (System.IO.StreamWriter m_streamWriter = new System.IO.StreamWriter(filepath,true, Encoding.Default))
                        {
                            m_streamWriter.WriteLine("************************************************START******************************************************************");
                            // Each record is a timestamp with milliseconds, the type and file
                            // name, then message and stack trace on lines split by \n, framed by
                            // START and END marker lines.
                            m_streamWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + type + "  - - -" + filename + "\n ==>message:" + Message + "\n ==>StackTrace:" + StackTrace);
                            m_streamWriter.WriteLine("*************************************************END*******************************************************************");
                            m_streamWriter.Close();
                        }
                    }
                }
                    
            }
            catch (Exception)
            {
            }
        }
    }
}
