using System;

namespace UFIDA.U8.Pub.MessageCenter
{
    /// <summary>
    /// 发送方式, as bit flags of MsgEntity.SenderType (TypeStrToByte: SMS 1, mail 2, portal 4, IM 8).
    /// </summary>
    [Flags]
    public enum SenderType : byte
    {
        SMST = 1,
        MAIL = 2,
        PTLM = 4,
        IM = 8,
    }
}
