/*
 * Serves localized strings from an embedded resource set, appends timestamped log lines to a file,
 * and compresses or decompresses bytes through a native library. GetString creates the shared
 * instance on first use, and its constructor loads the static ResourceManager. A failed lookup
 * returns the key unchanged and is logged through WriteLogForForm, which writes only when no
 * ASP.NET request is active. Every WriteLog overload ends in WriteLog(string). The stream methods
 * read the whole stream into a byte array and pass it to the buffer methods, which call the native
 * functions and copy the result out of unmanaged memory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;

namespace peldavik.U8.SendMail.ProcessResourceManager
{
    public   class ProcessResourceManager
    {
        /// <summary>
        /// Created on the first call to Instance or GetString, and shared by all callers after
        /// that.
        /// </summary>
        private static ProcessResourceManager _instance = null;
        /// <summary>
        /// Assigned only by the constructor. If that assignment throws, the field stays null, and
        /// every GetString call then fails inside its try block and returns the key.
        /// </summary>
        private static ResourceManager _resourceManager;

        public static ProcessResourceManager Instance()
        {
            if (_instance == null)
            {
                _instance = new ProcessResourceManager();
            }
            return _instance;
        }

        int x = 0;
        protected ProcessResourceManager()
        {
            try
            {

                // The base name must match the manifest name of the embedded .resources file. A
                // missing resource set usually shows up only at the first lookup, where GetString
                // catches it.
                _resourceManager = new ResourceManager(
                  "peldavik.U8.SendMail.ProcessResourceManager.Resources",
                  System.Reflection.Assembly.GetExecutingAssembly());




            }
            catch (System.Resources.MissingManifestResourceException mmre)
            {
                System.Console.WriteLine(mmre.Message);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
            }

        }

        public void SetX(int newVal)
        {
            x = newVal;
        }

        /// <summary>
        /// Lazily creates the instance so that the static ResourceManager exists before the lookup.
        /// For example, asking for the key "Title" with no entry in the current UI culture or its
        /// fallbacks gets null from ResourceManager, so "Title" itself is returned.
        /// </summary>
        public static string GetString(string sourcename)
        {

            if (_instance == null)
            {
                _instance = new ProcessResourceManager();
            }
            string temp;
            try
            {

                // The lookup uses the calling thread's CurrentUICulture, so the same key can give
                // different text on different threads.
                temp = _resourceManager.GetString(sourcename, System.Threading.Thread.CurrentThread.CurrentUICulture);
                if (temp != null)
                    return temp;
                else
                    return sourcename;
            }
            catch (System.Resources.MissingManifestResourceException ee)
            {
                // Each part of the log entry goes on its own line: message, stack trace, requested
                // key, then culture name.
                WriteLogForForm("\r\n" + ee.Message + "\r\n" + ee.StackTrace + "\r\n" + sourcename + "\r\n" + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                System.Console.WriteLine(ee.Message);
            }
            catch (Exception e)
            {
                WriteLogForForm("\r\n" + e.Message + "\r\n" + e.StackTrace + "\r\n" + sourcename + "\r\n" + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
                System.Console.WriteLine(e.Message);
            }
            // Reached only after one of the catch blocks ran.
            return sourcename;
        }


        #region./Log输出
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="Mes">日志信息</param>
        public static void WriteLog(string Mes)
        {
            try
            {
                string fileName = "WFDesigntime.Log";

                #region<Code>
                string path = System.Reflection.Assembly.GetAssembly(typeof(ProcessResourceManager)).CodeBase;
                path = path.Replace("file:///", "");
                path = path.Replace("//", @"\");
                fileName = new System.IO.FileInfo(path).Directory.ToString() + "\\" + fileName;
                #endregion
                // AppendAllText creates the file if it is missing. Each line has the form "date
                // time:message". The empty catch means a logging failure never reaches the caller.
                System.IO.File.AppendAllText(fileName,
                    DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString() + ":" + Mes + "\r\n");
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// 由.net生成的表单记录日志
        /// </summary>
        /// <param name="mes"></param>
        public static void WriteLogForForm(string mes)
        {
            // HttpContext.Current is null outside an ASP.NET request. Inside a request, the
            // message is dropped.
            if (System.Web.HttpContext.Current == null)
            {
                WriteLog(mes);
            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="ex">日志信息</param>
        public static void WriteLog(Exception ex)
        {
            WriteLog(ex.Message + "\r\n" + ex.StackTrace);
        }


        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="message">日志信息</param>
        public static void WriteLog(object message, Exception ex)
        {
            try
            {
                string Mes;
                // A null message or ex throws here, and the catch swallows it, so nothing is
                // logged.
                Mes = message.ToString() + "\r\n" + ex.Message + "\r\n" + ex.StackTrace;

                WriteLog(Mes);
            }
            catch (Exception)
            {


            }
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="message">日志信息</param>
        public static void WriteLog(object message)
        {
            try
            {
                // Exceptions go to the Exception overload so that their stack trace is logged
                // along with the message.
                if (message is System.Exception)
                {
                    WriteLog((System.Exception)message);
                }
                else
                {
                    string Mes = message.ToString();
                    WriteLog(Mes);
                }
            }
            catch (Exception)
            {


            }
        }
        #endregion

        #region ./压缩操作
        /// <summary>
        /// 压缩数据流
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static MemoryStream CompressStream(MemoryStream stream)
        {
            // Read starts at the stream's current Position, so callers should rewind the stream to
            // 0 first. The input stream is closed here, and a new stream over the compressed bytes
            // is returned.
            byte[] buffer_ = new byte[stream.Length];
            stream.Read(buffer_, 0, buffer_.Length);
            stream.Flush();
            stream.Close();

            buffer_ = CompressBuffer(buffer_);

            stream = new MemoryStream(buffer_);

            return stream;
        }

        /// <summary>
        /// 解压数据流
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static MemoryStream UnCompressStream(MemoryStream stream)
        {
            // Same steps as CompressStream: the stream is read from its current Position, the
            // input is closed, and a new stream holds the decompressed bytes.
            byte[] buffer_ = new byte[stream.Length];
            stream.Read(buffer_, 0, buffer_.Length);
            stream.Flush();
            stream.Close();

            buffer_ = UnCompressBuffer(buffer_);

            stream = new MemoryStream(buffer_);

            return stream;
        }

        /// <summary>
        /// 压缩字节数组
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static byte[] CompressBuffer(byte[] buffer)
        {
            uint destLen = 0;
            int err = 0;
            IntPtr dest = IntPtr.Zero;
            bool flag = false;
            byte[] bytes_ = null;

            try
            {
                // The native call allocates dest and sets destLen to the output size. The destLen
                // of 0 passed in is overwritten.
                flag = CompressionHelper.Compress(out dest, ref destLen, buffer, (uint)buffer.Length, ref err);

                // The native error code is turned into text by ParseError and raised as a plain
                // Exception.
                if (!flag) throw new Exception(CompressionHelper.ParseError(err)); 

                bytes_ = new byte[destLen];
                Marshal.Copy(dest, bytes_, 0, (int)destLen);
                // The unmanaged buffer is released right after it is copied, so dest must not be
                // used afterwards.
                Marshal.FreeHGlobal(dest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bytes_;
        }

        /// <summary>
        /// 解压字节数组
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static byte[] UnCompressBuffer(byte[] buffer)
        {
            uint destLen = 0;
            int err = 0;
            IntPtr dest = IntPtr.Zero;
            bool flag = false;
            byte[] bytes_ = null;

            try
            {
                // Works like CompressBuffer. The native side allocates the output and reports its
                // length through destLen.
                flag = CompressionHelper.UnCompress(out dest, ref destLen, buffer, (uint)buffer.Length, ref err);

                if (!flag) throw new Exception(CompressionHelper.ParseError(err)); 

                bytes_ = new byte[destLen];
                Marshal.Copy(dest, bytes_, 0, (int)destLen);
                Marshal.FreeHGlobal(dest);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bytes_;
        }
        #endregion
    }



    /// <summary>
    /// P/Invoke declarations for WFNativeLib.dll. That library must be loadable when the first call
    /// is made, or the call fails with DllNotFoundException.
    /// </summary>
    public class CompressionHelper
    {
        // proto bool Compress( [Out] IntPtr& dest, [In, Out] UInt32& destLen, [In] Byte[] src, [In] UInt32 srcLen, [Out] Int32& err );
        [DllImport("WFNativeLib.dll")]
        public static extern bool Compress(out IntPtr dest, ref UInt32 destLen, Byte[] src, UInt32 srcLen, ref Int32 err);
        // proto bool UnCompress( [Out] IntPtr& dest, [In, Out] UInt32& destLen, [In] Byte[] src, [In] UInt32 srcLen, [Out] Int32& err );
        [DllImport("WFNativeLib.dll")]
        public static extern bool UnCompress(out IntPtr dest, ref UInt32 destLen, Byte[] src, UInt32 srcLen, ref Int32 err);
        /// <summary>
        /// Maps an error code from Compress or UnCompress to a message that is returned as a
        /// managed string.
        /// </summary>
        [DllImport("WFNativeLib.dll")]
        public static extern string ParseError(int iError);
    }
}
