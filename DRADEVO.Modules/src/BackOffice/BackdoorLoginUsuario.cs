// Stand-in for the back office's sign-in service, which can't be had. It makes no key and passes
// no check: GetClave gives no key, so PermisosService loads no profile by it and the modules run
// with what it gives for no password.
using System;

namespace DRADEVO.Modules.BackOffice
{
    public class BackdoorLoginUsuario
    {
        public String GetClave()
        {
            return String.Empty;
        }
    }
}
