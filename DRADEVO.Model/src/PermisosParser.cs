using System.Text;

namespace DRADEVO.Model
{
    /// <summary>
    /// Lee y escribe la cadena de permisos de un perfil de seguridad: el caracter en la posicion
    /// del id de permiso es '1' si esta permitido. Lo que falta de la cadena se lee como '0'.
    /// </summary>
    public class PermisosParser
    {
        public const int LONGITUD_PERMISOS = 255;

        private StringBuilder permisos;

        public PermisosParser(string permisos)
        {
            this.permisos = new StringBuilder(permisos ?? "");
            if (this.permisos.Length < LONGITUD_PERMISOS)
                this.permisos.Append('0', LONGITUD_PERMISOS - this.permisos.Length);
        }

        public string Permisos
        {
            get { return permisos.ToString(); }
        }

        public bool GetPermiso(int id)
        {
            return id >= 0 && id < permisos.Length && permisos[id] == '1';
        }

        public void SetPermiso(int id, bool value)
        {
            if (id >= 0 && id < permisos.Length)
                permisos[id] = value ? '1' : '0';
        }
    }
}
