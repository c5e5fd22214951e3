/*
 * Filter for a client listing by postal code, NIF or phone, and each instance gets a new Guid id.
 * It counts as empty only when all three values are null or empty.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;
using System;

namespace DRADEVO.Entities
{
    public class FiltroListadoCliente: IFiltro
    {
        #region Constructor

        public FiltroListadoCliente(): base()
        {
            // A fresh Guid for each instance, so two filters with the same values still have
            // different ids.
            this.Id = Guid.NewGuid();
        }

        #endregion

        public Guid Id { get; private set; }
        public string CodigoPostal { get; set; }
        public string NIF { get; set; }
        public string Telefono { get; set; }

        public bool IsEmpty
        {
            get
            {
                bool isEmpty = string.IsNullOrEmpty(CodigoPostal) && string.IsNullOrEmpty(NIF) && string.IsNullOrEmpty(Telefono);
                return isEmpty;
            }
        }

        public string CaptionFiltro
        {
            get
            {
                string captionFiltro = "";
                // Shows only one criterion, chosen in the order NIF, phone, postal code. For
                // example, with NIF and phone both set, only the NIF appears. With none set, the
                // caption is empty.
                if (!string.IsNullOrEmpty(NIF))
                {
                    captionFiltro = string.Format("{0} ({1}): {2}", Strings.Get("sFiltro"), Strings.Get("sNIF"), NIF);
                }
                else if (!string.IsNullOrEmpty(Telefono))
                {
                    captionFiltro = string.Format("{0} ({1}): {2}", Strings.Get("sFiltro"), Strings.Get("sTelefono"), Telefono);
                }
                else if (!string.IsNullOrEmpty(CodigoPostal))
                {
                    captionFiltro = string.Format("{0} ({1}): {2}", Strings.Get("sFiltro"), Strings.Get("sCodigoPostal"), CodigoPostal);
                }
                return captionFiltro;
            }
        }

        public bool AreEquals(FiltroListadoCliente filtro)
        {
            bool areEqual = false;

            if (filtro != null)
            {
                // Id is ignored. Plain == treats null and empty as different, so an empty postal
                // code does not equal a null one, even though IsEmpty treats both the same.
                areEqual = (CodigoPostal == filtro.CodigoPostal && NIF == filtro.NIF && Telefono == filtro.Telefono);
            }

            return areEqual;
        }

        /// <summary>
        /// After Clear, IsEmpty is true and CaptionFiltro is empty.
        /// </summary>
        public void Clear()
        {
            CodigoPostal = null;
            NIF = null;
            Telefono = null;
        }
    }
}
