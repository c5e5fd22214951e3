/*
 * Groups the article sources, the two article searches and the article info model behind one
 * object. Each property creates its instance on first read and returns that same instance
 * afterwards, so every caller of one ModelArticulo shares it.
 */
namespace DRADEVO.Model
{
    public class ModelArticulo : IModelArticulo
    {
        private ISourceFamilia sourceFamilia;

        public ISourceFamilia SourceFamilia
        {
            get
            {
                // Stays null until the first read, so no instance is created for a source that is
                // never used.
                if (this.sourceFamilia == null)
                {
                    this.sourceFamilia = new SourceFamilia();
                }

                return this.sourceFamilia;
            }
        }

        private ISourceArticuloVenta sourceArticulo;
        
        public ISourceArticuloVenta SourceArticulo
        {
            get
            {
                if (this.sourceArticulo == null)
                {
                    this.sourceArticulo = new SourceArticuloVenta();
                }

                return this.sourceArticulo;
            }
        }
        private ISourceSeccion sourceSeccion;
        
        public ISourceSeccion SourceSeccion
        {
            get
            {
                if (this.sourceSeccion == null)
                {
                    this.sourceSeccion = new SourceSeccion();
                }

                return this.sourceSeccion;
            }
        }
        private ISourceFavorito sourceFavorito;
        
        public ISourceFavorito SourceFavorito
        {
            get
            {
                if (this.sourceFavorito == null)
                {
                    this.sourceFavorito = new SourceFavorito();
                }

                return this.sourceFavorito;
            }
        }
        private IBusquedaArticuloPorReferencia busquedaArticuloPorReferencia;
        
        public IBusquedaArticuloPorReferencia BusquedaArticuloPorReferencia
        {
            get
            {
                if (this.busquedaArticuloPorReferencia == null)
                {
                    // Built on the first read, so its Dispatcher comes from the thread doing that
                    // read and all its events are raised there. Because every caller shares this
                    // instance, a new search through it cancels any earlier one.
                    this.busquedaArticuloPorReferencia = new BusquedaArticuloPorReferencia();
                }

                return this.busquedaArticuloPorReferencia;
            }
        }
        private IBusquedaArticuloPorDescripcion busquedaArticuloPorDescripcion;
        
        public IBusquedaArticuloPorDescripcion BusquedaArticuloPorDescripcion
        {
            get
            {
                if (this.busquedaArticuloPorDescripcion == null)
                {
                    this.busquedaArticuloPorDescripcion = new BusquedaArticuloPorDescripcion();
                }

                return this.busquedaArticuloPorDescripcion;
            }
        }
        private IModelInfoArticulo infoArticulo;
        
        public IModelInfoArticulo InfoArticulo
        {
            get
            {
                if (this.infoArticulo == null)
                {
                    this.infoArticulo = new ModelInfoArticulo();
                }

                return this.infoArticulo;
            }
        }
    }
}
