namespace UFIDA.U8.Workflow.Admin.Contraller
{
    /// <summary>
    /// The release screens' link to the workflow database (an OLE DB connection string).
    /// </summary>
    public class ReleaseContraller
    {
        private string conString;

        public ReleaseContraller(string oleConString)
        {
            conString = oleConString;
        }
    }
}
