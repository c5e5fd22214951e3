using System.Collections.ObjectModel;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase que contiene una lista de comandos (opciones que puede tomar el usuario)
    /// </summary>
    public class ListaComandos : ObservableCollection<Comando>
    {
        /// <summary>
        /// Devuelve el comando de la lista que corresponda con el id indicado
        /// o null si no se encuentra.
        /// </summary>
        /// <param name="id">ID del comando</param>
        /// <returns>Un Comando o null</returns>
        public Comando GetComandoByID(int id)
        {
            // Returns only the first match when several commands share an id.
            foreach (Comando comando in this)
            {
                if (comando.Id == id)
                    return comando;
            }
            return null;
        }

        /// <summary>
        /// Changes every command with this id; an unknown id changes nothing.
        /// </summary>
        public void SetVisibility(int id, bool isVisible)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Id == id)
                    this[i].IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Same rule as SetVisibility. Item changes raise PropertyChanged on the item, not
        /// CollectionChanged on the list.
        /// </summary>
        public void SetEnabled(int id, bool enabled)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Id == id)
                    this[i].IsEnabled = enabled;
            }
        }
    }
}
