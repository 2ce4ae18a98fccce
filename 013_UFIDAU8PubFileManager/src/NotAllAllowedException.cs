/*
 * An exception for refused operations; its serialization constructor lets it be rebuilt on the
 * client side of a remoting call.
 */
using System;
using System.Runtime.Serialization;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// 操作不被允许（如有文件正在读写时打包）
    /// </summary>
    [Serializable]
    public class NotAllAllowedException : ApplicationException
    {
        public NotAllAllowedException(string message) : base(message)
        {
        }

        protected NotAllAllowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
