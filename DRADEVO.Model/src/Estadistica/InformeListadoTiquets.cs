/*
 * Builds a printable ticket listing: a header with company data, a scale and counter line, the
 * date and time, then a band with one number and amount row per document. GenerarInforme always
 * calls GenerarCabecera first. GenerarCabecera resolves the company, article and system services
 * from the container and adds its bands through the base Informe. Failures in the header are
 * swallowed, but its finally block still adds the date line and a blank row. Documents are listed
 * only when the list is non-empty, and each one gets the system currency assigned before its
 * amount label is read.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using System.Windows;
using DRADEVO.Model.Estadistica;

namespace DRADEVO.Model.Estadistica
{
    public class InformeListadoTiquets : Informe
    {
        #region Constructores

        public InformeListadoTiquets()
            : base(280)
        {
        }

        #endregion

        #region Metodos

        /// <summary>
        /// The header is added even when documentos is null or empty, so the result is then a
        /// header-only listing.
        /// </summary>
        public void GenerarInforme(IList<Documento> documentos)
        {
            this.GenerarCabecera();

            //si no hay datos devolvemos el listado
            if (documentos == null || documentos.Count == 0)
            {
                return;
            }

            BandaInforme banda = AddBanda();
            FormatoFila filaHeader = banda.AddFilaDetalle();

            // The two column widths, 170 and 110, add up to the 280 passed to the base
            // constructor. The header row uses underlined style and the detail rows below use
            // normal style.
            filaHeader.AddCampo(new FormatoCampo(170, 17, TextAlignment.Left, enumEstiloCampo.Subrayado, Recursos.Strings.Get("sNumero")));
            filaHeader.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Subrayado, Recursos.Strings.Get("sImporte")));
            banda.AddFila(filaHeader);


            // Resolved once for the whole list. It is null if the system service fails, and that
            // null is then assigned to every document.
            Moneda moneda = this.GetMonedaPrincipal();

            foreach (Documento documento in documentos)
            {
                FormatoFila filaDetalle = banda.AddFilaDetalle();

                // Overwrites the caller's document currency before LabelTotalNeto is read for the
                // amount column.
                documento.Moneda = moneda;

                filaDetalle.AddCampo(new FormatoCampo(170, 17, TextAlignment.Left, enumEstiloCampo.Normal, documento.Numero.ToString()));
                filaDetalle.AddCampo(new FormatoCampo(110, 11, TextAlignment.Right, enumEstiloCampo.Normal, documento.LabelTotalNeto));

                banda.AddFila(filaDetalle);
            }
        }
          /// <summary>
          /// Returns null instead of throwing when the container lookup or GetMonedaSistema fails.
          /// </summary>
          private Moneda GetMonedaPrincipal()
        {
            Moneda moneda = null;

            try
             { 
                IDataServiceSistema servSistema = DRADEVO.Base.Container.Instance.Get<IDataServiceSistema>();
                moneda = servSistema.GetMonedaSistema();
             }
            catch
            {
            }

            return moneda;
        }

        private void GenerarCabecera()
        {
            // If any lookup throws, the header lines after it are skipped; for example, a failing
            // GetTerminal leaves the company block but no scale line.
            try 
             {
                 IDataServiceEmpresa servEmpresa = Base.Container.Instance.Get<IDataServiceEmpresa>();
                 Empresa empresa = servEmpresa.GetEmpresa();

                 this.AddEmpresa(empresa);

                 IDataServiceArticulo servArticulo = Base.Container.Instance.Get<IDataServiceArticulo>();
                 Seccion seccion = servArticulo.GetSeccionDefecto();

                 IDataServiceSistema servSistema = Base.Container.Instance.Get<IDataServiceSistema>();
                 Terminal terminal = servSistema.GetTerminal();

                 // Without a terminal the scale and counter line is omitted; without a default
                 // section the line is still added, just with an empty counter name.
                 if (terminal != null)
                 {
                     string nombreSeccion = (seccion != null) ? seccion.Nombre : "";

                     AddBalanzaAndMostrador(terminal.Numero, nombreSeccion);
                 }
             }
            catch
            {
            }
            finally
            {
                // Runs in finally so the date line and the trailing blank row appear even after a
                // failure above.
                this.AddFechaHora();
                AddBanda().AddFilaEnBlanco();
            }
        }

        private void AddEmpresa(Empresa empresa)
        {
            if (empresa == null)
            {
                return;
            }

            BandaInforme banda = AddBanda();

            if (!string.IsNullOrEmpty(empresa.Nombre))
            {
                banda.AddFila(empresa.Nombre, TextAlignment.Center, enumEstiloCampo.Bold);
            }

            if (!string.IsNullOrEmpty(empresa.Direccion))
            {
                banda.AddFila(empresa.Direccion, TextAlignment.Center, enumEstiloCampo.Normal);
            }

            // Combines postal code and town: "12345" and "Town" give "(12345) Town", only a town
            // gives "Town", and only a postal code gives "(12345)". With neither, the empty line
            // is still added and prints as a blank row.
            string direccion = "";

            if (!string.IsNullOrEmpty(empresa.CodigoPostal))
            {
                direccion = "(" + empresa.CodigoPostal + ")";
            }

            if (!string.IsNullOrEmpty(empresa.Poblacion))
            {
                if (string.IsNullOrEmpty(empresa.CodigoPostal))
                {
                    direccion = empresa.Poblacion;
                }
                else
                {
                    direccion += " " + empresa.Poblacion;
                }
            }

            banda.AddFila(direccion, TextAlignment.Center, enumEstiloCampo.Normal);

            if (!string.IsNullOrEmpty(empresa.Provincia))
            {
                banda.AddFila(empresa.Provincia, TextAlignment.Center, enumEstiloCampo.Normal);
            }

            banda.AddFilaEnBlanco();
        }

        private void AddBalanzaAndMostrador(int numeroBalanza, string nombreMostrador)
        {
            BandaInforme banda = AddBanda();

            // For example, scale number 3 with counter "Meat" gives the localized sBalanza label
            // followed by ": 3 - Meat".
            string texto = Recursos.Strings.Get("sBalanza") + ": " + numeroBalanza.ToString();

            if (!string.IsNullOrEmpty(nombreMostrador))
            {
                texto += " - " + nombreMostrador;
            }

            banda.AddFila(texto, TextAlignment.Left, enumEstiloCampo.Normal);

        }

        private void AddFechaHora()
        {
            BandaInforme banda = AddBanda();

            // The date is day, abbreviated month and four-digit year, then the 24-hour time, both
            // formatted with the resource culture. DateTime.Now is read twice, once for each part.
            string fecha = Recursos.Strings.Get("sFecha") + ": " + DateTime.Now.ToString("dd MMM yyyy", Recursos.Strings.Cultura.DateTimeFormat) + " " + DateTime.Now.ToString("HH:mm:ss", Recursos.Strings.Cultura.DateTimeFormat);

            banda.AddFila(fecha, TextAlignment.Left, enumEstiloCampo.Normal);
        }


        #endregion

    }
}
