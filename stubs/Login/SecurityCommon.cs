// Stand-in for the framework's security assembly (SelsaRo.U8.Framework.SecurityCommon): the function-right
// check (ModuleAuth) and the user context. Kept with the sign-in stand-in because both read its settings:
// RefusedRights (comma list of function ids) lists the rights TaskExec refuses; every other right of a signed-in
// context is granted.
using System;
using SelsaRo.U8.Framework.LoginContext;
using SelsaRo.U8.Framework.Login.UI;

namespace SelsaRo.U8.Framework.SecurityCommon
{
    public class ModuleAuth
    {
        readonly CalledContext context;

        public ModuleAuth(CalledContext calledContext)
        {
            context = calledContext;
        }

        /// <summary>Asks for the function right authId; false when the context has no token or the settings refuse it.</summary>
        public bool TaskExec(string authId, int count)
        {
            if (context == null || string.IsNullOrEmpty(context.token))
                return false;
            foreach (string refused in LoginSettings.Get("RefusedRights").Split(','))
                if (refused.Trim().Length > 0 && string.Equals(refused.Trim(), authId, StringComparison.OrdinalIgnoreCase))
                    return false;
            return true;
        }
    }

    /// <summary>The signed-in user as the security framework sees it.</summary>
    public class UserContext
    {
        public UserContext(UserData userData)
        {
            UserData = userData;
        }

        public UserData UserData { get; private set; }

        public static implicit operator UserContext(clsLogin login)
        {
            return login == null ? null : new UserContext(login.GetLoginInfo());
        }
    }
}
