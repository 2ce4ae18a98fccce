using System;

namespace UFIDA.U8.Pub.FileManager
{
    /// <summary>
    /// 文件状态，存于 MainFileInfoTable.FileStatus（字节）。
    /// 修复工具登记的文件为 Normal(0)；清理程序清除 Deleting(4) 和 Deleted(5) 的文件；
    /// NotExist 不入库，只由 RequestStatus 返回。
    /// </summary>
    [Serializable]
    public enum FileStatus
    {
        Normal = 0,
        Reading = 1,
        Deleting = 4,
        Deleted = 5,
        NotExist = 6
    }
}
