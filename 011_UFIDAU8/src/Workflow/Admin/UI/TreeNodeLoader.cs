/*
 * Sets the engine tree node's icon from the engine's running status. The constructor supplies the
 * node and the broker, and Show then asks the broker's GetEngineStatus, using image index 2 when
 * it returns true and 4 otherwise.
 */
using System;
using UFIDA.U8.Workflow.Admin.UI.Contraller;
using System.Windows.Forms;
using System.Diagnostics;

using UFIDA.U8.Workflow.GraphLib;

namespace UFIDA.U8.Workflow.Admin.UI
{
    public partial class TreeNodeLoader
    {
        private TreeNode engNode = null;

        public TreeNodeLoader(TreeNode _engNode, UFIDA.U8.WorkFlow.Admin.Engine.EngineBroker _broker)
        {
            engNode = _engNode;
            broker = _broker;
        }
        public void Show()
        {
            try
            {
                #region 更改引擎图标
                String msg = "";
                // The message filled through msg is not used. If the call throws, the exception is
                // traced and the icon stays as it was.
                if (broker.GetEngineStatus(ref msg))
                {
                    engNode.ImageIndex = 2;
                    engNode.SelectedImageIndex = 2; ;
                }
                else
                {
                    engNode.ImageIndex = 4; ;
                    engNode.SelectedImageIndex = 4; ;
                }
                #endregion
            }
            catch (Exception er)
            {
                Trace.WriteLine(er.Message);
            }
        }

        private delegate void DelegateParam1(String Parm1);

    }
}
