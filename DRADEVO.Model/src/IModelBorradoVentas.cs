/*
 * Contract with an Inicializar step, a virtual source of AcumuladoVenta rows, the data service and
 * view manager it exposes, a BorrarVentas method that takes a DateTime, and an
 * OnBorradoVentasFinalizado event.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelBorradoVentas
    {
        void Inicializar();

        GenericVirtualSource<AcumuladoVenta> SourceAcumuladoVentas { get; }
        IDataServiceVenta Service { get; }
        IViewManager ViewManager { get; }
        void BorrarVentas(DateTime fecha);

        event EventHandler<EventArgs> OnBorradoVentasFinalizado;        
    }
}
