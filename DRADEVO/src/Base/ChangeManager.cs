using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase encargada de tratar los cambios realizados en las interfaces virtuales.
    /// </summary>
    public class ChangeManager : IChangeManager
    {
        /// <summary>
        /// Maps each watched source to the entity that was current the last time this manager saw
        /// it. That entity is the one checked for pending changes.
        /// </summary>
        private Dictionary<IVirtualSource, IEntidad> sources;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ChangeManager()
        {
            sources = new Dictionary<IVirtualSource, IEntidad>();
        }

        /// <summary>
        /// Libera los orígenes de datos y sus eventos.
        /// </summary>
        public void Dispose()
        {
            // Handlers are detached so the sources no longer call into this manager. After Dispose
            // the dictionary is null, and no other method checks for that.
            if (sources != null)
            {
                foreach (IVirtualSource source in sources.Keys)
                {
                    source.CurrentChanged -= Source_CurrentChanged;
                    source.SourceChanged -= Source_SourceChanged;
                }
                sources.Clear();
                sources = null;
            }
        }

        /// <summary>
        /// Añade una origen de datos.
        /// </summary>
        /// <param name="source"></param>
        public void AddSource(IVirtualSource source)
        {
            // Null sources and sources already watched are ignored, so handlers are never attached
            // twice.
            if (source == null || sources.ContainsKey(source))
                return;

            sources.Add(source, source.Current as IEntidad);

            source.CurrentChanged += Source_CurrentChanged;
            source.SourceChanged += Source_SourceChanged;
        }

        /// <summary>
        /// Evento lanzado al cambiar el elemento selecionado.
        /// </summary>
        /// <param name="sender">IVirtualSource</param>
        /// <param name="e">EventArg</param>
        private void Source_CurrentChanged(object sender, EventArgs e)
        {
            IVirtualSource source = sender as IVirtualSource;
            if (source != null && sources.ContainsKey(source))
            {
                // The entity stored before the move is checked first and only then replaced. Doing
                // it in the other order would test the newly selected record instead.
                IEntidad oldEntidad = sources[source];

                if (IsEntidadChanged(oldEntidad))
                {
                    //Como el actual ha cambiado al anterior hay que lanzarle el cambio de guardar.
                    SendOnSaveRequiered(source, oldEntidad);
                }

                sources[source] = source.Current as IEntidad;
            }
        }

        /// <summary>
        /// Evento lanzado al cambiar el origen de datos.
        /// </summary>
        /// <param name="sender">IVirtualSource</param>
        /// <param name="e">SourceChangedEventArgs</param>
        private void Source_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            IVirtualSource source = sender as IVirtualSource;
            if (source != null && sources.ContainsKey(source))
            {
                IEntidad oldEntidad = sources[source];
                IEntidad newEntidad = source.Current as IEntidad;

                // The save request is raised only when there was a previous entity and it is a
                // different object from the current one.
                if (oldEntidad != null && oldEntidad != newEntidad)
                {
                    //Como el origen ha cambiado y tenemos uno antiguo lanzamo un evento.
                    if (IsEntidadChanged(oldEntidad))
                    {
                        SendOnSaveRequiered(source, oldEntidad);
                    }
                }
            }
        }

        /// <summary>
        /// Comprueba si han cambiado todos los origenes.
        /// </summary>
        public void Save()
        {
            // Handlers run while the keys are being enumerated, so adding a source from a handler
            // would make the loop throw. Save only raises requests; handlers have to clear the
            // entity flags, or the next Save raises them again.
            foreach (IVirtualSource source in sources.Keys)
            {
                IEntidad entidad = sources[source];
                if (IsEntidadChanged(entidad))
                {
                    SendOnSaveRequiered(source, entidad);
                }
            }
        }

        private bool IsEntidadChanged(IEntidad entidad)
        {
            bool changed = false;
            // A null entity counts as unchanged.
            if (entidad != null)
            {
                changed = (entidad.IsNew || entidad.IsDeleted || entidad.IsModified);
            }
            return changed;
        }

        /// <summary>
        /// Lanza el evento cuando se debe de guardar una entidad.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="entidad"></param>
        private void SendOnSaveRequiered(IVirtualSource source, IEntidad entidad)
        {
            if (OnSaveRequiered != null)
                OnSaveRequiered(this, new SaveRequieredEventArgs(source, entidad));
        }

        /// <summary>
        /// Evento lanzado cuando se ha modificado una entidad y se ha cambiado de registro o de tabla.
        /// </summary>
        public event EventHandler<SaveRequieredEventArgs> OnSaveRequiered;
    }
}
