/*
 * Delegate and event data used to report whether the family list is now expanded
 * (IsFamiliasDesplegadas); the flag is fixed at construction.
 */
using System;
using System.Windows;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Modules.Venta
{
    public delegate void DespliegueFamiliasChangedEventHandler(object sender, DespliegueFamiliasChangedEventArgs e);

    public class DespliegueFamiliasChangedEventArgs : EventArgs
    {
        public DespliegueFamiliasChangedEventArgs(bool isFamiliasDesplegadas)
        {
            this.IsFamiliasDesplegadas = isFamiliasDesplegadas;
        }
        public bool IsFamiliasDesplegadas { get; private set; }
    }
}
