/*
 * Exposes message posting to COM callers and routes each message by its type id. A refresh-service
 * message goes through MessageSenderForClient.PostMessageForClient, and a listed set of
 * WeChat-related types goes through PostMessageForWeiChat. Any message those paths don't deliver,
 * and every other type, falls back to MessageSender.PostMessage, whose failure is rethrown to the
 * caller. Both senders are static fields shared by all instances and are created lazily if
 * missing. The static constructor creates an AssemblyLoader before building the first
 * MessageSender, so its resolve handler is already registered by then.
 */
using System;
using System.Runtime.InteropServices;
using SelsaRo.U8.Framework.InvokeService.AssemblyUtil;
namespace UFIDA.U8.Pub.MessageCenter
{
		/// <summary>
		/// The fixed GUID and ClassInterfaceType.None make COM clients reach the class only through
		/// IMessageClient.
		/// </summary>
		[Guid("6E79EE6F-7BA5-41e2-A47D-28CC9AC23DE7")]
        [ClassInterface(ClassInterfaceType.None)]
    public class MessageClient : IMessageClient
    {

        /// <summary>
        /// Built in the static constructor; if that fails it stays null, and PostMessage creates it
        /// again when the fallback is needed.
        /// </summary>
        private static MessageSender sender;
        /// <summary>
        /// Created only on the first refresh-service or WeChat-type post.
        /// </summary>
        private static MessageSenderForClient senderForClient;

        static MessageClient()
        {
            log.Info("Begin Load Assembly!");
            assemblyLoader = new AssemblyLoader();
            log.Info("End Load Assembly!");
            log.Debug(assemblyLoader);
            // A failure here is only logged, so type initialization completes instead of making
            // every later use of MessageClient throw.
            try
            {
                sender = new MessageSender();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern UInt32 GetLastError();

        [DllImport("kernel32.dll", EntryPoint = "OutputDebugString", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        public static void OutputDebugStringByNet(String message)
        {
            // Debug output is best effort: any exception from the native call is swallowed so it
            // never breaks the caller.
            try
            {
                MessageClient.OutputDebugString("OutputDebugStringByNetMessageClient::" + message);
            }
            catch
            { }
        }

        public MessageClient()
        {
            OutputDebugStringByNet("Begin MessageClient Init!");

            string msgClientLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;

            // The same dependent-DLL loads run again at the start of every PostMessage.
            MessageDispatcher.LoadDependentAssemblyDll_DotNet();

            MessageDispatcher.LoaddependentAssemblyDll_VC();

            OutputDebugStringByNet("MessageClient: " + msgClientLocation);

            log.Info("Begin MessageClient Init log!");
            log.Info("MessageClient: " + msgClientLocation);
        }

        /// <summary>
        /// post message to  MessageDispatcher 
        /// </summary>
        /// <param name="typeId">the message type id</param>
        public void PostMessage(int typeId, string header, string content)
        {
            log.Info("message client Begin calling PostMessage log");

            OutputDebugStringByNet("MessageClientPostMessage: " + System.Reflection.Assembly.GetExecutingAssembly().Location);

            MessageDispatcher.LoadDependentAssemblyDll_DotNet();

            MessageDispatcher.LoaddependentAssemblyDll_VC();

            OutputDebugStringByNet("message client Begin calling PostMessage");
            

            OutputDebugStringByNet(Convert.ToString(typeId));
            OutputDebugStringByNet(header);
            OutputDebugStringByNet(content);
            // Stays false unless a client-side path reports delivery; false sends the message on
            // to MessageSender below.
            bool messageIsSent = false;
            if (typeId == (int)BaseMessage.MessageTypes.MessageRefreshService)
            {
                try
                {
                    if (senderForClient == null)
                        senderForClient = new MessageSenderForClient();
                    // The boolean result alone decides whether the fallback runs.
                    messageIsSent = senderForClient.PostMessageForClient(typeId, header, content);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.GetType().FullName);
                    if (ex.InnerException != null)
                    {
                        log.Debug(ex.InnerException);
                        log.Debug(ex.InnerException.GetType().FullName);
                    }
                    log.Debug(ex.Source);
                    log.Debug(ex.StackTrace);
                    log.Error(ex.Message);
                    // Errors on the client path are logged, not thrown, so the fallback still gets
                    // its chance.
                    messageIsSent = false;
                }
            }
            else if (typeId == (int)BaseMessage.MessageTypes.CXMinShang || typeId == (int)BaseMessage.MessageTypes.WXZSR_NewOrderInfo
                || typeId == (int)BaseMessage.MessageTypes.WXZSR_NewOrderInfo
                || typeId == (int)BaseMessage.MessageTypes.WXSOADD
                || typeId == (int)BaseMessage.MessageTypes.WXNewOrderInfoMerchant
                || typeId == (int)BaseMessage.MessageTypes.WxNewOrderInfoMember)
            {
                try
                {
                    if (senderForClient == null)
                        senderForClient = new MessageSenderForClient();
                    string netStatus = senderForClient.PostMessageForWeiChat(typeId, header, content);
                    // This status means no network connection and leads to the fallback; any other
                    // status counts as delivered and returns at once, skipping the closing log
                    // line.
                    if (netStatus == "Netnotconnect_Client")
                    {
                        messageIsSent = false;
                    }
                    else
                    {
                        messageIsSent = true;
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception whose message contains 404: becomes a configuration error about
                    // the internet server and is thrown, bypassing the fallback.
                    if (ex.Message.ToString().Contains("404:"))
                        throw new Exception("请配置互联网服务器！");


                    log.Debug(ex.GetType().FullName);
                    if (ex.InnerException != null)
                    {
                        log.Debug(ex.InnerException);
                        log.Debug(ex.InnerException.GetType().FullName);
                    }
                    log.Debug(ex.Source);
                    log.Debug(ex.StackTrace);
                    log.Error(ex.Message);
                    messageIsSent = false;
                }
            }
            else
            {
                // Types outside both lists go straight to MessageSender.
                messageIsSent = false;
            }
            if (!messageIsSent)
            {
                try
                {
                    if (sender == null)
                        sender = new MessageSender();
                    sender.PostMessage(typeId, header, content);
                }
                catch (Exception ex)
                {
                    log.Debug(ex.GetType().FullName);
                    if (ex.InnerException != null)
                    {
                        log.Debug(ex.InnerException);
                        log.Debug(ex.InnerException.GetType().FullName);
                    }
                    log.Debug(ex.Source);
                    log.Debug(ex.StackTrace);
                    log.Error(ex.Message.ToString());
                    // Only the message text is kept; the original exception type, inner exception
                    // and stack trace reach the caller solely through the log.
                    throw new Exception(ex.Message.ToString());
                }
            }

            log.Info("End calling PostMessage");
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MessageClient));

        private static AssemblyLoader assemblyLoader;

        private static String dllpathBase;
    }

}
