/*
 * Holds the view state for label editing. It has a label model that is created on first use and
 * five visibility or mode flags: keyboard, barcode search, available-fields search, directory
 * selection and full screen. Each flag raises a change notification under its own name when set.
 * The toolbar and the label region are assigned from outside. The empty constructor leaves them
 * null until a caller sets them.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    public class ControllerEtiqueta : NotifyPropertyClass, IControllerEtiqueta
    {
        private IModelEtiqueta modelEtiqueta;
        /// <summary>
        /// The first read creates the model, and later reads return that same instance. With no
        /// setter, callers cannot replace it.
        /// </summary>
        public IModelEtiqueta ModelEtiqueta
        {
            get
            {
                if (modelEtiqueta == null)
                    modelEtiqueta = new ModelEtiqueta();
                return modelEtiqueta;
            }
        }

        #region Atributos

        private bool isTecladoVisible;
        public bool IsTecladoVisible
        {
            get { return isTecladoVisible; }

            // The notification is sent on every assignment, even when the value does not change.
            set
            {
                isTecladoVisible = value;
                // The string must match the property name exactly, or bindings on IsTecladoVisible
                // will not refresh.
                SendPropertyChanged("IsTecladoVisible");
            }
        }

        private bool isRegionBusquedaCodigoBarrasVisible;
        public bool IsRegionBusquedaCodigoBarrasVisible
        {
            get { return isRegionBusquedaCodigoBarrasVisible; }

            set
            {
                isRegionBusquedaCodigoBarrasVisible = value;
                SendPropertyChanged("IsRegionBusquedaCodigoBarrasVisible");
            }
        }

        private bool isRegionBusquedaCamposDisponiblesVisible;
        public bool IsRegionBusquedaCamposDisponiblesVisible
        {
            get { return isRegionBusquedaCamposDisponiblesVisible; }

            set
            {
                isRegionBusquedaCamposDisponiblesVisible = value;
                SendPropertyChanged("IsRegionBusquedaCamposDisponiblesVisible");
            }
        }

        private bool isRegionSeleccionDirectorioVisible;
        public bool IsRegionSeleccionDirectorioVisible
        {
            get { return isRegionSeleccionDirectorioVisible; }

            set
            {
                isRegionSeleccionDirectorioVisible = value;
                SendPropertyChanged("IsRegionSeleccionDirectorioVisible");
            }
        }

        private bool isPantallaCompleta;
        public bool IsPantallaCompleta
        {
            get { return isPantallaCompleta; }

            set
            {
                isPantallaCompleta = value;
                SendPropertyChanged("IsPantallaCompleta");
            }
        }

        /// <summary>
        /// An auto-property with no notification, so bindings on it do not update when it is
        /// reassigned.
        /// </summary>
        public ToolBarFicha ToolBarEdicionEtiquetas { get; set; }

        private RegionEtiquetas regionEtiquetas;
        /// <summary>
        /// A plain field-backed property; unlike the flags above, setting it raises no change
        /// notification.
        /// </summary>
        public RegionEtiquetas RegionEtiquetas
        {
            set
            {
                regionEtiquetas = value;
            }
            get
            {
                return regionEtiquetas;
            }
        }
        #endregion Atributos

        #region Constructores

        public ControllerEtiqueta()
        {

        }

        #endregion Constructores


    }
}
