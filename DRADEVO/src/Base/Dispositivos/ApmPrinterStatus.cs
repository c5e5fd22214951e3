/*
 * Holds a printer's last reported state as bindable properties: online, end-of-paper and in-use
 * flags, label and gap lengths, and power-supply and head-temperature flags. Each setter stores
 * the new value and then calls the inherited SendPropertyChanged with the property's own name, so
 * views bound to this object refresh.
 */
using System;

namespace DRADEVO.Base.Dispositivos
{
    public class ApmPrinterStatus : NotifyPropertyClass
    {
        /// <summary>
        /// All state starts as false or 0, so a new instance reads as offline with no paper fault
        /// until a caller fills it in.
        /// </summary>
        private Boolean isOnline = false;
        private Boolean isEndOfPaper = false;
        private Boolean isPrinterInUse = false;
        private int labelLen = 0;
        private int gapLen = 0;
        private bool powerSupply = false;
        private bool headTemperature = false;
        

        public bool PowerSupply
        {
            get
            {
                return powerSupply;
            }
            set
            {
                // This setter raises the notification on every assignment, even when the value is
                // unchanged, and every other setter here does the same.
                powerSupply = value;
                SendPropertyChanged("PowerSupply");
            }
        }

        public bool IsPrinterInUse
        {
            get
            {
                return isPrinterInUse;
            }
            set
            {
                isPrinterInUse = value;
                SendPropertyChanged("IsPrinterInUse");
            }
        }
        public int LabelLen
        {
            get
            {
                return labelLen;
            }
            set
            {
                labelLen = value;
                SendPropertyChanged("LabelLen");
            }
        }
        
        public bool HeadTemperature
        {
            get
            {
                return headTemperature;
            }
            set
            {
                headTemperature = value;
                SendPropertyChanged("HeadTemperature");
            }
        }
     
        public int GapLen
        {
            get
            {
                return gapLen;
            }
            set
            {
                gapLen = value;
                SendPropertyChanged("GapLen");
            }
        }
       

        public Boolean IsOnline
        {
            get
            {
                return isOnline;
            }
            set
            {
                isOnline = value;
                SendPropertyChanged("IsOnline");
            }
        }
        public Boolean IsEndOfPaper
        {
            get
            {
                return isEndOfPaper;
            }
            set
            {
                isEndOfPaper = value;
                SendPropertyChanged("IsEndOfPaper");
            }
        }
    }
}
