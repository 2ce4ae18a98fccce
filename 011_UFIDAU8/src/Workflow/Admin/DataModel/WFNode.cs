namespace UFIDA.U8.Workflow.Admin.DataModel
{
    /// <summary>
    /// The tag of a node in the model tree: the id of what it shows and its level.
    /// </summary>
    public class WFNode
    {
        private string nodeID;
        private NODETYPE nodeType;

        public WFNode(string nodeID, NODETYPE nodeType)
        {
            this.nodeID = nodeID;
            this.nodeType = nodeType;
        }

        public string NodeID
        {
            get { return nodeID; }
        }

        public NODETYPE NodeType
        {
            get { return nodeType; }
        }
    }
}
