/*
 * Contract for bulk price changes that raises INotifyPropertyChanged. Initialize scopes it to a
 * Tarifa, a Familia and a list of article ids. AplicarCambioPreciosAsync starts the change and is
 * paired with the OnCambioPreciosCompleted event.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelCambioPrecios : System.ComponentModel.INotifyPropertyChanged
    {
        void Initialize(Tarifa tarifa, Familia familia, IList<int> articulos);
        Tarifa TarifaBase { get; set; }

        /// <summary>
        /// incremento is paired with isIncrementoPorcentual, and aplicarRedondeoA5 is a separate
        /// flag.
        /// </summary>
        void AplicarCambioPreciosAsync(ConjuntoArticulosCambioPrecio articulosCambioPrecio, decimal incremento, bool isIncrementoPorcentual, bool aplicarRedondeoA5);

        event EventHandler<IsOkEventArgs> OnCambioPreciosCompleted;

        Moneda MonedaDefecto { get; }
    }
}
