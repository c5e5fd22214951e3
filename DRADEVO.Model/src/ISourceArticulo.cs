/*
 * Virtual item source with filtering, per-family loading and a current position. Filtro and
 * Filtrar narrow it, LoadArticulosFamilia and LoadArticulo fill it, and Add, Remove and Contains
 * keep it in step with edits. MoveArticuloToFamilia moves an item between families.
 * GetArticulosCache takes a nullable family id. The MoveTo methods step through items, with
 * IsFirst and IsLast flags and matching Moved events.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using System;

namespace DRADEVO.Model
{
    public interface ISourceArticulo : IVirtualSource, System.ComponentModel.INotifyPropertyChanged
    {
        bool IsFirstArticulo { get; }
        bool IsLastArticulo { get; }

        FiltroArticulo Filtro { get; }

        void Filtrar();

        void LoadArticulosFamilia(FiltroArticulo filtro);

        void LoadArticulo(int idArticulo);

        void AddArticulo(Articulo articulo);
        void RemoveArticulo(Articulo articulo);
        bool ContainsArticulo(Articulo articulo);

        void MoveArticuloToFamilia(Articulo articulo, Familia newFamilia, Familia oldFamilia);

        IEnumerable<Articulo> GetArticulosCache(int? idFamilia);

        Articulo GetArticulo(int posicion);
        void MoveToNextArticulo();
        void MoveToPreviousArticulo();

        void Clear();

        void Refresh();

        event EventHandler<System.EventArgs> MovedToNextArticulo;
        event EventHandler<System.EventArgs> MovedToPreviousArticulo;
    }

}
