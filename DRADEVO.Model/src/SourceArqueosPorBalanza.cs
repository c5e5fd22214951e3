/*
 * Loads the Arqueo records of one scale into the generic virtual source and lets them be re-sorted
 * in place. Load turns the scale number into a scale Guid, preferring the terminal with that
 * number and falling back to a scale record, then fills the cache from the data service or clears
 * it when neither exists. Connection failures switch the global online flag off instead of showing
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{        
    public class SourceArqueosPorBalanza : GenericVirtualSource<Arqueo>
    {
        public void Load(int numeroBalanza)
        {
            try
            {
                Guid idBalanza = this.GetIdBalanza(numeroBalanza);
                // Guid.Empty means no terminal or scale has this number, so the list is emptied
                // rather than left showing a previous scale.
                if (idBalanza != Guid.Empty)
                {              
                    IDataServiceArqueo dataService = Container.Instance.Get<IDataServiceArqueo>();
                    List<Arqueo> lista = dataService.GetArqueos(idBalanza);
                    this.SetValues(lista);
                }
                else
                {
                    this.Clear();
                }
            }     
            catch (Exception ex)
            {
                // Connection errors only mark the application offline, with no message; any other
                // error is shown to the user. Neither case clears the cache here.
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                }
                else
                {
                    IViewManager viewManager = Container.Instance.Get<IViewManager>();
                    viewManager.ShowMessageBox(MessageType.error, ex.Message);
                }
            }      
        }

        private Guid GetIdBalanza(int numeroBalanza)
        {
            Guid idBalanza = Guid.Empty;
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            // A terminal registered with this number wins; the scale lookup runs only when no
            // terminal matches.
            Terminal terminal = dataServiceSistema.GetTerminal(numeroBalanza);
            if (terminal == null)
            {
                Balanza balanza = Container.Instance.Get<IDataServiceSistema>().GetBalanza(numeroBalanza);
                if (balanza != null)
                {
                    idBalanza = balanza.IdBalanza;
                }
            }
            else
            {
                idBalanza = terminal.IdBalanza;
            }
            return idBalanza;
        }

        public void Sort(DRADEVO.Model.Estadistica.SortType sortType)
        {
            // An empty cache is left alone and no change notification is sent.
            if (this.cache == null || this.cache.Count == 0)
            {
                return;
            }

            try
            {
                switch (sortType)
                {
                    case DRADEVO.Model.Estadistica.SortType.porCodigo:
                        // By code sorts ascending on Numero, by date sorts newest first on
                        // FechaFin; both replace the cache with a new list and notify listeners.
                        // Any other sort type changes nothing.
                        this.cache = this.cache.Cast<Arqueo>().OrderBy(item => item.Numero).ToList();
                        this.SendSourceChanged();
                        break;
                    case DRADEVO.Model.Estadistica.SortType.porFecha:
                        this.cache = this.cache.Cast<Arqueo>().OrderByDescending(item => item.FechaFin).ToList();
                        this.SendSourceChanged();
                        break;
                }
            }
            catch (Exception ex)
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessageBox(MessageType.error, ex.Message);
            }
        }
    }
}
