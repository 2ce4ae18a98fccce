// Stand-in for the sign-in framework's clsLogin (SelsaRo.U8.Framework.Login.UI), which is not available here.
// A plain settings-driven stand-in (see LoginSettings): it signs in against the users and data sources of its
// settings and hands out tokens; licence, dongle and demo answers always refuse.
using System;
using SelsaRo.U8.Framework.LoginContext;

namespace SelsaRo.U8.Framework.Login.UI
{
    public partial class clsLogin
    {
    }
}
