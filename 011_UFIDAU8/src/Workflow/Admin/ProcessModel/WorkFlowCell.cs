/*
 * Plain holder for one workflow process's record ID, process ID, name and version, storing strings
 * with no further logic.
 */
using System;

namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{
    /// <summary>
    /// 流程实体类
    /// </summary>
    public class WorkFlowCell
    {
        /// <summary>
        /// Every field starts as an empty string, so a new instance returns null from a property
        /// only after a null is assigned to it.
        /// </summary>
        private string _WK_ID = "";
        private string _ProcessID = "";
        private string _WorkflowName = "";
        private string _Version = "";

        public WorkFlowCell()
        {
        }

        #region 属性访问器
        public string WK_ID
        {
            get { return _WK_ID; }
            set { _WK_ID = value; }
        }
        public string ProcessID
        {
            get { return _ProcessID; }
            set { _ProcessID = value; }
        }
        public string WorkflowName
        {
            get { return _WorkflowName; }
            set { _WorkflowName = value; }
        }
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        #endregion
    }
}
