namespace DRADEVO.Base
{
    /// <summary>
    /// Refund receipt whose client and merchant copies are this same object, not separate reports.
    /// </summary>
    public class InformeComprobanteDevolucion : DRADEVO.Base.Informes.Informe, IInformeComprobanteCobro
    {
        #region Miembros

        private ITef iTef;
        private DRADEVO.Entities.Empresa empresa;
        private DRADEVO.Entities.Moneda moneda;
        #endregion

        #region Constructores

        public InformeComprobanteDevolucion(ITef itef, DRADEVO.Entities.Empresa empresa, DRADEVO.Entities.Moneda moneda)
            : base(420)
        {
            this.iTef = itef;
            this.empresa = empresa;
            this.moneda = moneda;
        }
        #endregion

        #region Propiedades

        public TransactionRequest Request
        {
            get;
            set;
        }

        public TransactionResult Result
        {
            get;
            set;
        }

        #endregion
        #region Metodos Publicos
        /// <summary>
        /// Devuelve el ticket de cobro que se entrega al cliente.
        /// </summary>
        /// <returns>Ticket de cobro del cliente.</returns>
        public DRADEVO.Base.Informes.Informe GetInformeCliente()
        {
            // Returns this instance as is, without clearing or adding lines.
            return this;
        }
        
        /// <summary>
        /// Devuelve el ticket que se quedará guardado en el comercio.
        /// </summary>
        /// <returns>Ticket de cobro.</returns>
        public DRADEVO.Base.Informes.Informe GetInformeComerciante()
        {
            // Clear wipes the shared content, so a report obtained earlier from GetInformeCliente
            // changes too; print the client copy first.
            this.Clear();
            this.AddLineasInforme("Ejemplar para el comercio");
            return this;
        }
        #endregion

        #region Metodos Privados
        private void AddLineasInforme(string textoCabecera)
        {
        }
        private void AddSelloEmpresa()
        {
        }
        #endregion
    }

}
