/*
 * Favorites region whose list box size, item size and horizontal scroll position are set from
 * outside; it can clear its selection and reports the chosen item through an event.
 */
using System;
using System.Windows;

namespace DRADEVO.Modules.Venta
{
    public interface IRegionSeleccionFavorito
    {
        bool IsRegionEnabled { get; set;}
        bool IsRegionVisible { get; set; }

        void SetListBoxSize(Size sizeListBoxFavoritos);

        void SetItemSize(Size itemSize);

        void SetPosicionHorizontalScroll(double posicionHorizontal);

        void DeseleccionarFavorito();

        event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;
    }
}
