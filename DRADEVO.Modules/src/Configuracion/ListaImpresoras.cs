/*
 * Builds a command list with two entries, ids 1 and 2, whose captions are looked up by resource
 * key.
 */
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public class ListaImpresoras : ListaComandos
    {        
        private Comando cmdImpresoraTiquets;
        private Comando cmdImpresoraEtiquetas;
        
        public ListaImpresoras()
            : base()
        {
            cmdImpresoraTiquets = new Comando(1, Recursos.Strings.Get("sImpresoraTiquets"));
            cmdImpresoraEtiquetas = new Comando(2, Recursos.Strings.Get("sImpresoraEtiquetas"));
            // Entries are added in id order, so a list bound to this collection shows id 1 first.
            base.Add(cmdImpresoraTiquets);
            base.Add(cmdImpresoraEtiquetas);
        }
    }
}
