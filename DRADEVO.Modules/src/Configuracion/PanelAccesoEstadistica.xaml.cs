/*
 * Shows five permission trees for statistics access (system, date/time, article, seller and
 * client), each bound to its own tree source that holds that tree's permission state. The
 * constructor prepares each source, attaches the expand handler, binds the source to its tree and
 * subscribes to node selection, in that order for every tree. InitializePermisos loads one
 * permission string into all five sources. UpdatePermisos passes a string through every modified
 * source and returns the result. Selecting a node toggles it in its source and raises
 * OnPermisosChanged so the host can react to the edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
	/// <summary>
	/// Interaction logic for PanelAccesoEstadistica.xaml
	/// </summary>
	public partial class PanelAccesoEstadistica : UserControl
	{
		#region Variables
		/// <summary>
		/// Each source is created once in the constructor and shared by the public methods and the
		/// handlers of its tree.
		/// </summary>
		TreeSourceEstadSistema sourceSistema;
		TreeSourceEstadFechaHora sourceFechaHora;
		TreeSourceEstadArticulo sourceArticulo;
		TreeSourceEstadVendedor sourceVendedor;
		TreeSourceEstadCliente sourceCliente;
		#endregion

		#region Constructor
		public PanelAccesoEstadistica()
		{
			InitializeComponent();

			//
			// Sistema
			this.sourceSistema = new TreeSourceEstadSistema();
			// The parameterless initialization runs before the source is bound, so the tree's
			// first view comes from an already prepared source.
			this.sourceSistema.InitializePermisos();
			//
			this.arbolSistema.InternalTreeControl.ItemsSourceChanged += new EventHandler(Sistema_ItemsSourceChanged);
			this.arbolSistema.ItemsSource = sourceSistema;
			this.arbolSistema.NodeSelected += new ItemSelectedEventHandler(arbolSistema_NodeSelected);

			//
			// Fecha Hora
			this.sourceFechaHora = new TreeSourceEstadFechaHora();
			this.sourceFechaHora.InitializePermisos();
			//
			this.arbolFechaHora.InternalTreeControl.ItemsSourceChanged += new EventHandler(FechaHora_ItemsSourceChanged);
			this.arbolFechaHora.ItemsSource = sourceFechaHora;
			this.arbolFechaHora.NodeSelected += new ItemSelectedEventHandler(arbolFechaHora_NodeSelected);

			//
			// Artículo
			this.sourceArticulo = new TreeSourceEstadArticulo();
			this.sourceArticulo.InitializePermisos();
			//
			this.arbolArticulo.InternalTreeControl.ItemsSourceChanged += new EventHandler(Articulo_ItemsSourceChanged);
			this.arbolArticulo.ItemsSource = sourceArticulo;
			this.arbolArticulo.NodeSelected += new ItemSelectedEventHandler(arbolArticulo_NodeSelected);

			//
			// Vendedor
			this.sourceVendedor = new TreeSourceEstadVendedor();
			this.sourceVendedor.InitializePermisos();
			//
			this.arbolVendedor.InternalTreeControl.ItemsSourceChanged += new EventHandler(Vendedor_ItemsSourceChanged);
			this.arbolVendedor.ItemsSource = sourceVendedor;
			this.arbolVendedor.NodeSelected += new ItemSelectedEventHandler(arbolVendedor_NodeSelected);

			//
			// Cliente
			this.sourceCliente = new TreeSourceEstadCliente();
			this.sourceCliente.InitializePermisos();
			//
			this.arbolCliente.InternalTreeControl.ItemsSourceChanged += new EventHandler(Cliente_ItemsSourceChanged);
			this.arbolCliente.ItemsSource = sourceCliente;
			this.arbolCliente.NodeSelected += new ItemSelectedEventHandler(arbolCliente_NodeSelected);
		}
		#endregion

		#region Métodos públicos
		/// <summary>
		/// Every source receives the same unchanged string, so the order of these calls does not
		/// change what each one loads.
		/// </summary>
		public void InitializePermisos(string permisos)
		{
			this.sourceSistema.InitializePermisos(permisos);
			this.sourceArticulo.InitializePermisos(permisos);
			this.sourceFechaHora.InitializePermisos(permisos);
			this.sourceVendedor.InitializePermisos(permisos);
			this.sourceCliente.InitializePermisos(permisos);
		}

		/// <summary>
		/// The string is threaded through the sources in a fixed order, and each modified source
		/// receives the previous one's output. For example, if only Articulo and Cliente are
		/// modified, the result is
		/// sourceCliente.UpdatePermisos(sourceArticulo.UpdatePermisos(permisos)). If nothing is
		/// modified, the input comes back unchanged.
		/// </summary>
		public string UpdatePermisos(string permisos)
		{
			string outstring = permisos;
			
			//
			// Sistema
			if (this.sourceSistema.IsModified)
			{
				outstring = this.sourceSistema.UpdatePermisos(outstring);
			}

			//
			// Fecha Hora
			if (this.sourceFechaHora.IsModified)
			{
				outstring = this.sourceFechaHora.UpdatePermisos(outstring);
			}

			//
			// Artículo
			if (this.sourceArticulo.IsModified)
			{
				outstring = this.sourceArticulo.UpdatePermisos(outstring);
			}

			//
			// Vendedor
			if (this.sourceVendedor.IsModified)
			{
				outstring = this.sourceVendedor.UpdatePermisos(outstring);
			}

			//
			// Cliente
			if (this.sourceCliente.IsModified)
			{
				outstring = this.sourceCliente.UpdatePermisos(outstring);
			}
			
			return outstring;
		}

		#endregion

		#region Eventos Arbol Sistema
		void arbolSistema_NodeSelected(object sender, ItemSelectedEventArgs e)
		{
			// The selected value is cast with 'as', so a value that is not an ItemConfiguracion
			// reaches ChangeEnabled as null.
			this.sourceSistema.ChangeEnabled(e.Value as ItemConfiguracion);
			//
			SendPermisosChanged();
		}

		void Sistema_ItemsSourceChanged(object sender, EventArgs e)
		{
			// The whole tree is expanded each time its source changes, so every permission node
			// stays visible without manual expanding.
			this.arbolSistema.InternalTreeControl.ExpandAll();
		}
		#endregion

		#region Eventos Arbol Fecha Hora
		void arbolFechaHora_NodeSelected(object sender, ItemSelectedEventArgs e)
		{
			this.sourceFechaHora.ChangeEnabled(e.Value as ItemConfiguracion);
			//
			SendPermisosChanged();
		}

		void FechaHora_ItemsSourceChanged(object sender, EventArgs e)
		{
			this.arbolFechaHora.InternalTreeControl.ExpandAll();
		}
		#endregion
		
		#region Eventos Arbol Artículo
		void arbolArticulo_NodeSelected(object sender, ItemSelectedEventArgs e)
		{
			this.sourceArticulo.ChangeEnabled(e.Value as ItemConfiguracion);
			//
			SendPermisosChanged();
		}

		void Articulo_ItemsSourceChanged(object sender, EventArgs e)
		{
			this.arbolArticulo.InternalTreeControl.ExpandAll();
		}
		#endregion
		
		#region Eventos Arbol Vendedor
		void arbolVendedor_NodeSelected(object sender, ItemSelectedEventArgs e)
		{
			this.sourceVendedor.ChangeEnabled(e.Value as ItemConfiguracion);
			//
			SendPermisosChanged();
		}

		void Vendedor_ItemsSourceChanged(object sender, EventArgs e)
		{
			this.arbolVendedor.InternalTreeControl.ExpandAll();
		}
		#endregion
		
		#region Eventos Arbol Cliente
		void arbolCliente_NodeSelected(object sender, ItemSelectedEventArgs e)
		{
			this.sourceCliente.ChangeEnabled(e.Value as ItemConfiguracion);
			//
			SendPermisosChanged();
		}

		void Cliente_ItemsSourceChanged(object sender, EventArgs e)
		{
			this.arbolCliente.InternalTreeControl.ExpandAll();
		}
		#endregion

		#region Eventos propios
		public event EventHandler OnPermisosChanged;

		private void SendPermisosChanged()
		{
			// When no handler is subscribed, the notification is simply skipped.
			if (OnPermisosChanged != null)
				OnPermisosChanged(this, new EventArgs());
		}
		#endregion
	}
}
