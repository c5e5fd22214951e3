using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Permisos del perfil de seguridad activo. Sin seguridad configurada el perfil por defecto es
    /// el de administrador; con ella, el perfil sin contraseña, si existe.
    /// </summary>
    public class PermisosService : IPermisosService
    {
        public PerfilSeguridad CurrentPerfil { get; private set; }

        private IDataServiceSeguridad Service
        {
            get { return Container.Instance.Get<IDataServiceSeguridad>(); }
        }

        public bool LoadPermisosDefecto()
        {
            IDataServiceSeguridad service = Service;
            if (!service.IsSeguridadConfigurada())
                CurrentPerfil = new PerfilSeguridad(true);
            else
                CurrentPerfil = service.GetPerfilSeguridadByPassword("");
            return CurrentPerfil != null;
        }

        public bool LoadPermisos(string password)
        {
            CurrentPerfil = Service.GetPerfilSeguridadByPassword(password);
            return CurrentPerfil != null;
        }

        public bool GetPermiso(int tipoPermiso)
        {
            return new PermisosParser(GetCadenaPermisos()).GetPermiso(tipoPermiso);
        }

        public string GetCadenaPermisos()
        {
            return CurrentPerfil != null ? CurrentPerfil.Permisos : null;
        }

        public bool HayPermisosConfiguracion()
        {
            return HayPermisoEntre(TipoPermiso.CONFIG_EMPRESA, TipoPermiso.CONFIG_COBROELECTRONICO);
        }

        public bool HayPermisosConsultaVenta()
        {
            return GetPermiso(TipoPermiso.CV_CONSULTAVENTAS);
        }

        public bool HayPermisosEstadistica()
        {
            return HayPermisoEntre(TipoPermiso.EST_ARTICULO, TipoPermiso.EST_VENTASPORCLIENTE);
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

        private bool HayPermisoEntre(int desde, int hasta)
        {
            PermisosParser parser = new PermisosParser(GetCadenaPermisos());
            for (int id = desde; id <= hasta; id++)
                if (parser.GetPermiso(id))
                    return true;
            return false;
        }
    }
}
