/*
 * Builds a card payment receipt as report bands, in either a customer copy or a merchant copy.
 * Callers must set Request and Result before asking for a copy. Each copy method clears the
 * report, adds the shared header and sale lines, and returns this same object, so asking for the
 * second copy replaces the content of the first. The customer copy then adds either a blank
 * signature box or the signature message supplied in the result. The merchant and terminal numbers
 * printed on the receipt come from the TefServired passed to the constructor.
 */
using System;
using System.Collections.Generic;
using Entities = DRADEVO.Entities;
using Informes = DRADEVO.Base.Informes;
using System.Windows;

namespace DRADEVO.Base
{
    public class InformeComprobanteCobroLaCaixa : Informes.Informe, IInformeComprobanteCobro
    {
        private TefServired tef;
        private Entities.Empresa empresa;
        private Entities.Moneda moneda;

        public InformeComprobanteCobroLaCaixa(ITef tef, Entities.Empresa empresa, Entities.Moneda moneda)
            : base(280)
        {
            // The cast throws InvalidCastException if the ITef given is not a TefServired. The
            // receipt reads NumeroComercio and NumeroTerminal from it.
            this.tef = (TefServired)tef;
            this.empresa = empresa;
            this.moneda = moneda;
        }

        /// <summary>
        /// Supplies the card number and the amounts. It must be non-null before either copy is
        /// built.
        /// </summary>
        public TransactionRequest Request { get; set; }
        /// <summary>
        /// Supplies the cardholder, authorization code, reference and messages. It must be non-null
        /// before either copy is built.
        /// </summary>
        public TransactionResult Result { get; set; }

        public Informes.Informe GetInformeCliente()
        {
            // Clearing first keeps only this copy in the report, because one instance serves both
            // copies.
            this.Clear();

            AddLineasInforme("Ejemplar para el cliente");

            // When MensajeFirmaNecesaria is null or empty, a blank signature box is printed.
            // Otherwise the message is centered after two blank lines and takes the place of the
            // box.
            if (string.IsNullOrEmpty(this.Result.MensajeFirmaNecesaria))
            {
                this.AddFirmaCliente();
            }
            else
            {
                Informes.BandaInforme banda4 = this.AddBanda();
                banda4.AddFilaEnBlanco();
                banda4.AddFilaEnBlanco();
                banda4.AddFila(this.Result.MensajeFirmaNecesaria, TextAlignment.Center, Informes.enumEstiloCampo.Normal);
            }

            return this;
        }

        public Informes.Informe GetInformeComerciante()
        {
            this.Clear();

            AddLineasInforme("Ejemplar para el comercio");

            return this;
        }

        private void AddLineasInforme(string textoCabecera)
        {
            Informes.HelperReflexion helperReflexion = new Informes.HelperReflexion();

            //Cabecera
            Informes.BandaInforme banda1 = this.AddBanda();
            // The caller's heading comes first, so the two copies differ only in this line and in
            // what the customer copy adds afterwards.
            banda1.AddFila(textoCabecera, TextAlignment.Center, Informes.enumEstiloCampo.Subtitulo);
            banda1.AddFilaEnBlanco();
            //Datos de comercio
            string nombreComercio = empresa.Nombre + " " + empresa.Poblacion;
            banda1.AddFila(nombreComercio, TextAlignment.Left, Informes.enumEstiloCampo.Normal);
            banda1.AddFila("Comercio: " + tef.NumeroComercio, TextAlignment.Left, Informes.enumEstiloCampo.Normal);
            banda1.AddFila("Terminal: " + tef.NumeroTerminal, TextAlignment.Left, Informes.enumEstiloCampo.Normal);
            banda1.AddFilaEnBlanco();
            //Número de tarjeta
            banda1.AddFila(this.Request.CardNumber, TextAlignment.Center, Informes.enumEstiloCampo.Normal);
            banda1.AddFilaEnBlanco();
            //Datos de operación
            banda1.AddFila(this.Result.CardHolder, TextAlignment.Left, Informes.enumEstiloCampo.Normal);
            banda1.AddFilaEnBlanco();
            banda1.AddFila("VENTA", TextAlignment.Left, Informes.enumEstiloCampo.Resaltado);
            List<Informes.FormatoCampo> ffl1 = new List<Informes.FormatoCampo>();
            // One row holds two fields, each 140 wide and 14 characters long, with the
            // authorization code and the order reference side by side.
            ffl1.Add(new Informes.FormatoCampo(140, 14, TextAlignment.Left, Informes.enumEstiloCampo.Normal, "Aut. " + this.Result.AuthorizationCode));
            ffl1.Add(new Informes.FormatoCampo(140, 14, TextAlignment.Left, Informes.enumEstiloCampo.Normal, " Pedido: " + this.Result.Reference));
            banda1.AddFila(new Informes.FormatoFila(ffl1, null));
            ffl1 = new List<Informes.FormatoCampo>();
            // The date and time come from the clock when the receipt is built, not from the
            // transaction result, so a reprint shows the moment of reprinting.
            ffl1.Add(new Informes.FormatoCampoFecha(140, 14, Informes.enumEstiloCampo.Normal, DateTime.Now, false));
            ffl1.Add(new Informes.FormatoCampo(140, 14, TextAlignment.Left, Informes.enumEstiloCampo.Normal, " Hora: " + DateTime.Now.ToString("HH:mm")));
            banda1.AddFila(new Informes.FormatoFila(ffl1, null));
            banda1.AddFilaEnBlanco();
            //Comentario comprobante tarjeta
            if (!string.IsNullOrEmpty(this.Result.ComentarioComprobante))
            {
                banda1.AddFila(this.Result.ComentarioComprobante, TextAlignment.Center, Informes.enumEstiloCampo.Normal);
            }
            banda1.AddFilaEnBlanco();
            //Impt, propina
            decimal importe = this.Request.Import + this.Request.GratuityImport;
            banda1.AddFila(moneda.FormatearImporte(importe, true, true), TextAlignment.Center, Informes.enumEstiloCampo.Subtitulo);
        }

        private void AddFirmaCliente()
        {
            //Banda cliente
            Informes.BandaInforme banda2 = this.AddBanda();
            banda2.AddFilaEnBlanco();
            banda2.AddFilaEnBlanco();
            banda2.AddFila("FIRMA CLIENTE", TextAlignment.Center, Informes.enumEstiloCampo.Normal);
            banda2.AddFilaSeparacionGuiones();
            banda2.AddFilaEnBlanco();
            banda2.AddFilaEnBlanco();
            banda2.AddFilaEnBlanco();
            banda2.AddFilaSeparacionGuiones();
        }
    }
}
