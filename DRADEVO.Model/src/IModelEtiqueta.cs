/*
 * Declares browsing of label records: ItemsSource is the collection view and Ficha the current
 * record. Both Move methods return bool.
 */
using System.ComponentModel;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Model
{
    public interface IModelEtiqueta
    {
        ICollectionView ItemsSource { get; set; }
        FichaEtiqueta Ficha { get; set; }

        void Nuevo();
        bool MoveToNext();
        bool MoveToPrevious();
        void Borrar();
    }
}
