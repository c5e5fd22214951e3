/*
 * Header band that adds title, current date and filter text rows through BandaInforme's row
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace DRADEVO.Base.Informes
{
    public class BandaInformeCabecera : BandaInforme
    {
        public void AddTitulo(string titulo)
        {
            AddFila(titulo, TextAlignment.Left, enumEstiloCampo.Titulo);
        }

        public void AddFecha()
        {
            // The date is DateTime.Now taken when AddFecha runs, in a row with no data context.
            FormatoFila fila = new FormatoFila(new List<FormatoCampo>
            {
                new FormatoCampoFecha(400, 42, enumEstiloCampo.Normal, DateTime.Now, true)
            }, null);
            AddFila(fila);
        }

        public void AddFiltro(string texto)
        {
            AddFila(texto, TextAlignment.Left, enumEstiloCampo.Normal);
        }
    }
}
