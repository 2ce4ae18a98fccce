namespace UFIDA.U8.Workflow.Admin.UI
{
    public partial class LoginInfo
    {
        public static void setAppConstring(string appConstring)
        {
            if (_instance == null)
                _instance = new LoginInfo();
            _instance.AppConString = appConstring;
        }

        /// <summary>
        /// Gives back a function right taken by ApplyFunctionAuth (TaskExec with 0 releases what 1
        /// took); the request's AskForAuth flag is cleared.
        /// </summary>
        public static void RevokeFunctionAuth(string authId, SelsaRo.U8.Framework.Login.UI.clsLogin u8login)
        {
            if (_instance == null || _instance.ModuleAuth == null)
                return;
            _instance.ModuleAuth.TaskExec(authId, 0);
            _instance.AskForAuth = false;
        }
    }
}
