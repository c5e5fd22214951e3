/*
 * A Peticion extended with a licence number, flattened for encryption as the number, the 13
 * request fields, then "0" and "0"; reading ignores the two trailing entries. IsHardwareEquals
 * matches a licence against the hardware of this machine.
 */
using System;

namespace DRADEVO.Utils
{
    public class Licencia : Peticion
    {
        /// <summary>
        /// Most differing device slots, not counting the network card, that a licence still
        /// accepts.
        /// </summary>
        public const int NUM_CAMBIOS_TOLERADOS = 2;

        private string FNumeroLicencia;

        #region constructor, destructor e inicialización
        public Licencia()
        {
        }

        public Licencia(string numeroLicencia, Peticion peticion)
        {
            FNumeroLicencia = numeroLicencia;
            // Calls the base reader directly because the override expects the licence number at
            // index 0, which a request array lacks.
            base.FromArrayString(peticion.ToArrayString());
        }

        public Licencia(string[] licencia)
        {
            FromArrayString(licencia);
        }

        #endregion

        #region propiedades
        public string NumeroLicencia
        {
            get { return FNumeroLicencia; }
            set { FNumeroLicencia = value; }
        }
        #endregion

        #region métodos de serialización
        protected override void FromArrayString(string[] licencia)
        {
            // base.ToArrayString() is used only for its length, 13; copying elements 1 to 13 needs
            // at least 14 entries or Array.Copy throws.
            string[] peticion = new string[base.ToArrayString().Length];
            FNumeroLicencia = licencia[0];
            Array.Copy(licencia, 1, peticion, 0, peticion.Length);
            base.FromArrayString(peticion);
        }

        public override string[] ToArrayString()
        {
            string[] peticion = base.ToArrayString();
            string[] licencia = new string[peticion.Length + 2];
            licencia[0] = FNumeroLicencia;
            Array.Copy(peticion, 0, licencia, 1, peticion.Length);
            licencia[licencia.Length - 2] = "0";
            licencia[licencia.Length - 1] = "0";
            return licencia;
        }
        #endregion

        /// <summary>
        /// Método para comparar que la licencia está asociada a este terminal, 
        /// a través de una de las tarjetas de red y un porcentaje de cambios.
        /// </summary>
        /// <param name="hardwarePC">información hardware de este ordenador</param>
        public bool IsHardwareEquals(HardwarePC hardwarePC)
        {
            // Requires NetAdapters filled by GetHardware and hashed like Devices. The first
            // adapter equal to Devices[2] decides: the other seven slots are compared, and up to
            // two mismatches pass, so three changed slots return false; with no matching adapter
            // the result is false.
            int nCambios = 0;
            foreach(string netAdapter in hardwarePC.NetAdapters)
            {
                if (Devices[2] == netAdapter)
                {
                    for (int i = 0; i < hardwarePC.DevicesID.Length; i++)
                    {
                        if (i != 2)
                        {
                            if (Devices[i] != hardwarePC.DevicesID[i])
                                nCambios++;
                        }
                    }
                    return nCambios <= NUM_CAMBIOS_TOLERADOS;
                }
            }
            return false;
        }

        public override string ToString()
        {
            string retorno = "[NumeroLicencia:" + NumeroLicencia + "]";
            retorno += base.ToString();
            return retorno;
        }

        public Peticion GetPeticion()
        {
            return new Peticion(base.ToArrayString());
        }
    }
}
