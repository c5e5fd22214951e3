/*
 * Declares the search contracts for traceability records, users, payment methods, traceability
 * record types, currencies, presentations and stores. Each starts with Buscar on a text and hands
 * back its results through OnBusquedaFinalizada with BusquedaEntidadFinalizadaEventArgs, not
 * through a return value, so callers subscribe before calling Buscar.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public interface IBusquedaFichaTrazabilidad
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    public interface IBusquedaUsuario
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    public interface IBusquedaMedioPago
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    public interface IBusquedaTipoFichaTrazabilidad
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    public interface IBusquedaMoneda
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    public interface IBusquedaPresentacion
    {
        void Buscar(string texto);

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }

    /// <summary>
    /// Only the store search also offers Clear.
    /// </summary>
    public interface IBusquedaTienda
    {
        void Buscar(string texto);

        void Clear();

        event EventHandler<BusquedaEntidadFinalizadaEventArgs> OnBusquedaFinalizada;
    }
}
