/*
 * Contract for editing a Tarifa and its prices, and it raises INotifyPropertyChanged. Prices come
 * through a virtual source next to settable FiltroFamilia and FiltroArticulo. Prices can be marked
 * per article, saved one by one, given or cleared of an offer period, and checked for block
 * changes, with range editing exposed as IModelEdicionRangosPrecio.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using System.Windows;
using System;

namespace DRADEVO.Model
{
    public interface IModelEdicionTarifa : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Takes a bool flag and returns the new Tarifa.
        /// </summary>
        Tarifa NewTarifa(bool editarTarifa);

        void DeleteTarifa(int idTarifa);

        /// <summary>
        /// Returns a bool, as does Finalizar, while SavePrecio returns nothing.
        /// </summary>
        bool SaveTarifa(Tarifa tarifa);

        void SavePrecio( Precio precio );

        void Initialize(Tarifa tarifa);

        Tarifa Tarifa { get; set; }

        Precio CurrentPrecio { get; }

        DRADEVO.Entities.Familia FiltroFamilia { get; set; }

        DRADEVO.Entities.Articulo FiltroArticulo { get; set; }

        bool Finalizar();

        /// <summary>
        /// A nullable bool, so null is a possible value besides true and false.
        /// </summary>
        Nullable<bool> AreAllPreciosChecked { get; set; }

        void RefreshPrecios();

        void MarcarPreciosArticulo(int IdArticulo, bool marcar);

        List<int> GetArticulosMarcados();

        void QuitarFiltroArticulo();

        /// <summary>
        /// Takes the Precio, start and end dates and a flag for the block-change check.
        /// </summary>
        void AsignarPeriodoOferta(Precio precio, DateTime fechaInicio, DateTime fechaFin, bool verificarCambioEnBloque);

        void RemoveOferta(Precio precio);

        GenericVirtualSource<Precio> VirtualSourcePrecios { get; }

        IModelEdicionRangosPrecio ModelEdicionRangosPrecio { get; }

        /// <summary>
        /// The second argument is a nullable bool, so callers may pass null.
        /// </summary>
        void ComprobarCambioPrecioEnBloque(Precio precio, Nullable<bool> comprobarPrecioDefecto);

        event EventHandler<EventArgs> OnEdicionTarifaFinalizada;
    }
}
