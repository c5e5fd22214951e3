/*
 * Exposes a read-only configuration summary: the company, default section name, scale number and
 * version, matching Label strings for display, and the ViewManager. Load fills it, and the three
 * Refresh methods re-read single parts.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using EPELSA;

namespace DRADEVO.Model
{
    public interface IModelEsquemaConfiguracion
    {
        Empresa Empresa { get; }
        string NombreSeccionDefecto { get; }
        int NumeroBalanza { get; }
        string Version { get; }

        string LabelVersion { get; }
        string LabelBalanza { get; }
        string LabelDireccion { get; }
        string LabelNombreEmpresa { get;  }
        string LabelPerfilUsuario { get; }

        IViewManager ViewManager { get; }

        void Load();
        void RefreshEmpresa();
        void RefreshSeccionDefecto();
        void RefreshPerfilUsuario();
    }
}
