/*
 * Builds a command list with one entry per ticket element type, ids 1 to 9, each labelled by
 * ElementoTiquet.GetDescripcion. DisableElementosVisibles re-enables every entry and then disables
 * the types already present in the given elements. Id 9 is the exception and stays enabled, so it
 * can be chosen repeatedly.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Comandos que representan las posibilidades de añadir nuevos elementos
    /// al tiquet
    /// </summary>
    public class TiposElementoTiquet : ListaComandos
    {
        public TiposElementoTiquet()
        {
            // The ids must match the (int)TipoElemento values, because DisableElementosVisibles
            // looks commands up by that cast.
            this.Add(new Comando(1, Entities.ElementoTiquet.GetDescripcion(1)));
            this.Add(new Comando(2, Entities.ElementoTiquet.GetDescripcion(2)));
            this.Add(new Comando(3, Entities.ElementoTiquet.GetDescripcion(3)));
            this.Add(new Comando(4, Entities.ElementoTiquet.GetDescripcion(4)));
            this.Add(new Comando(5, Entities.ElementoTiquet.GetDescripcion(5)));
            this.Add(new Comando(6, Entities.ElementoTiquet.GetDescripcion(6)));
            this.Add(new Comando(7, Entities.ElementoTiquet.GetDescripcion(7)));
            this.Add(new Comando(8, Entities.ElementoTiquet.GetDescripcion(8)));
            this.Add(new Comando(9, Entities.ElementoTiquet.GetDescripcion(9)));
        }

        private void EnableTodos()
        {
            foreach (Comando c in this)
            {
                c.IsEnabled = true;
            }
        }

        /// <summary>
        /// Desactiva los tipos de elementos que ya existen en el tiquet
        /// </summary>
        public void DisableElementosVisibles(IList<ElementoTiquet> elementosVisibles)
        {
            // Resetting first makes types that no longer appear in the list available again.
            // Otherwise, types disabled by an earlier call would stay disabled.
            EnableTodos();

            Comando c;
            foreach (ElementoTiquet e in elementosVisibles)
            {
                // A type with no matching command is skipped. Id 9 is never disabled: for visible
                // types 2, 9 and 9, only command 2 ends up disabled.
                c = this.GetComandoByID((int)e.TipoElemento);
                if (c!=null)
                {
                    if (c.Id != 9)
                    {
                        c.IsEnabled = false;
                    }
                }
            }
        }
    }
}
