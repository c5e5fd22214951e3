/*
 * Gives access to sales types (TipoVenta) through a lazily created Source and Ficha, and through
 * lookups that resolve IDataServiceTipoVenta from the container on every call. Initialize loads
 * Source and, when the terminal has a sales type, makes it current in both Source and Ficha. Free
 * clears Source and drops both references, so the next access builds new instances.
 */
namespace DRADEVO.Model
{
    public class ModelTipoVenta : IModelTipoVenta
    {
        #region Metodos GET TipoVenta

        /// <summary>
        /// Source is loaded before the terminal's sales type is read from it; when none is found,
        /// Current and Ficha keep their previous state.
        /// </summary>
        public void Initialize()
        {
            Source.Load();

            var tipoVentaTerminal = Source.GetTipoVentaTerminal();
            if (tipoVentaTerminal != null)
            {
                Source.Current = tipoVentaTerminal;

                Ficha.ChangeCurrent(tipoVentaTerminal);
            }
        }

        /// <summary>
        /// Nulling both fields makes the next read of Source or Ficha go through the lazy getters
        /// and create a new instance.
        /// </summary>
        public void Free()
        {
            if (sourceTipoVenta != null)
                sourceTipoVenta.Clear();

            sourceTipoVenta = null;
            fichaTipoVenta = null;
        }

        #endregion

        #region Source y Ficha

        private ISourceTipoVenta sourceTipoVenta;
        public ISourceTipoVenta Source
        {
            get
            {
                // Created on first access and reused until Free sets the field back to null.
                if(sourceTipoVenta==null)
                {
                    sourceTipoVenta=new SourceTipoVenta();
                }
                return sourceTipoVenta;
            }
        }

        private IFichaTipoVenta fichaTipoVenta;
        public IFichaTipoVenta Ficha
        {
            get
            {
                if(fichaTipoVenta==null)
                {
                    fichaTipoVenta=new FichaTipoVenta();
                }
                return fichaTipoVenta;
            }
        }

        #endregion


        #region Servicios

        /// <summary>
        /// Devuelve la colección completa de Formatos de Venta
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IList<DRADEVO.Entities.TipoVenta> GetAllTiposVenta()
        {
            DRADEVO.Base.IDataServiceTipoVenta service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceTipoVenta>();

            return service.GetTiposVenta();
        }

        /// <summary>
        /// Devuelve un Tipo de Venta 
        /// </summary>
        /// <param name="idTipoVenta">ID del Tipo de venta</param>
        /// <returns>Si no lo encuentra devuelve el TipoVenta con IdTipoVenta = 1 (Tipo de Venta Defecto)</returns>
        public DRADEVO.Entities.TipoVenta GetTipoVenta(int idTipoVenta)
        {
            DRADEVO.Base.IDataServiceTipoVenta service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceTipoVenta>();
            DRADEVO.Entities.TipoVenta tipoVenta = service.GetTipoVenta(idTipoVenta);
            // A missing id never yields null: the caller gets a new object with IdTipoVenta 1,
            // ZoomArticulos 2 and PosicionDisplay 0, so GetTipoVenta(99) with no stored row
            // returns that default.
            if (tipoVenta == null)
            {
                tipoVenta = new DRADEVO.Entities.TipoVenta();
                tipoVenta.IdTipoVenta = 1;
                tipoVenta.ZoomArticulos = 2;        //por defecto para que se vean los 4 productos
                tipoVenta.PosicionDisplay = 0;
            }
            return tipoVenta;
        }

        public DRADEVO.Entities.TipoVenta GetTipoVentaCurrentTerminal()
        {
            DRADEVO.Base.IDataServiceTipoVenta service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceTipoVenta>();
            DRADEVO.Entities.TipoVenta tipoVenta = service.GetTipoVentaTerminal();
            // With no sales type for the terminal, the stored entry with id 1 is read instead;
            // unlike GetTipoVenta, no object is built here, so null comes back if that lookup also
            // finds nothing.
            if (tipoVenta == null)
            {
                tipoVenta = service.GetTipoVenta(1);
            }
            return tipoVenta;
        }

        #endregion
    }
}
