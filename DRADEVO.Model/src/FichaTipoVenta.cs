/*
 * Keeps the sales type being edited on a sales-type form and lets the user move between sales
 * types. ChangeCurrent saves pending edits on the old one before switching, then fills in the
 * family, label and ticket-template descriptions from their data services. That happens only once
 * per TipoVenta object, because AreDescripcionesLoaded is set afterwards. Subscribers learn of the
 * switch through OnCurrentChanged, which is raised last.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class FichaTipoVenta : NotifyPropertyClass, IFichaTipoVenta
    {
        #region Campos

        private TipoVenta current;

        #endregion


        #region Propiedades

        public TipoVenta Current
        {
            get
            {
                return current;
            }
            // Besides notifying Current, the setter makes the newly assigned TipoVenta raise
            // TipoSeleccionVendedor again, so bindings on that property refresh for the new
            // object.
            set
            {
                current = value;
                SendPropertyChanged("Current");
                current.ReSendPropertyChanged("TipoSeleccionVendedor");
            }
        }

        #endregion


        #region Metodos

        public void Save()
        {
            // Nothing is written when no sales type is set or it has no changes; after a save
            // ClearState resets the modified state so a repeated Save does not write it again.
            if ((Current != null) && Current.IsModified)
            {
                IDataServiceTipoVenta dataServiceTipoVenta = Container.Instance.Get<IDataServiceTipoVenta>();
                dataServiceTipoVenta.SaveTipoVenta(Current);
                Current.ClearState();
            }
        }

        public string GetDescripcionFamilia(int idFamilia)
        {
            // An id of 0 means no family, so it returns null without asking the article service;
            // an unknown id also gives null.
            if(idFamilia==0)
            {
                return null;
            }

            IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
            Familia familia = dataServiceArticulo.GetFamiliaById(idFamilia);
            if(familia!=null)
            {
                return familia.Descripcion;
            }

            return null;
        }

        public string GetDescripcionEtiqueta(int idEtiqueta)
        {
            IDataServiceEtiqueta etiquetaService = Container.Instance.Get<IDataServiceEtiqueta>();

            return etiquetaService.GetDescripcionPlantillaEtiqueta(idEtiqueta, ControlConexion.Instance.IsOnLine);                        
        }

        public string GetDescripcionPlantillaTiquet(int idPlantilla)
        {
            IDataServicePlantillasTiquet plantillaService = Container.Instance.Get<IDataServicePlantillasTiquet>();
            
            return plantillaService.GetDescripcionPlantilla(idPlantilla);
        }

        public void ChangeCurrent(TipoVenta newCurrent)
        {
            // Pending edits on the outgoing sales type are saved before it is replaced, so
            // switching never drops them.
            if(current!=null)
                Save();

            Current = newCurrent;
            // Descriptions are looked up only the first time a given TipoVenta becomes current.
            if (!current.AreDescripcionesLoaded)
                LoadDescripciones();

            OnCurrentChanged?.Invoke(this, new System.EventArgs());
        }
        #endregion

        private void LoadDescripciones()
        {
            // The family description is filled only for IdTipoVenta 7, and only if it is still
            // empty and a default family id is set.
            if (current.IdTipoVenta == 7 && string.IsNullOrEmpty(current.DescripcionFamilia) && current.IdFamiliaPorDefecto != 0)
                current.DescripcionFamilia = GetDescripcionFamilia(current.IdFamiliaPorDefecto);

            // A format id of 0 means none is set, so that description is left as it is.
            if (current.Venta_FormatoEtiqueta != 0)
                current.DescripcionEtiquetaVenta = GetDescripcionEtiqueta(current.Venta_FormatoEtiqueta);

            if (current.Total_FormatoEtiqueta != 0)
                current.DescripcionEtiquetaTotal = GetDescripcionEtiqueta(current.Total_FormatoEtiqueta);

            if (current.Total_FormatoTiquet != 0)
                current.DescripcionTiquetTotal = GetDescripcionPlantillaTiquet(current.Total_FormatoTiquet);

            Current.AreDescripcionesLoaded = true;
        }

        #region Eventos
        public event System.EventHandler OnCurrentChanged;

        #endregion
    }
}
