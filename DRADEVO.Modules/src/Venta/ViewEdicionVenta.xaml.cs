/*
 * Sales-edit view that shows one frame at a time in its Host control: subtotal, total, electronic
 * payment, item search, tariff, client search and edit, currency, and traceability file list and
 * edit. Each frame property builds its frame on first access and attaches its handlers. The
 * handlers push results into the model reached through Controller, which is read from DataContext,
 * and then switch Host to the next frame or ask the controller for its main view. Two fields carry
 * state between handlers. tipoFichaTrazabilidad remembers the file type last listed.
 * isEdicionNuevoCliente tells the client editor's close handler whether the edited client should
 * be assigned to the sale.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Utils;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Venta
{
	public partial class ViewEdicionVenta : UserControl, IViewEdicionVenta
	{
		#region Campos

		private FrameSubTotal frameSubTotal = null;
		private FrameTotal frameTotal = null;
		private FrameConsultaFichasTrazabilidad frameConsultaFichasTrazabilidad = null;
        private FrameFichaTrazabilidad frameFichaTrazabilidad = null;
		private FrameCobroElectronico frameCobroElectronico = null;
		private IRegionBusquedaTarifa frameSeleccionTarifa = null;
		private IRegionBusquedaArticulo frameBusquedaArticulo = null;
		private IRegionBusquedaCliente frameBusquedaCliente = null;
		private IRegionEdicionCliente frameEdicionCliente = null;
		private IRegionBusquedaMoneda frameBusquedaMoneda = null;
		/// <summary>
		/// Assigned only in ShowFrameSeleccionFichaTrazabilidad. It is read when the list asks for
		/// a new file and when the file editor closes, so the list can be reopened with the same
		/// type.
		/// </summary>
		private TipoFichaTrazabilidad tipoFichaTrazabilidad;
        /// <summary>
        /// Set when the client handed to the editor is new, and read by the editor's close handler
        /// to assign that client to the document. It is reset after every close.
        /// </summary>
        private bool isEdicionNuevoCliente = false;

		#endregion

		#region Constructors

		public ViewEdicionVenta()
		{
			InitializeComponent();
		}
		
		#endregion

		#region IFrameBusqueda

		/// <summary>
		/// Yields null when DataContext is not an IControllerVenta, and the handlers below
		/// dereference it without checking, so DataContext must be set before any frame raises
		/// events.
		/// </summary>
		public IControllerVenta Controller
		{
            get { return this.DataContext as IControllerVenta; } 
		}

		public IRegionBusquedaTarifa FrameSeleccionTarifa
		{
			get
			{
				if (frameSeleccionTarifa == null)
				{
					frameSeleccionTarifa = new RegionBusquedaTarifa();
					frameSeleccionTarifa.OnTarifaSeleccionada += frameSeleccionTarifa_OnTarifaSeleccionada;
					frameSeleccionTarifa.OnClosed += frameSeleccionTarifa_OnClosed;
				}
				return frameSeleccionTarifa;
			}
		}

		void frameSeleccionTarifa_OnClosed(object sender, EventArgs e)
		{
			ShowFrameSubTotal();
		}

		void frameSeleccionTarifa_OnTarifaSeleccionada(object sender, TarifaSeleccionadaEventArgs e)
		{
            // The tariff is applied to the document model and then the view returns to the
            // subtotal frame, which also re-runs its command setup.
            Controller.ModelVenta.ModelDocumento.CambiarTarifa(e.Tarifa);
			ShowFrameSubTotal();
		}

		public IRegionBusquedaMoneda FrameBusquedaMoneda
		{
			get
			{
				if (frameBusquedaMoneda == null)
				{
                    frameBusquedaMoneda = new RegionBusquedaMoneda();
					frameBusquedaMoneda.CanCreateMoneda = false;
					frameBusquedaMoneda.OnMonedaSeleccionada += frameBusquedaMoneda_OnMonedaSeleccionada;
					frameBusquedaMoneda.OnClosed += frameBusquedaMoneda_OnClosed;
				}
				return frameBusquedaMoneda;
			}
		}

		void frameBusquedaMoneda_OnMonedaSeleccionada(object sender, MonedaSeleccionadaEventArgs e)
		{
            // Only the currency of the current payment method changes, and then the view returns
            // to the total frame.
            Controller.ModelVenta.ModelDocumento.ModelCobro.CambiarMonedaCurrentMedioPago(e.Moneda);
			ShowFrameTotal();
		}

		void frameBusquedaMoneda_OnClosed(object sender, EventArgs e)
		{
			ShowFrameTotal();
		}

		public IRegionBusquedaArticulo FrameBusquedaArticulo
		{
			get
			{
				if (frameBusquedaArticulo == null)
				{
					frameBusquedaArticulo = new RegionBusquedaArticulo();
                    frameBusquedaArticulo.OnArticuloSeleccionado += frameBusquedaArticulo_OnArticuloSeleccionado;
                    frameBusquedaArticulo.OnClosed += frameBusquedaArticulo_OnClosed;
				}
				return frameBusquedaArticulo;
			}
		}

		void frameBusquedaArticulo_OnClosed(object sender, EventArgs e)
		{
			// Closing clears the search before leaving. A selection leaves the search untouched
			// and switches views before passing the item id to the model.
			FrameBusquedaArticulo.Clear();
			Controller.ShowViewPrincipal();
		}
		
		void frameBusquedaArticulo_OnArticuloSeleccionado(object sender, ArticuloSeleccionadoEventArgs e)
		{
			Controller.ShowViewPrincipal();
            Controller.ModelVenta.ArticuloSeleccionado(e.IdArticulo);
		}

        public IRegionBusquedaCliente FrameSeleccionCliente
        {
			get
			{
				if (frameBusquedaCliente == null)
				{
					frameBusquedaCliente = new RegionBusquedaCliente();
                    frameBusquedaCliente.IsOpcionEditarClienteEnabled = true;
					frameBusquedaCliente.OnClosed += frameBusquedaCliente_OnClosed;
					frameBusquedaCliente.OnClienteSeleccionado += frameBusquedaCliente_OnClienteSeleccionado;
				}
				return frameBusquedaCliente;
			}
        }

        /// <summary>
        /// The close handler has three outcomes. A null or deleted result reinitializes the search
        /// and shows it. A saved new client discards the search frame, is assigned to the document
        /// and leads to the subtotal. A saved existing client is refreshed inside the search, and
        /// the search is shown again.
        /// </summary>
        IRegionEdicionCliente FrameEdicionCliente
        {
            get
            {
                if (frameEdicionCliente == null)
                {
                    frameEdicionCliente = new RegionEdicionCliente();
                    frameEdicionCliente.OnClosed += (sender, e) =>
                        {
                            Cliente cliente = e.Result as Cliente;                            
                            if (cliente == null || cliente.IsDeleted)
                            {
                                FrameSeleccionCliente.Reinicializar();
                                Host.Content = FrameSeleccionCliente;
                            }
                            else if (isEdicionNuevoCliente)
                            {
                                // Nulling the field makes the next FrameSeleccionCliente access
                                // build a fresh search frame.
                                frameBusquedaCliente = null;
                                AsignarClienteVentaEdicion(cliente);
                                ShowFrameSubTotal();
                            }
                            else
                            {
                                FrameSeleccionCliente.RefreshCliente(cliente);
                                Host.Content = FrameSeleccionCliente;
                            }

                            isEdicionNuevoCliente = false;
                        };
                }
                return frameEdicionCliente;
            }
        }
       
        /// <summary>
        /// Only an existing client chosen without the edit option is assigned directly. For
        /// example, an existing client with the edit option set opens the editor with the flag
        /// false, so its close refreshes the search instead of assigning the client.
        /// </summary>
        void frameBusquedaCliente_OnClienteSeleccionado(object sender, ClienteSeleccionadoEventArgs e)
        {
            if (!e.Cliente.IsNew && !e.IsOpcionEdicionSeleccionada)
            {
                isEdicionNuevoCliente = false;
                frameBusquedaCliente = null;
                AsignarClienteVentaEdicion(e.Cliente);
                ShowFrameSubTotal();
            }
            else
            {
                isEdicionNuevoCliente = e.Cliente.IsNew;
                // Host shows the editor before Inicializar loads the client into it.
                this.Host.Content = FrameEdicionCliente;
                FrameEdicionCliente.Inicializar(e.Cliente);
            }
        }

        void frameBusquedaCliente_OnClosed(object sender, EventArgs e)
        {
            ShowFrameSubTotal();
        }

        /// <summary>
        /// Does nothing when the client is null or the document is null. Otherwise it sets both the
        /// id and the entity, then saves the document.
        /// </summary>
        void AsignarClienteVentaEdicion(Cliente cliente)
        {
            if (cliente != null && Controller.ModelVenta.ModelDocumento.Documento != null)
            {
                Controller.ModelVenta.ModelDocumento.Documento.IdContacto = cliente.IdCliente;
                Controller.ModelVenta.ModelDocumento.Documento.Contacto = cliente;
                Controller.ModelVenta.ModelDocumento.GuardarDocumento();
            }
        }
		#endregion

		#region FrameSubTotal

		public FrameSubTotal FrameSubTotal
		{
			get
			{
				if (frameSubTotal == null)
				{
					frameSubTotal = new FrameSubTotal();
					frameSubTotal.OnSeleccionTarifa += (sender, e) =>
						{
							ShowFrameSeleccionTarifa();
						};
					frameSubTotal.OnSeleccionCliente += (sender, e) =>
						{
							ShowFrameSeleccionCliente();
						};
					frameSubTotal.OnTotal += frameSubTotal_OnTotal;
					
				}
				return frameSubTotal;
			}
		}

		
		void frameSubTotal_OnTotal(object sender, EventArgs e)
		{
			// Goes through the controller instead of calling ShowFrameTotal on this view directly.
			Controller.ShowFrameTotal();
		}
		#endregion

		#region FrameTotal

		public FrameTotal FrameTotal
		{
			get
			{
				if (frameTotal == null)
				{
					frameTotal = new FrameTotal();
					frameTotal.ListBoxMediosPagoDocumento.OnSeleccionMoneda += ListBoxMediosPagoDocumento_OnSeleccionMoneda;
				}
				return frameTotal;
			}
		}

		void ListBoxMediosPagoDocumento_OnSeleccionMoneda(object sender, EventArgs e)
		{
			ShowFrameSeleccionMoneda();
		}
		#endregion

		#region FrameCobroElectronico

		public FrameCobroElectronico FrameCobroElectronico
		{
			get
			{
				if (frameCobroElectronico == null)
				{
					frameCobroElectronico = new FrameCobroElectronico();
				}
				return frameCobroElectronico;
			}
		}

		#endregion

		#region FrameFichasTrazabilidad

		public FrameConsultaFichasTrazabilidad FrameConsultaFichasTrazabilidad
		{
			get
			{
				if (frameConsultaFichasTrazabilidad == null)
				{
					frameConsultaFichasTrazabilidad = new FrameConsultaFichasTrazabilidad();
					frameConsultaFichasTrazabilidad.OnClosed += frameFichasTrazabilidad_OnClosed;
				}
				return frameConsultaFichasTrazabilidad;
			}
		}

        void frameFichasTrazabilidad_OnClosed(object sender, ConsultaFichasTrazabilidadClosedEventArgs e)
		{
			// Salir passes the selected file to the model and returns to the main view. Editar
			// opens the editor on that file, and Nuevo opens it for a new file of the remembered
			// type. Any other action does nothing.
			switch (e.Action)
			{

				case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Salir:
                    Controller.ModelVenta.FichaTrazabilidadSeleccionada(e.FichaTrazabilidadSeleccionada);
					Controller.ShowViewPrincipal();
					break;
				case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Editar:
					FrameFichaTrazabilidad.Initialize(e.FichaTrazabilidadSeleccionada);
					this.Host.Content = FrameFichaTrazabilidad;
					break;
				case ConsultaFichasTrazabilidadClosedEventArgs.ActionType.Nuevo:
					FrameFichaTrazabilidad.Initialize(tipoFichaTrazabilidad.IdTipoFicha);
					this.Host.Content = FrameFichaTrazabilidad;
					break;
			}
		}
		#endregion

        #region FrameFichaTrazabilidad

        public FrameFichaTrazabilidad FrameFichaTrazabilidad
        {
            get
            {
                if (frameFichaTrazabilidad == null)
                {
                    frameFichaTrazabilidad = new FrameFichaTrazabilidad();
                    frameFichaTrazabilidad.OnClosed += frameFichaTrazabilidad_OnClosed;
                }
                return frameFichaTrazabilidad;
            }
        }

        void frameFichaTrazabilidad_OnClosed(object sender, ClosedEventArgs e)
		{
			// Reopening the list reinitializes it with the type remembered when it was first
			// shown.
			ShowFrameSeleccionFichaTrazabilidad(tipoFichaTrazabilidad);
		}
	
		#endregion

		#region IViewEdicionVenta

		public void ShowFrameSubTotal()
        {
            // The subtotal commands are initialized again on every show, not only when the frame
            // is created.
            FrameSubTotal.InitializeComandos();
            this.Host.Content = FrameSubTotal;
        }

        public void ShowFrameTotal()
        {
			this.Host.Content = FrameTotal;
        }

        public void ShowFrameCobroElectronico()
        {
		    this.Host.Content = FrameCobroElectronico;
        }

        public void ShowFrameBusquedaArticulo()
        {
            this.Host.Content = FrameBusquedaArticulo;
        }

		public void ShowFrameSeleccionTarifa()
		{
			this.Host.Content = FrameSeleccionTarifa;
		}

        public void ShowFrameSeleccionCliente()
		{
            this.Host.Content = FrameSeleccionCliente;
		}

		public void ShowFrameSeleccionMoneda()
		{
            this.Host.Content = FrameBusquedaMoneda;
		} 

		public void ShowFrameSeleccionFichaTrazabilidad(TipoFichaTrazabilidad tipoFicha)
		{
			// The type is stored before the list is shown. The field is read directly on the last
			// line because the property access just before it guarantees the frame exists.
			tipoFichaTrazabilidad = tipoFicha;
			this.Host.Content = FrameConsultaFichasTrazabilidad;
			frameConsultaFichasTrazabilidad.Initialize(tipoFicha, FrameConsultaFichasTrazabilidad.Modo.Venta);
		} 

		public UIElementCollection Children
		{
			get { return root.Children; }
		}

		public void ShowMessagePopup(string message)
		{
			this.MessagePopup.Show(message, TimeSpanMessagePopup.Sg4);
		}

		public void HideMessagePopup()
		{
			this.MessagePopup.Hide();
		}

		public void ShowMessageBox(string titulo, string message)
		{
			// The handler is attached on every call and only hides the region when the message box
			// closes.
			MessageBox.OnClosed += MessageBox_OnClosed;
			MessageBox.Initialize(titulo, message);
			MessageBox.IsRegionVisible = true;
		}

		void MessageBox_OnClosed(object sender, EventArgs e)
		{
			MessageBox.IsRegionVisible = false;
		}
		#endregion
       
        #region IRegion

        /// <summary>
        /// The explicit IRegion member forwards to the control's DataContext, which is also where
        /// Controller reads from.
        /// </summary>
        object IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        #endregion
    }
}
