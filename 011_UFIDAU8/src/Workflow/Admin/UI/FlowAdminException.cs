/*
 * Provides a static log4net logger, configured once from an XML file under the install folder, and
 * a lazily created singleton that broadcasts menu change messages to its subscribers. The logger
 * is set up in the static constructor, so the first use of any logging method triggers the
 * configuration.
 */
using System;
using Microsoft.Win32;
using log4net;
using UFIDA.U8.Workflow.Admin.UI;
using System.IO;
using log4net.Config;

namespace UFIDA.U8.Workflow.Admin.UI
{
    #region FlowAdminException

    public class FlowAdminException
    {
        static log4net.ILog log = null;
        /// <summary>
        /// Reads the install folder from the default value of a registry key under
        /// HKEY_LOCAL_MACHINE. A missing key or value gives an empty string, so the config path
        /// becomes the relative WorkFlow\AdminLogConfig.xml. An exception here makes every later
        /// use of the class throw TypeInitializationException.
        /// </summary>
        static FlowAdminException()
        {
            string installPath = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\SelsaRo\WF\V8.700\Install\CurrentInstPath", (string)null, ""));//设置配置文件路径
            FileInfo fi = new FileInfo(Path.Combine( installPath, @"WorkFlow\AdminLogConfig.xml"));
            XmlConfigurator.Configure(fi);
            // Every method writes through this one logger.
            log = log4net.LogManager.GetLogger("LogFileAppender");
        }

        /// <summary>
        /// Each method returns silently while the logger is null. Except for the one-argument
        /// LogWarn, which writes at Warn level, all of them write at Error level whatever their
        /// name, so level filters in the config see info, debug and fatal messages as errors.
        /// </summary>
        public static void LogException(Exception exc)
        {
            if (log != null)
                log.Error(exc.Message, exc);
        }

        public static void LogInfo(object message)
        {
            if (log != null)
                log.Error(message);
        }

        public static void LogInfo(object message, Exception ex)
        {
            if (log != null)
                log.Error(message, ex);
        }


        public static void LogError(object message)
        {
            if (log != null)
                log.Error(message);
        }

        public static void LogError(object message, Exception ex)
        {
            if (log != null)
                log.Error(message, ex);
        }

        public static void LogDebug(object message)
        {
            if (log != null)
                log.Error(message);
        }

        public static void LogDebug(object message, Exception ex)
        {
            if (log != null)
                log.Error(message, ex);
        }

        public static void LogWarn(object message)
        {
            if (log != null)
                log.Warn(message);
        }

        public static void LogWarn(object message, Exception ex)
        {
            if (log != null)
                log.Error(message, ex);
        }
        
        public static void LogFatal(object message)
        {
            if (log != null)
                log.Error(message);
        }

        public static void LogFatal(object message, Exception ex)
        {
            if (log != null)
                log.Error(message, ex);
        }
    }
    #endregion FlowAdminException

    #region MenuMessager

    public class MenuMessager
    {
        public delegate void ChangeEvent(MenuAboutMessage MessageType);
        public event ChangeEvent ChangeNotify;
        private static MenuMessager _Messager;

        private MenuMessager()
        {
        }

        /// <summary>
        /// Creates the single messager lazily and without locking; all subscribers share it.
        /// </summary>
        public static MenuMessager GetMenuMessager()
        {
            if (_Messager == null)
                _Messager = new MenuMessager();
            return _Messager;
        }

        /// <summary>
        /// Handlers run synchronously on the caller's thread in subscription order, and with none
        /// subscribed nothing happens. An exception from a handler reaches the caller and skips the
        /// handlers after it.
        /// </summary>
        public void RaiseChangeNotify(MenuAboutMessage MessageType)
        {
            if (ChangeNotify != null)
                ChangeNotify( MessageType);
        }
    }
    #endregion MenuMessager
}
