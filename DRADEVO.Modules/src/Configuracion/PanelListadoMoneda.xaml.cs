/*
 * Event arguments that carry a Moneda, set once in the constructor and read-only to subscribers
 * after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public class MonedaSeleccionadaEventArgs : EventArgs
    {
        public MonedaSeleccionadaEventArgs(Moneda moneda)
        {
            Moneda = moneda;
        }

        public Moneda Moneda { get; private set; }
    }
}
