/*
 * Tree node for grouping processes. Each kind has an ID, a name, a parent ID and two lists, one of
 * child kinds and one of directly attached items; KindIsNull walks the tree to tell whether
 * anything is attached at any depth.
 */
namespace UFIDA.U8.WorkFlow.Admin.ProcessModel
{
    /// <summary>
    /// 流程分组实体类
    /// </summary>
    public class WorkFlowKind
    {
        private string _kindID = "";
        private string _kindName = "";
        private string _fatherID = "";
        /// <summary>
        /// Both lists start empty and untyped; KindIsNull casts every Childs item to WorkFlowKind,
        /// so any other object stored there throws InvalidCastException.
        /// </summary>
        private System.Collections.ArrayList _childs = new System.Collections.ArrayList();
        private System.Collections.ArrayList _cells = new System.Collections.ArrayList();

        public WorkFlowKind()
        {
        }
        public WorkFlowKind(string sid, string sname, string sfatherid)
        {
            _kindID = sid;
            _kindName = sname;
            _fatherID = sfatherid;
        }

        #region 属性访问器
        public string KindID
        {
            get { return _kindID; }
            set { _kindID = value; }
        }
        public string KindName
        {
            get { return _kindName; }
            set { _kindName = value; }
        }
        public string FatherID
        {
            get { return _fatherID; }
            set { _fatherID = value; }
        }
        public System.Collections.ArrayList Childs
        {
            get { return _childs; }
            set { _childs = value; }
        }
        public System.Collections.ArrayList Cells
        {
            get { return _cells; }
            set { _cells = value; }
        }
        #endregion

        /// <summary>
        /// True only when this kind and every descendant have no Cells. Example: A has no cells and
        /// two children, B with none and C with one; B gives true, C gives false, so A returns
        /// false.
        /// </summary>
        public bool KindIsNull()
        {
            //如果不存在直接挂靠的预交易，则继续
            if (this.Cells.Count > 0)
            {
                return false;
            }
            //子级别里都不存在或者都不存在预交易
            foreach (WorkFlowKind k in this.Childs)
            {
                //如果子分组不为空，返回false
                if (!k.KindIsNull())
                {
                    return false;
                }
            }
            return true;
        }
    }
}
