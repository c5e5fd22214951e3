/*
 * Plain data record holding an IdUsuario, a NumeroBalanza and an IsBloqueado flag, with no logic
 * or change notification.
 */
namespace DRADEVO.Entities
{
    public class BloqueoBalanza
    {
        public int IdUsuario
        {
            get;
            set;
        }
        public bool IsBloqueado
        {
            get;
            set;
        }
        public int NumeroBalanza
        {
            get;
            set;
        }
    }
}
