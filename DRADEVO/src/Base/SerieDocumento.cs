/*
 * Tracks a document series: its series code, the next number to use and whether it is active. Each
 * setter stores the value, sets IsModified and raises a change notification, but only when the new
 * value differs. Assigning the same value therefore changes nothing.
 */
using System.Xml.Serialization;

namespace DRADEVO.Base
{
    public class SerieDocumento:Entidad
    {
        string serie;
        /// <summary>
        /// Serie del documento
        /// </summary>
        public string Serie
        {
            get { return serie; }
            set
            {
                if (serie != value)
                {
                    serie = value;
                    // IsModified is set before the event fires, so handlers already see the entity
                    // as modified.
                    this.IsModified = true;
                    this.SendPropertyChanged("Serie");
                }
            }
        }

        int siguienteNumero;
        /// <summary>
        /// Proximo número a usar en la serie
        /// </summary>
        public int SiguienteNumero
        {
            get { return siguienteNumero; }
            set
            {
                // For example, assigning 5 when the field already holds 5 does nothing: no event
                // is raised and IsModified is left as it was.
                if (siguienteNumero != value)
                {
                    siguienteNumero = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("SiguienteNumero");
                }
            }
        }

        bool isActiva;
        /// <summary>
        /// Indica si la serie está activa
        /// </summary>
        public bool IsActiva
        {
            get { return isActiva; }
            set
            {
                if (isActiva != value)
                {
                    isActiva = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IsActiva");
                }
            }
        }

        
    }
}
