namespace UFIDA.U8.Workflow.Admin.UI
{
    /// <summary>
    /// Image indexes of the instance tree's nodes (positions in the admin image list, as
    /// ImageKeyList and FlowInstanceTreeView's node constants use them).
    /// </summary>
    public enum FlowTreeViewImages
    {
        FLOW_OPEN = 7,
        FISCALYEAR = 12,
        FLOW_INSTANCE = 14,
        COMPANY = 15,
        OPEN = 18,
        CLOSE = 19,
        FlowModelClass = 25
    }

    /// <summary>
    /// Levels of the instance tree, joined to the account id in a node's tag ("acc|level").
    /// </summary>
    public enum FlowTreeViewLevel
    {
        FlowModelClass = 1,
        FAILINSTANCE = 2,
        HANGINSTNCE = 3,
        NULLUSER = 4,
        PERIODINSTANCE = 5
    }

    /// <summary>
    /// Tool-bar states handed to Agency.ToolBarVisible by the log lists.
    /// </summary>
    public class BarKey
    {
        public const int ShowProcessInstance = 21;
    }

    /// <summary>
    /// Shows a message from the admin's panes.
    /// </summary>
    public class CommonAppUtility
    {
        public static void ShowMessage(string message)
        {
            System.Windows.Forms.MessageBox.Show(message, peldavik.U8.SendMail.ProcessResourceManager.ProcessResourceManager.GetString("U8.WF.Admin.adminmain.00148"));
        }
    }
}

namespace UFIDA.U8.WorkFlow.Admin
{
    /// <summary>
    /// Tool-bar states of the instance tree (passed to Agency.ToolBarVisible as int).
    /// </summary>
    public enum ToolBarButtons
    {
        tbbViewModel = 20,
        tbbClickSearch = 22
    }
}
