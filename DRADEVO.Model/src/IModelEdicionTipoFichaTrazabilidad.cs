/*
 * Contract for editing a TipoFichaTrazabilidad and its fields, and it raises
 * INotifyPropertyChanged. Editar and Guardar take the type. NuevoCampo returns a field and
 * BorrarCampo takes one, alongside the SourceCampos virtual source. RefreshTablaValores and
 * OnEdicionFinalizada complete it.
 */
using System;
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionTipoFichaTrazabilidad : INotifyPropertyChanged
    {
        TipoFichaTrazabilidad Current { get; }
        void Editar(TipoFichaTrazabilidad tipoFichaTrazabilidad);
        void Guardar(TipoFichaTrazabilidad tipoFichaTrazabilidad);
        void Borrar();
        void RefreshTablaValores();
        void Finalizar();
        GenericVirtualSource<CampoTipoFichaTrazabilidad> SourceCampos { get; }
        DRADEVO.Entities.CampoTipoFichaTrazabilidad NuevoCampo();
        void BorrarCampo(CampoTipoFichaTrazabilidad campo);

        IViewManager ViewManager { get; }

        IDataServiceTrazabilidad Service { get; }

        event EventHandler<EventArgs> OnEdicionFinalizada;

    }
}
