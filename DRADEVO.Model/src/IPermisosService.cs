/*
 * Loads the permissions of the current security profile, either the default set or the one for a
 * password; both loaders return bool. GetPermiso checks one permission by number,
 * GetCadenaPermisos returns them as a string, and the Hay methods test specific permissions.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IPermisosService
    {
        PerfilSeguridad CurrentPerfil { get; }

        bool LoadPermisosDefecto();
        bool LoadPermisos(string password);
        bool GetPermiso(int tipoPermiso);
        string GetCadenaPermisos();

        bool HayPermisosConfiguracion();
        bool HayPermisosConsultaVenta();
        bool HayPermisosEstadistica();
        bool HayPermisoSalirPrograma();
        bool HayPermisoCambiarTipoVenta();
        bool HayPermisoControlPresencia();
        bool HayPermisoHacerZ();
    }
}
