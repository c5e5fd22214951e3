/*
 * Builds the seller menu as a list of commands. Initialize clears the list, stores the user and
 * adds commands in a fixed order, where the hold-sale and subtotal entries appear only when a sale
 * on hold has lines. AddComando maps each id constant to a localized caption and an image key.
 * CurrentUsuario raises PropertyChanged, while the other properties are plain auto-properties
 * without notification.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Recursos;
using System.ComponentModel;

namespace DRADEVO.Modules.Venta
{
	public class ComandosMenuVendedor : ListaComandos, INotifyPropertyChanged
    {
        #region Constantes
        /// <summary>
        /// The AddComando switch keys on these ids, so an id with no case adds nothing to the list.
        /// </summary>
        public const int CMD_VENTAESPERA = 10;
        public const int CMD_TOTAL = 20;
        public const int CMD_SUBTOTAL = 30;
        public const int CMD_CONSULTAS = 40;
        public const int CMD_CAJA = 50;
        public const int CMD_COMPRA = 60;
        public const int CMD_MODOBALANZA = 70;
        public const int CMD_CONFIGURACION = 80;
        public const int CMD_ESTADISTICA = 90;
        public const int CMD_PANTALLA = 100;
        #endregion

        #region Variables
        private Usuario currentUsuario;
        #endregion

        #region Propiedades
        public Usuario CurrentUsuario
        {
            get { return this.currentUsuario; }
            // The setter raises PropertyChanged on every assignment, even when the same user is
            // assigned again.
            set
            {
                this.currentUsuario = value;
                this.SendPropertyChanged("CurrentUsuario");
            }
        }

        public Comando CurrentComando { get; set; }


        public bool IsDesbloqueado { get; set; }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Each case builds the caption from Strings.Get with a resource key. An id that matches no
        /// case leaves the list unchanged.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_VENTAESPERA:
                    this.Add(new Comando(id, Strings.Get("sVenta"), "Img_BotUsuarioVerVenta"));                    
                    break;
                case CMD_TOTAL:
                    this.Add(new Comando(id, Strings.Get("sTotal"), "Img_BotUsuarioTotal"));
                    break;
                case CMD_SUBTOTAL:
                	this.Add(new Comando(id, Strings.Get("sSubTotal"), "Img_BotUsuarioSubTotal"));
					break;
                case CMD_CONSULTAS:
                    this.Add(new Comando(id, Strings.Get("sConsulta"), "Img_BotUsuarioConsulta"));
                    break;
                case CMD_CAJA:
                    this.Add(new Comando(id, Strings.Get("sCaja"), "Img_BotUsuarioCaja"));
                    break;
                case CMD_COMPRA:
                    this.Add(new Comando(id, Strings.Get("sCompra"), "Img_BotUsuarioCompra"));
                    break;
                case CMD_MODOBALANZA:
                    this.Add(new Comando(id, Strings.Get("sModoBalanza"), "Img_BotUsuarioModoBalanza"));
                	break;
                case CMD_PANTALLA:
                	this.Add(new Comando(id, Strings.Get("sPantalla"), "Img_BotUsuarioTara"));
                	break;
                case CMD_CONFIGURACION:
                    this.Add(new Comando(id, Strings.Get("sConfiguracion"), "Img_BotUsuarioConfiguracion"));
                    break;
				case CMD_ESTADISTICA:
					this.Add(new Comando(id, Strings.Get("sEstadistica"), "Img_BotUsuarioEstadistica"));
					break;
            }
        }
        #endregion

        #region Métodos Públicos
        /// <summary>
        /// The order of the calls is the order of the menu. With ventaEnEsperaConLineas true the
        /// list holds 8 commands: Venta, SubTotal, Consultas, Caja, Compra, Pantalla, Configuracion
        /// and Estadistica. With false it holds the last 6.
        /// </summary>
        public void Initialize(Usuario usuario, bool ventaEnEsperaConLineas)
        {
            // Clearing first makes each call rebuild the menu instead of appending duplicates to
            // the previous one.
            this.Clear();

            // The property is assigned rather than the field, so bound listeners hear of the user
            // change.
            this.CurrentUsuario = usuario;

            //
            if (ventaEnEsperaConLineas)
                AddComando(CMD_VENTAESPERA);
            if (ventaEnEsperaConLineas)
                AddComando(CMD_SUBTOTAL);
            AddComando(CMD_CONSULTAS);
            AddComando(CMD_CAJA);
            AddComando(CMD_COMPRA);
            AddComando(CMD_PANTALLA);
            AddComando(CMD_CONFIGURACION);
            AddComando(CMD_ESTADISTICA);
        }
        #endregion

        #region Eventos INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SendPropertyChanged(string propertyName)
        {
            // When no handler is subscribed, the notification is skipped.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
