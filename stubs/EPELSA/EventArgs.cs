// Stand-in for the scale's device library (EPELSA): the event arguments of the scale and display.
using System;

namespace EPELSA
{
    public class RefreshEventArgs : EventArgs
    {
        public RefreshEventArgs(DisplayInfo displayInfo)
        {
            this.DisplayInfo = displayInfo;
        }

        public DisplayInfo DisplayInfo { get; private set; }
    }

    public class SaleCompletedEventArgs : EventArgs
    {
        public SaleCompletedEventArgs(SaleResult saleResult)
        {
            this.SaleResult = saleResult;
        }

        public SaleResult SaleResult { get; private set; }
    }

    public class InitializationCompletedEventArgs : EventArgs
    {
        public InitializationCompletedEventArgs(ResultFunction result)
        {
            this.Result = result;
        }

        public ResultFunction Result { get; private set; }
    }

    public class PesoEstableChangedEventArgs : EventArgs
    {
        public PesoEstableChangedEventArgs(decimal peso)
        {
            this.Peso = peso;
        }

        public decimal Peso { get; private set; }
    }

    public class DisplayClickEventArgs : EventArgs
    {
        public DisplayClickEventArgs(DisplayPart part)
        {
            this.Part = part;
        }

        public DisplayPart Part { get; private set; }
    }
}
