/*
 * Virtual data source over an in-memory list of slides. Blocks and row numbers are computed on the
 * list sorted by Posicion, so the shown order follows Posicion rather than insertion order. Adding
 * or removing changes the list, sets Current and raises SourceChanged so views can refresh.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Fuente de datos de <see cref="Diapositiva"/>.
    /// </summary>
    public class SourceDiapositiva : VirtualSource, ISourceDiapositiva
    {
        #region Miembros

        private IList<Diapositiva> diapositivas;

        #endregion Miembros

        #region Constructor y métodos de inicialización

        /// <summary>
        /// The caller's list is kept by reference, so AddDiapositiva and RemoveDiapositiva also
        /// change it. Null becomes a new empty list.
        /// </summary>
        public SourceDiapositiva(IList<Diapositiva> diapositivas)
        {
            this.diapositivas = diapositivas ?? new List<Diapositiva>();
        }

        #endregion Constructor y métodos de inicialización

        #region Source

        public override int NumeroTotalRegistros
        {
            get { return this.diapositivas.Count; }
        }

        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            // A block is returned only when the list holds at least registroFinal slides. With 5
            // slides, 2 to 4 gives the slides at sorted positions 2 and 3, while 3 to 6 gives an
            // empty block.
            if (this.diapositivas.Count >= registroFinal)
            {
                List<Diapositiva> diapositivasOrdenadas = (from d in this.diapositivas orderby d.Posicion select d).ToList();

                List<object> results = (from registro in diapositivasOrdenadas.Skip(registroInicial).Take(registroFinal - registroInicial)
                                        select (object)registro).ToList();

                this.SendBloqueDatosLoaded(registroInicial, registroFinal, results, idPeticion);
            }
            else
            {
                this.SendBloqueDatosLoaded(registroInicial, registroFinal, new List<object>() { }, idPeticion);
            }
        }

        public override int GetNumeroRegistro(object registro)
        {
            // Anything that is not a Diapositiva gets 0.
            int value = 0;
            if (registro is Diapositiva)
            {
                // The index comes from the list sorted by Posicion, so it matches the row shown.
                // A slide not in the list gives -1.
                value = (from d in this.diapositivas orderby d.Posicion select d).ToList().IndexOf((registro as Diapositiva));
            }

            return value;
        }

        #endregion Source

        public void AddDiapositiva(Diapositiva diapositiva)
        {
            if (diapositiva == null)
            {
                return;
            }

            this.diapositivas.Add(diapositiva);
            // The new slide becomes Current before the Add notification is sent.
            this.Current = diapositiva;
            this.SendSourceChanged(SourceChangedAction.Add, diapositiva);
        }

        public void RemoveDiapositiva(Diapositiva diapositiva)
        {
            if (diapositiva == null)
            {
                return;
            }

            this.diapositivas.Remove(diapositiva);
            // Current is cleared whether or not the removed slide was current.
            this.Current = null;
            this.SendSourceChanged(SourceChangedAction.Remove, diapositiva);
        }
    }
}
