/*
 * Exposes a document's lines as report data.
 */
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DRADEVO.Model.Informes
{
    public class SourceLineasDocumento : ISourceInforme
    {
        Documento documento;

        public SourceLineasDocumento(Documento documento)
        {
            this.documento = documento;
        }

        public IEnumerable<object> Data
        {
            // Builds a new list on each read, so a list already returned does not reflect later
            // changes to Lineas.
            get { return documento.Lineas.Cast<object>().ToList();}
        }

    }
}
