/*
 * Carries two Diapositiva values as event data: the one that became current and the one it
 * replaced. Both are set once in the constructor and cannot be changed afterwards.
 */
using System;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public class CurrentDiapositivaChangedEventArgs : EventArgs
    {
        public CurrentDiapositivaChangedEventArgs(Diapositiva newDiapositiva, Diapositiva oldDiapositiva)
        {
            this.NewDiapositiva = newDiapositiva;
            this.OldDiapositiva = oldDiapositiva;
        }

        public Diapositiva NewDiapositiva { get; private set; }

        public Diapositiva OldDiapositiva { get; private set; }
    }
}
