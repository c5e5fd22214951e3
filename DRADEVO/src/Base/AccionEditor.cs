/*
 * Pairs an editor action kind with the label element it acts on. Both values are set by the
 * constructor and can be replaced later.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public class AccionEditor
    {
        public TipoAccionEditor Tipo { get; set; }
        public ElementoEtiqueta ElementoEtiqueta { get; set; }

        public AccionEditor(TipoAccionEditor tipo, ElementoEtiqueta elemento)
        {
            this.Tipo = tipo;
            this.ElementoEtiqueta = elemento;
        }
    }
}
