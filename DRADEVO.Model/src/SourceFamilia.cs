/*
 * Holds the families of a section in a cached virtual data source and keeps that cache ordered by
 * each family's Posicion. ExecuteFiltro fetches families from the article service and posts the
 * cache replacement to the Dispatcher. When ordering by position, it numbers the families 0, 1, 2
 * and listens for later Posicion changes. Such a change only sets a dirty flag, and the cache is
 * re-sorted lazily the next time a data block or a record number is requested. Lookups by position
 * or id and selection work directly on the cache, which may be null before the first load.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class SourceFamilia : FilteredVirtualSource<Familia, FiltroFamilia>, ISourceFamilia
    {
        #region Propiedades

        /// <summary>
        /// Set when a cached family reports a Posicion change; cleared after each reload, re-sort
        /// or Clear.
        /// </summary>
        private bool familiasDesordenadas;

        #endregion

        #region Metodos

        protected override void ExecuteFiltro(object state)
        {
            FiltroFamilia filtro = state as FiltroFamilia;
            
            IDataServiceArticulo servicioArticulo = Container.Instance.Get<IDataServiceArticulo>();

            IList<Familia> familias = servicioArticulo.GetFamilias(filtro);

            // The service call has already finished at this point; only the cache update and the
            // change notification run through the Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        // Detaches the handler from the previous cache so its old families no
                        // longer mark the new cache as unordered.
                        if (this.cache != null && filtro.OrdenarPorPosicion)
                        {
                            for (int i = 0; i < this.cache.Count; i++)
                            {
                                this.cache[i].PropertyChanged -= Familia_PropertyChanged;
                            }
                        }

                        if (filtro.OrdenarPorPosicion)
                        {
                            for (int i = 0; i < familias.Count; i++)
                            {
                                // Posicion is assigned before subscribing, so this initial
                                // numbering does not itself raise the dirty flag.
                                familias[i].Posicion = i;
                                familias[i].PropertyChanged += Familia_PropertyChanged;
                            }
                        }

                        this.familiasDesordenadas = false;
                        this.cache = new List<Familia>(familias);
                        this.Current = null;
                        this.SendSourceChanged();
                    }));
        }

        private void Familia_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "Posicion":
                    this.familiasDesordenadas = true;
                    break;
            }
        }

        /// <summary>
        /// Re-sorts first so the requested block reflects any Posicion edits made since the last
        /// read.
        /// </summary>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            this.ReordenarFamilias();

            base.GetBloqueDatos(registroInicial, registroFinal, idPeticion);
        }

        #endregion

        #region ISourceFamilia Members

        public void LoadFamilias(int? idSeccion)
        {
            // Writes into the shared filter before Filtrar so the load uses this section and
            // position ordering.
            this.Filtro.IdSeccion = idSeccion;
            this.Filtro.OrdenarPorPosicion = true;

            this.Filtrar();
        }

        public int GetIdPrimeraFamilia(int? idSeccion)
        {
            IDataServiceArticulo servicioArticulo = Container.Instance.Get<IDataServiceArticulo>();
            int primeraFamilia = servicioArticulo.GetIdPrimeraFamilia(idSeccion);
            
            return primeraFamilia;
        }

        public override int GetNumeroRegistro(object registro)
        {
            this.ReordenarFamilias();

            int numeroRegistro = base.GetNumeroRegistro(registro);

            return numeroRegistro;
        }

        private void ReordenarFamilias()
        {
            if (this.Filtro != null && this.Filtro.OrdenarPorPosicion && this.familiasDesordenadas && this.cache != null)
            {
                // OrderBy is stable, so families with equal Posicion keep their current relative
                // order.
                this.cache = this.cache.OrderBy(f => f.Posicion).ToList();

                this.familiasDesordenadas = false;
            }
        }

        /// <summary>
        /// Linear search that returns the first cached family with that Posicion, or null when none
        /// matches or nothing is loaded.
        /// </summary>
        public Familia GetFamilia(int posicion)
        {
            Familia familia = null;

            if (this.cache != null)
            {
                foreach (Familia item in this.cache)
                {
                    if (item.Posicion == posicion)
                    {
                        familia = item;
                        break;
                    }
                }
            }

            return familia;
        }

        /// <summary>
        /// Marks only the matching family as selected and clears every other one; if no id matches,
        /// Current becomes null.
        /// </summary>
        public void SeleccionarFamilia(int idFamilia)
        {
            Familia familiaSeleccionada = null;

            if (this.cache != null)
            {
                foreach (Familia familia in this.cache)
                {
                    if (familia.IdFamilia == idFamilia)
                    {
                        familia.IsSelected = true;
                        familiaSeleccionada = familia;
                    }
                    else
                    {
                        familia.IsSelected = false;
                    }
                }
            }

            this.Current = familiaSeleccionada;
        }

        /// <summary>
        /// Empties the cache and the section filter and notifies listeners, without running a new
        /// load.
        /// </summary>
        public void Clear()
        {
            if (this.cache != null)
            {
                this.cache.Clear();
            }

            this.familiasDesordenadas = false;

            this.Filtro.IdSeccion = null;

            this.SendSourceChanged();
        }



        FiltroFamilia ISourceFamilia.Filtro
        {
            get
            {
                return this.Filtro;
            }
        }

        #endregion
    }
}
