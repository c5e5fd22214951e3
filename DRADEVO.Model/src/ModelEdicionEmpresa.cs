using System;
using System.Windows;

using DRADEVO.Base;
using DRADEVO.Entities;


namespace DRADEVO.Model
{
    /// <summary>
    /// Edits the single company record and its logo; every logo change is saved at once.
    /// </summary>
    public class ModelEdicionEmpresa : NotifyPropertyClass, IModelEdicionEmpresa
    {
        #region Miembros

        private Empresa current;

        #endregion Miembros

        #region Propiedades

        /// <summary>
        /// Obtiene la empresa que se está editando.
        /// </summary>
        public Empresa Current
        {
            get { return this.current; }
            private set
            {
                if (this.current != value)
                {
                    this.current = value;
                    this.SendPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// Devuelve una instancia del servicio que gestiona la visualización de las vistas dentro de la aplicación a través del contenedor.
        /// </summary>
        public IViewManager ViewManager
        {
            // Both properties resolve from the container on every access and are never cached.
            get { return Container.Instance.Get<IViewManager>(); }
        }

        /// <summary>
        /// Obtiene la instancia del <see cref="IDataServiceEmpresa"/> para acceso a los datos.
        /// </summary>
        public IDataServiceEmpresa Service
        {
            get { return Container.Instance.Get<IDataServiceEmpresa>(); }
        }
        #endregion Propiedades

        #region IModelEdicionEmpresa

        /// <summary>
        /// Carga la empresa.
        /// </summary>
        public void Inicializar()
        {
            try
            {
                // If no company exists yet, a new one with IdEmpresa 1 is created and marked new,
                // so the first save inserts it.
                this.Current = this.Service.GetEmpresa();
                if (this.Current == null)
                {
                    // se crea una nueva empresa
                    this.Current = new Empresa() { IdEmpresa = 1, IsNew = true };
                }
            }
            catch (Exception ex)
            {
                // A load error leaves Current unchanged, possibly null, and the other methods then
                // do nothing.
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Guarda la empresa.
        /// </summary>
        public void Guardar()
        {
            if (this.Current != null)
            {
                if (this.Current.IsNew || this.Current.IsModified)
                {
                    try
                    {
                        this.Service.SaveEmpresa(this.Current);

                        // State is cleared only once the save succeeds.
                        this.Current.ClearState();
                    }
                    catch (Exception ex)
                    {
                        this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Asignar el logo de la empresa a partir de un archivo con una imagen.
        /// </summary>
        /// <param name="fullPath">Nombre y ruta del archivo a abrir para obtener la imagen.</param>
        public void AsignarLogo(string fullPath)
        {
            if (this.Current == null || string.IsNullOrEmpty(fullPath))
            {
                return;
            }
            try
            {
                // The logo is reduced to fit 280 × 270 and stored as JPEG.
                Size maximoTamaño = new Size(280, 270);
                this.current.Logo = HelperImagen.ReducirImagen(fullPath, maximoTamaño, TipoImagen.JPEG);
            }
            catch
            {
            }
            finally
            {
                // Saves even when the logo did not change; Guardar itself skips the call when
                // nothing is new or modified.
                this.Guardar();
            }
        }

        /// <summary>
        /// Quita el logo de la empresa.
        /// </summary>
        public void QuitarLogo()
        {
            if (this.Current != null)
            {
                this.Current.Logo = null;
                this.Guardar();
            }
        }

        #endregion IModelEdicionEmpresa
    }
}
