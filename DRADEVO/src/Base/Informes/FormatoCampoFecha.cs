/*
 * Builds a fixed report field whose Valor is a date, formatted once at construction with the date
 * conventions of Strings.Cultura.
 */
using DRADEVO.Base;
using DRADEVO.Recursos;
using System;
using System.Windows;

namespace DRADEVO.Base.Informes
{
    public class FormatoCampoFecha : FormatoCampo
    {
        public FormatoCampoFecha(double width, int numCaracteres, enumEstiloCampo estilo, DateTime dateTime, bool isHoraVisible)
        {
            this.Header.Template = TemplatesCampos.GetHeaderTemplate(this);
            var d = Strings.Cultura.DateTimeFormat;

            // Produces a two-digit day, the culture's abbreviated month name and a four-digit
            // year, with 24-hour HH:mm appended only when isHoraVisible is true.
            string mascaraFecha = isHoraVisible ? "dd MMM yyyy HH:mm" : "dd MMM yyyy";

            string texto = dateTime.ToString(mascaraFecha, d);


            this.Width = width;
            this.NumCaracteres = numCaracteres;
            this.TextAlignment = TextAlignment.Left;
            this.Body.Estilo = estilo;
            this.Valor = texto;
        }

        public override object Clone()
        {
            // MemberwiseClone is shallow, so reference-type fields such as those behind Header and
            // Body stay shared with the original.
            return (FormatoCampoFecha)this.MemberwiseClone();
        }
    }
}
