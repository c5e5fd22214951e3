/*
 * Carries the client chosen in a selection, together with a flag for whether the edit option was
 * picked, as read-only values fixed once by the constructor.
 */
using System.Windows;
using DRADEVO.Model;
using System;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public  class ClienteSeleccionadoEventArgs : EventArgs
    {
        public ClienteSeleccionadoEventArgs(Cliente cliente, bool isOpcionEdicionSeleccionada)
        {
            this.Cliente = cliente;
            this.IsOpcionEdicionSeleccionada = isOpcionEdicionSeleccionada;
        }

        public Cliente Cliente { get; private set; }

        public bool IsOpcionEdicionSeleccionada { get; private set; }
}
}
