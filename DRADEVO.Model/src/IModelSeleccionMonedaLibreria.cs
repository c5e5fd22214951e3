/*
 * Declares choosing currencies from a list: SourceMonedas is a virtual source of Moneda that
 * Filtrar narrows by text, GetMonedasSeleccionadas returns the chosen ones, and Inicializar and
 * Dispose bracket use.
 */
using DRADEVO.Base;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelSeleccionMonedaLibreria
    {
        IViewManager ViewManager { get; }
        IGestorData GestorData { get; }

        GenericVirtualSource<DRADEVO.Entities.Moneda> SourceMonedas { get; }


        void Inicializar();
        void Dispose();
        void Filtrar(string filtro);
        List<DRADEVO.Entities.Moneda> GetMonedasSeleccionadas();


    }
}
