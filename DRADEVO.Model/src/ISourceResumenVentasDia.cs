/*
 * Virtual source of daily sales summaries narrowed by FiltroDocumento; SelectResumenVentaDia picks
 * one summary for a document type and returns bool.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceResumenVentasDia : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void Filtrar(FiltroDocumento filtro);
        bool SelectResumenVentaDia(ResumenVentaDia resumen, TipoDocumento tipoDocumento);
    }
}
