/*
 * Virtual source of users with a filter; RefreshUsuariosConVentas takes an isOnline flag.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface ISourceUsuario : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        FiltroUsuario Filtro { get; }
        void Filtrar();

        void Clear();
        void LoadUsuarios();
        void RefreshUsuariosConVentas(bool isOnline);
    }
}
