/*
 * Tracks the demo data groups and the families chosen from them. Inicializar records each data
 * file name as a group with no families loaded. GetFamilias loads a group's families the first
 * time it is asked for and keeps them, so their IsSelected flags last between calls.
 * GetFamiliasSeleccionadas gathers the selected families from the loaded groups, drops repeated
 * ids and sorts the result by description. Every error is shown in a message box instead of being
 * thrown, and a file-not-found error is replaced by a localized message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Manage the selection of demo data
    /// </summary>
    public class ModelSeleccionDatosDemo : IModelSeleccionDatosDemo
    {
        /// <summary>
        /// Maps a group (data file name) to its families. A null value means the group has not been
        /// loaded yet.
        /// </summary>
        private Dictionary<string, List<Familia>> grupoFamilias;
        private IGestorData gestorData;

        /// <summary>
        /// Constructor
        /// </summary>
        public ModelSeleccionDatosDemo()
        {
            grupoFamilias = new Dictionary<string, List<Familia>>();
            gestorData = new GestorData();
        }

        /// <summary>
        /// Initializes data. Set the FileNames for each familia item, the where are data
        /// </summary>
        public void Inicializar()
        {
            try
            {
                // Clearing drops any families already loaded along with their selections.
                grupoFamilias.Clear();
                foreach (string fileName in gestorData.GetFileNamesItems())
                {
                    // A repeated file name makes Add throw. The exception is handled, and the
                    // groups added before it remain.
                    grupoFamilias.Add(fileName, null);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Get the list of GrupoFamilias
        /// </summary>
        public List<string> GrupoFamilias
        {
            // Returns a new list of the group names on each call.
            get { return grupoFamilias.Keys.ToList();}                                               
        }

        /// <summary>
        /// Get the list of familias of the specified grupoFamilias
        /// </summary>
        /// <returns>List of Familias</returns>
        public List<Familia> GetFamilias(string grupoFamilias)
        {
            List<Familia> familias = null;
            try
            {
                // A null, empty or unknown group name returns null.
                if (!string.IsNullOrEmpty(grupoFamilias))
                {
                    if (this.grupoFamilias.ContainsKey(grupoFamilias))
                    {
                        // Loads from file only once. Later calls return the same cached list.
                        if (this.grupoFamilias[grupoFamilias] == null)
                        {
                            this.grupoFamilias[grupoFamilias] = gestorData.LoadFamilias(grupoFamilias);
                            foreach (Familia familia in this.grupoFamilias[grupoFamilias])
                            {
                                // Each family is stamped with the group it came from.
                                familia.GrupoFamilias = grupoFamilias;
                            }
                        }
                        familias = this.grupoFamilias[grupoFamilias];
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return familias;
        }

        /// <summary>
        /// Get the list of familias selected
        /// </summary>
        /// <returns>list of familias selected</returns>
        public List<Familia> GetFamiliasSeleccionadas()
        {
            List<Familia> familias = new List<Familia>();
            try
            {              
                foreach (string key in grupoFamilias.Keys)
                {
                    // Groups never opened through GetFamilias are still null and are skipped, so
                    // none of their families can count as selected.
                    if (grupoFamilias[key] != null)
                    {
                        foreach (Familia familia in grupoFamilias[key])
                        {
                            // Duplicates are matched by IdFamilia and only the first one met is
                            // kept. For example, the same id selected in two groups appears once,
                            // taken from whichever group is enumerated first.
                            if (familia.IsSelected && !ExisteFamilia(familia.IdFamilia, familias))
                            {
                                familias.Add(familia);
                            }
                        }
                    }
                }
                                
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            // Sorting still runs after a handled exception, so a partial list is returned sorted.
            return familias.OrderBy(f => f.Descripcion).ToList();
        }

        /// <summary>
        /// Check if exists a Item(idFamilia). 
        /// </summary>
        /// <param name="idFamilia">Item Family Id</param>
        /// <returns>If exists return true else return false</returns>
        private bool ExisteFamilia(int idFamilia, IList<DRADEVO.Entities.Familia> familias)
        {
            // A linear scan of the list built so far, so each check costs one pass over it.
            if (familias != null)
            {
                foreach (DRADEVO.Entities.Familia item in familias)
                {
                    if (item.IdFamilia == idFamilia)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handle an exception
        /// </summary>
        /// <param name="ex">Exception</param>
        private void HandleException(Exception ex)
        {
            // File-not-found errors show the localized regional-configuration message, and any
            // other error shows its own message.
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            string msj = "";
            if (ex is System.IO.FileNotFoundException)
            {
                msj = DRADEVO.Recursos.Strings.Get("sFicherosConfiguracionRegionalNoEncontrados");
            }
            else
            {
                msj = ex.Message;
            }
            viewManager.ShowMessageBox(MessageType.Error, msj);
        }

    }
}
