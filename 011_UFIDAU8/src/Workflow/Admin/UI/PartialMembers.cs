/*
 * Holds fields and small helpers that the other halves of several partial UI classes use. Each of
 * the three InitGraphControl helpers hands its graph to GraphControls.ReadOnly, which turns the
 * GraphControl into a view that cannot be edited. frmProcessRelease gets two handlers that write
 * the text box's value into its activity list.
 */
using System;
using System.Windows.Forms;
using UFIDA.U8.WorkFlow.Admin;
using UFIDA.U8.WorkFlow.Admin.Engine;
using UFIDA.U8.WorkFlow.Admin.MOM;
using UFIDA.U8.WorkFlow.Admin.ProcessInstance;
using UFIDA.U8.WorkFlow.Admin.ProcessModel;
using UFIDA.U8.Workflow.GraphLib.UI;

// The halves of the partial classes that hold the fields their other halves use.
namespace UFIDA.U8.Workflow.Admin.UI
{
    public partial class AdminSetting
    {
        /// <summary>
        /// These fields are shared with the methods of AdminSetting's other half; momManger is
        /// spelled that way in every class here, so any use must match that spelling.
        /// </summary>
        private EngineEnvironmentManager engManager;
        private MOMServerManager momManger;
        private ResultInfo msg;
    }

    public partial class AuditLogList
    {
        private EngineLogBookManager logManger;
        private EngineLogBook logBook;
        private ResultInfo msg;
    }

    public partial class EngineLogList
    {
        private EngineLogBookManager logManger;
        private EngineLogBook logBook;
        private ResultInfo msg;
    }

    public partial class TreeNodeLoader
    {
        private EngineBroker broker;
    }

    public partial class FlowInstanceTreeView
    {
        private EngineEnvironmentManager engManager;
        private InstanceManager instanceManager;
        private ResultInfo msg;
    }

    public partial class FlowModelTreeView
    {
        private EngineEnvironmentManager engManager;
        private MOMServerManager momManger;
        private ProcessModelManager processModelManager;
    }

    public partial class FlowFolderList
    {
        private ProcessModelManager processBuilder;
        private ResultInfo msg;

        private void InitGraphControl(GraphControl graph)
        {
            GraphControls.ReadOnly(graph);
        }
    }

    public partial class FlowInstanceInfo
    {
        private EngineEnvironmentManager engManager;

        private void InitGraphControl(GraphControl graph)
        {
            GraphControls.ReadOnly(graph);
        }
    }

    public partial class ctlProcessModel
    {
        private void InitGraphControl(GraphControl graph)
        {
            GraphControls.ReadOnly(graph);
        }
    }

    public partial class MOMInfo
    {
        private MOMServerManager momManger;
    }

    public partial class MOMInfoLoader
    {
        private MOMServerManager momManger;
    }

    public partial class frmProcessRelease
    {
        /// <summary>
        /// Gives the default binding in the text box to every activity that has none yet.
        /// </summary>
        private void btnRef_Click(object sender, EventArgs e)
        {
            UpdateListViewData(textBox1.Text, "");
        }

        /// <summary>
        /// Binds the double-clicked activity to the default in the text box.
        /// </summary>
        private void lvActivity_DoubleClick(object sender, EventArgs e)
        {
            // The guard stops a double-click on empty space, with no selection, from indexing
            // SelectedItems[0]. SubItems[2] is the row's third column, which every item must have
            // or the indexer throws.
            if (lvActivity.SelectedItems.Count > 0)
                lvActivity.SelectedItems[0].SubItems[2].Text = textBox1.Text;
        }
    }

    /// <summary>
    /// The admin shows process diagrams only to look at them.
    /// </summary>
    internal static class GraphControls
    {
        internal static void ReadOnly(GraphControl graph)
        {
            // Locked is set, and each Allow flag is false, so shapes and connections can't be
            // added, deleted or moved. The context menu is switched off too, leaving the diagram
            // only to be looked at.
            graph.Locked = true;
            graph.AllowAddShape = false;
            graph.AllowAddConnection = false;
            graph.AllowDeleteShape = false;
            graph.AllowDeleteConnection = false;
            graph.AllowMoveShape = false;
            graph.EnableContextMenu = false;
        }
    }
}
