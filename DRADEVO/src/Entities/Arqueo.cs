/*
 * Entity with its own id, the id of a Balanza, a number, and start and end dates. LabelNumero and
 * LabelFechaFin turn the number and the end date into display text, formatting the date with the
 * current culture.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class Arqueo : Entidad
    {
        public Guid IdArqueo { get; set; }
        public Guid IdBalanza { get; set; }
        public int Numero { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }

        public string LabelNumero
        {
            get
            {
                return this.Numero.ToString();
            }
        }

        public string LabelFechaFin
        {
            get
            {
                return this.FechaFin.ToString();
            }
        }
    }
}
