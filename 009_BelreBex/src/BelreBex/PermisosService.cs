using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace BelreBex
{
    /// <summary>
    /// Permisos del perfil de seguridad activo. Cada permiso es un carácter de
    /// PerfilSeguridad.Permisos, en la posición de su id de TipoPermiso ("1" concedido).
    /// </summary>
    public class PermisosService : IPermisosService
    {
        public PerfilSeguridad CurrentPerfil { get; private set; }

        /// <summary>
        /// Los permisos por defecto son los del perfil sin password.
        /// </summary>
        public bool LoadPermisosDefecto()
        {
            return LoadPerfil(null);
        }

        public bool LoadPermisos(string password)
        {
            return LoadPerfil(password);
        }

        /// <summary>
        /// Sin seguridad configurada (ningún perfil con password) se carga el perfil de
        /// administrador, con todos los permisos. Si no hay perfil, el activo no cambia.
        /// </summary>
        private bool LoadPerfil(string password)
        {
            IDataServiceSeguridad service = Container.Instance.Get<IDataServiceSeguridad>();
            PerfilSeguridad perfil = service.GetPerfilSeguridadByPassword(password);
            if (perfil == null && !service.IsSeguridadConfigurada())
                perfil = new PerfilSeguridad(true);
            if (perfil == null)
                return false;
            CurrentPerfil = perfil;
            return true;
        }

        public bool GetPermiso(int tipoPermiso)
        {
            string permisos = GetCadenaPermisos();
            return tipoPermiso >= 0 && tipoPermiso < permisos.Length && permisos[tipoPermiso] == '1';
        }

        public string GetCadenaPermisos()
        {
            return (CurrentPerfil ?? new PerfilSeguridad()).Permisos;
        }

        /// <summary>
        /// Algún permiso del grupo: los ids de TipoPermiso cuyo nombre empieza por el prefijo.
        /// </summary>
        private bool HayPermisoGrupo(string prefijo)
        {
            return typeof(TipoPermiso).GetFields()
                .Where(f => f.Name.StartsWith(prefijo))
                .Any(f => GetPermiso((int)f.GetValue(null)));
        }

        public bool HayPermisosConfiguracion()
        {
            return HayPermisoGrupo("CONFIG_");
        }

        public bool HayPermisosConsultaVenta()
        {
            return GetPermiso(TipoPermiso.CV_CONSULTAVENTAS);
        }

        public bool HayPermisosEstadistica()
        {
            return HayPermisoGrupo("EST_");
        }

        public bool HayPermisoSalirPrograma()
        {
            return GetPermiso(TipoPermiso.GEN_SALIRPROGRAMA);
        }

        public bool HayPermisoCambiarTipoVenta()
        {
            return GetPermiso(TipoPermiso.GEN_CAMBIARTIPOVENTA);
        }

        public bool HayPermisoControlPresencia()
        {
            return GetPermiso(TipoPermiso.CP_CONTROLPRESENCIA);
        }

        public bool HayPermisoHacerZ()
        {
            return GetPermiso(TipoPermiso.ARQUEO_Z);
        }
    }
}
