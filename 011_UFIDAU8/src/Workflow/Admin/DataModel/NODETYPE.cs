/*
 * Enumerates the node kinds, from root and account down to process instance.
 */
using System.Windows.Forms;

namespace UFIDA.U8.Workflow.Admin.DataModel
{
    #region FolderType enum
    public enum NODETYPE
    {
        ROOT,
        ACCOUNT,
        PROCESSKIND,
        PROCESSMODEL,
        PROCESSINST
    }
    #endregion
}
