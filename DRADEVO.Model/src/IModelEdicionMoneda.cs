/*
 * Contract for editing a Moneda and its pieces through SourcePiezas, and it raises
 * INotifyPropertyChanged. The currency and each piece have their own create, delete and image
 * operations. Guardar takes the Moneda, and InsertarMonedasFromLibreria takes a List of Moneda.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionMoneda : System.ComponentModel.INotifyPropertyChanged
    {
        IViewManager ViewManager { get; }
        IDataServiceMoneda Service { get; }
        SourcePiezasMoneda SourcePiezas { get; }
        Moneda Current { get; }
        void Editar(Moneda moneda);
        void Nueva();
        void Borrar();
        void NuevaPieza();
        void BorrarPieza();
        /// <summary>
        /// Returns a bool, unlike every other piece operation here.
        /// </summary>
        bool CambiarImportePieza(decimal importe);
        void Guardar(Moneda moneda);
        void Finalizar();
        void InsertarMonedasFromLibreria(System.Collections.Generic.List<Moneda> monedas);
        void AsignarImagen(string fullPath);
        void QuitarImagen();
        void AsignarImagenPieza(string fullPath);
        void QuitarImagenPieza();
        event EventHandler<EventArgs> OnEdicionFinalizada;
    }
}
