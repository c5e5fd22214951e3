/*
 * Holds the defaults for new documents: terminal, currency, whether prices include taxes, the
 * default tax id and the counter's default tariff. The first read of any property calls
 * LoadValoresDefecto, which fetches all five values together. Later reads return the stored values
 * until LoadValoresDefecto is called again to refresh them.
 */
using System.Windows.Threading;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ValoresDefectoDocumento : IValoresDefectoDocumento
    {
        private bool isLoaded = false;

        private Terminal terminal = null;
        public Terminal Terminal
        {
            get
            {
                if (!isLoaded) LoadValoresDefecto();
                return terminal;
            }
        }

        private Moneda moneda;
        public Moneda Moneda
        {
            get
            {
                if (!isLoaded) LoadValoresDefecto();
                return moneda;
            }
        }

        private bool impuestosIncluidos;
        public bool ImpuestosIncluidos
        {
            get
            {
                if (!isLoaded) LoadValoresDefecto();
                return impuestosIncluidos;
            }
        }

        private int idImpuestoDefecto;
        public int IdImpuestoDefecto
        {
            get
            {
                if (!isLoaded) LoadValoresDefecto();
                return idImpuestoDefecto;
            }
        }

        private Tarifa tarifaDefecto;
        public Tarifa TarifaDefecto
        {
            get
            {
                if (!isLoaded) LoadValoresDefecto();
                return tarifaDefecto;
            }
        }

        /// <summary>
        /// isLoaded is set last, so the next property read retries after a failure, for example a
        /// null system record. Any fields fetched before the failure are already overwritten.
        /// </summary>
        public void LoadValoresDefecto()
        {
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            this.terminal = dataServiceSistema.GetTerminal();
            this.tarifaDefecto = dataServiceSistema.GetTarifaDefectoMostrador();
            Sistema sistema = dataServiceSistema.GetSistema();
            this.impuestosIncluidos = sistema.ImpuestosIncluidos;
            this.idImpuestoDefecto = sistema.IdImpuestoDefecto;
            this.moneda = dataServiceSistema.GetMonedaSistema();
            this.isLoaded = true;
        }
    }
}
