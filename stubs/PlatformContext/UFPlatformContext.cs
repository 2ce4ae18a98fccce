// Stand-in for the platform's context (UFIDA.U8.Framework.Lib.Context), which is not available here:
// the current sign-in of this process (its token and user data), set by the host program that signed in.
using SelsaRo.U8.Framework.LoginContext;

namespace UFIDA.U8.Framework.Lib.Context
{
    public class UFPlatformContext
    {
        private static readonly UFPlatformContext current = new UFPlatformContext();

        public static UFPlatformContext Current
        {
            get { return current; }
        }

        public string Token { get; set; }

        public UserData UserData { get; set; }
    }
}
