/*
 * Contract for editing the price ranges of one article in a tariff. It is started by either
 * Inicializar overload and exposes the prices as a CollectionViewSource. Exceptions and range
 * changes reach listeners through OnException and OnRangoPrecioChanged.
 */
using System;
using System.Windows.Data;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionRangosPrecio
    {
        void Inicializar( Articulo articulo, int idTarifa );
        /// <summary>
        /// Takes the article by id instead of as an Articulo, and also receives a
        /// GenericVirtualSource of Precio.
        /// </summary>
        void Inicializar( int idArticulo, int idTarifa, GenericVirtualSource<Precio> virtualSourcePrecios );

        CollectionViewSource Precios { get; }

        void Finalizar();

        Precio GetPrecioUnidadesMaximo();
        void Remove(DRADEVO.Entities.Precio precio );

        /// <summary>
        /// Returns a bool, while Finalizar and Remove return nothing.
        /// </summary>
        bool FinalizarEdicionUnidadesMaximo();

        event EventHandler<ExceptionEventArgs> OnException;

        event EventHandler<RangoPrecioChangedEventArgs> OnRangoPrecioChanged;
    }
}
