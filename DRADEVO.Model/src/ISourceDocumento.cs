/*
 * Virtual source of documents narrowed by a FiltroDocumento.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceDocumento : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        void Filtrar(FiltroDocumento filtro);
    }
}
