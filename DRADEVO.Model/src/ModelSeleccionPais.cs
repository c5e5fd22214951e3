/*
 * Lets the user pick a country and then a region. The countries for the current culture are loaded
 * into a CollectionViewSource filtered by continent. Selection is kept in the IsSelected flags on
 * Pais and Region, not in the view's current item. Inicializar must run first, because the
 * selection and query methods do nothing, or return null, while Paises is null. Finalizar returns
 * the selected region and releases the view and the data loader only when a region is selected.
 * Otherwise it shows a popup and leaves the state as it was.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using System.Windows.Data;

namespace DRADEVO.Model
{
    /// <summary>
    /// Manage the selection of country
    /// </summary>
    public class ModelSeleccionPais: IModelSeleccionPais
    {
        private IGestorData gestorData;
        /// <summary>
        /// -1 means no continent filter. Any other value is compared with Pais.Zona.
        /// </summary>
        private int idFiltroContinenete = -1; 

        #region Propiedades

        /// <summary>
        /// Collection of Paises.
        /// </summary>
        public CollectionViewSource Paises
        {
            get;
            private set;
        }
                
        #endregion

        #region Métodos
        /// <summary>
        /// Init the model. 
        /// </summary>
        public void Inicializar()
        {
            List<Pais> paises = null;
            try
            {
                gestorData = new GestorData();
                // Countries are loaded for the current culture's initials.
                paises = gestorData.LoadPaises(Recursos.Strings.InicialesCultura);

            }
            catch (Exception ex)
            {
                // On failure an empty list is used, so the finally block still builds a working,
                // empty view.
                paises = new List<Pais>();
                HandleException(ex);
            }
            finally {
                this.Paises = new CollectionViewSource();
                this.Paises.Source = paises;
                // Clears the view's current item, and SeleccionarPais(null) resets the flags, so
                // no country starts selected.
                this.Paises.View.MoveCurrentTo(null);
                this.SeleccionarPais(null);
                this.Paises.Filter += new FilterEventHandler(Paises_Filter);
            }
                        
        }

        /// <summary>
        /// End init the model. 
        /// </summary>
        public Region Finalizar()
        {
            // The region is read from the flags. When none is selected the model keeps its view
            // and filter, so the user can try again.
            Region region = this.GetRegionSeleccionada();
            if (region != null)
            {
                if (Paises != null)
                {
                    // A new delegate for the same target and method compares equal to the one
                    // added, so this removes the handler attached in Inicializar.
                    Paises.Filter -= new FilterEventHandler(Paises_Filter);
                    Paises = null;
                }
                gestorData = null;
                idFiltroContinenete = -1;
            }
            else
            {
                IViewManager viewManager = Container.Instance.Get<IViewManager>();
                viewManager.ShowMessagePopup("Seleccione una región", 3);
            }
            return region;
        }

        /// <summary>
        /// Activate the filter for Continente
        /// </summary>
        public void SeleccionarContinente(int idContinente)
        {
            // Refreshing the view runs the filter again with the new id. The country selection is
            // then reset because the selected country may now be hidden.
            this.idFiltroContinenete = idContinente;
            if (this.Paises != null && this.Paises.View != null)
                this.Paises.View.Refresh();
            this.SeleccionarPais(null);
        }

        /// <summary>
        /// Sets the pais (Pais) selected
        /// </summary>
        public void SeleccionarPais(Pais pais)
        {
            if (this.Paises == null || this.Paises.View == null)
                return;
            // Iterates the filtered view, so countries hidden by the filter keep their flags
            // unchanged.
            foreach (Pais item in Paises.View)
            {
                item.IsSelected = (item == pais);

                int indiceRegion = 0;
                foreach (Region region in item.Regiones)
                {
                    // Every visible country gets its first region selected, so picking a country
                    // always gives a default region. For example, regions A, B and C leave only A
                    // selected.
                    region.IsSelected = (indiceRegion == 0);
                    indiceRegion++;
                }
            }
        }

        /// <summary>
        /// Sets the region (Region) selected
        /// </summary>
        /// <param name="region">Region</param>
        public void SeleccionarRegion(Region region)
        {
            if (this.Paises == null || this.Paises.View == null)
                return;
            // Only regions of visible countries are updated. Country flags are left as they are.
            foreach (Pais pais in Paises.View)
            {
                foreach (Region x in pais.Regiones)
                {
                    x.IsSelected = (x == region);
                }
            }
        }
        
        /// <summary>
        /// Get the Pais selected
        /// </summary>
        /// <returns>Item selected o null if not found</returns>
        public Pais GetPaisSeleccionado()
        {
            if (this.Paises != null && this.Paises.View != null)
            {
                // Returns the first visible country flagged as selected.
                foreach (Pais pais in Paises.View)
                {
                    if (pais.IsSelected)
                        return pais;
                }
            }
            return null;
        }

        /// <summary>
        /// Get Region selected
        /// </summary>
        /// <returns>Region selected o null if not found</returns>
        public Region GetRegionSeleccionada()
        {
            Pais pais = this.GetPaisSeleccionado();
            if (pais != null)
            {
                // Returns the first selected region of the selected country, or null if it has
                // none.
                foreach (Region region in pais.Regiones)
                {
                    if (region.IsSelected)
                        return region;
                }
            }
            return null;
        }

        /// <summary>
        /// Filtra los elementos por continente
        /// </summary>
        void Paises_Filter(object sender, FilterEventArgs e)
        {
            Pais p = e.Item as Pais;
            if (p != null)
            {
                // Items that are not a Pais keep the default Accepted value.
                e.Accepted = (this.idFiltroContinenete == -1 || this.idFiltroContinenete == p.Zona);
            }
        }

        /// <summary>
        /// Handle an exception
        /// </summary>
        /// <param name="ex">Exception</param>
        private void HandleException(Exception ex)
        {
            IViewManager viewManager = Container.Instance.Get<IViewManager>();
            string msj = "";
            if (ex is System.IO.FileNotFoundException)
            {
                msj = DRADEVO.Recursos.Strings.Get("sFicherosConfiguracionRegionalNoEncontrados");
            }
            else {
                msj = ex.Message;
            }
            viewManager.ShowMessageBox(MessageType.Error, msj);
        }


        #endregion
    }
}
