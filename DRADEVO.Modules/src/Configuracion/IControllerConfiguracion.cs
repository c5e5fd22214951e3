/*
 * Declares the controller contract for the configuration module. It exposes its view, a currency
 * model and an article-editing model, and raises property-change notifications. It opens regions
 * by kind, with an untyped parameter.
 */
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public interface IControllerConfiguracion :
                     IController,
                     INotifyPropertyChanged,
                     IControllerTipoVenta
    {
        IViewConfiguracion ViewConfiguracion { get; }
        IModelMoneda ModelMoneda { get; }
        IModelEdicionArticulo ModelEdicionArticulo { get; }

        void Execute();
        void ShowRegion(TipoRegionConfiguracion region, object param);
    }

    /// <summary>
    /// A separate contract that exposes only a traceability model.
    /// </summary>
    public interface IControllerTrazabilidad
    {
        IModelTrazabilidad ModelTrazabilidad { get; }
    }
}
