using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Ficha de la terminal: la carga, la guarda y cambia sus valores por defecto.
    /// </summary>
    public class ModelFichaTerminal : ModelTerminal, IModelFichaTerminal
    {
        private Terminal terminal;

        public Terminal Terminal
        {
            get { return terminal; }
            set
            {
                terminal = value;
                SendPropertyChanged("Terminal");
            }
        }

        private IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public void New(string name)
        {
            Terminal nueva = new Terminal();
            nueva.NombreTerminal = name;
            nueva.IsNew = true;
            Terminal = nueva;
        }

        public void Load()
        {
            Terminal = GetTerminal();
        }

        public bool LoadCurrent()
        {
            Load();
            return Terminal != null;
        }

        public void Save()
        {
            if (Terminal != null)
                SetTerminal(Terminal);
        }

        public void ChangeTipoVenta(TipoVenta tipoVenta)
        {
            if (Terminal != null && tipoVenta != null && Terminal.IdTipoVenta != tipoVenta.IdTipoVenta)
            {
                Terminal.IdTipoVenta = tipoVenta.IdTipoVenta;
                Terminal.IsModified = true;
                Save();
            }
        }

        /// <summary>
        /// La terminal no guarda vendedor por defecto: no hay nada que cambiar.
        /// </summary>
        public void ChangeVendedorDefecto(Usuario usuario)
        {
        }

        /// <summary>
        /// La terminal no guarda medio de pago por defecto: no hay nada que cambiar.
        /// </summary>
        public void ChangeMedioPagoDefecto(MedioPago medioPago)
        {
        }

        public void ChangeMostrador(Seccion seccion)
        {
            if (Terminal != null && seccion != null)
            {
                Terminal.IdSeccion = seccion.IdSeccion;
                Terminal.DescripcionMostrador = seccion.Nombre;
                Terminal.IsModified = true;
            }
        }

        /// <summary>
        /// Guarda la terminal con el nuevo nombre; false si no se ha podido guardar.
        /// </summary>
        public bool ChangeTerminalName(string newTerminalName)
        {
            if (Terminal == null)
                return false;
            try
            {
                Terminal.NombreTerminal = newTerminalName;
                Terminal.IsModified = true;
                Save();
                return true;
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return false;
            }
        }
    }
}
