using UFIDA.U8.Workflow.Admin.UI;
using UFIDA.U8.Workflow.Admin.UI.persistent;

namespace UFIDA.U8.Workflow.Admin.Contraller
{
    /// <summary>
    /// Writes a released process model to a temporary file for the diagram control.
    /// </summary>
    public class ModelWriter
    {
        /// <summary>
        /// The model an instance runs on: its process definition in that version (the current
        /// release first, then the release history).
        /// </summary>
        public string GetInstModelFile(string pdid, string version)
        {
            string file = XMLPersistent.WriteModel(LoginInfo.getWFConString(), "select BinaryData from Table_WorkFlowRelease where PDID = @p0 and Version = @p1", pdid, version);
            if (file == "")
                file = XMLPersistent.WriteModel(LoginInfo.getWFConString(), "select BinaryData from Table_WorkFlowReleaseHistory where PDID = @p0 and Version = @p1", pdid, version);
            return file;
        }

        public string GetModelFile(string accountID, string year, string wkid, string version)
        {
            return new XMLPersistent().LoadData(LoginInfo.getWFConString(), accountID, year, wkid, version);
        }
    }
}
