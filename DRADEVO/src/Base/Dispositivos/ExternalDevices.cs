/*
 * Holds a single process-wide ITef provider in a static property that any caller can read or
 * replace.
 */
using DRADEVO.Recursos;

namespace DRADEVO.Base.Dispositivos
{
    public static class ExternalDevices
    {
        #region Proveedores

        public static ITef Tef
        {
            get;
            set;
        }

        #endregion
    }
}
