/*
 * Runs a client edit form whose DataContext is pinned to a model created in Inicializar, which
 * must be called before anything else works. Until then the toolbar, save and close handlers do
 * nothing because the model is null. Toolbar commands, leaving a text box by keyboard and the
 * title bar close button all forward to the model. The model answers through two events:
 * validation errors move focus to the offending box, and the end-of-editing event detaches both
 * handlers, drops the model and raises OnClosed with the edited client.
 */
using System;
using System.CodeDom;
using System.Linq.Expressions;

using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using Model = DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionEdicionCliente : UserControl, IRegionEdicionCliente
    {
        public RegionEdicionCliente()
        {
            InitializeComponent();
            BarraTitulo.OnClose += BarraTitulo_OnClose;
            ToolBarFichaCliente.ComandoSelected += ToolBarFichaCliente_ComandoSelected;
            // Any other DataContext, including one inherited from a parent, is replaced with the
            // model. Comparison is by reference, so the reassignment's own change event sees equal
            // values and stops there.
            this.DataContextChanged += (sender, e) =>
            {
                if (e.NewValue != ModelEdicionCliente)
                {
                    this.DataContext = ModelEdicionCliente;
                }
            };

            this.Loaded += (sender, e) =>
            {
                HelperView.SetFocus(tBoxNombre);
            };


            ToolBarFichaCliente.Comandos = new ComandosFichaCliente();

            BarraTitulo.Titulo = Strings.Get("sCliente");
            tbCodigo.Text = Strings.Get("sCodigo");
            tbNombre.Text = Strings.Get("sNombre");
            tbNIF.Text = Strings.Get("sIdentificadorFiscal");
            tbDireccion.Text = Strings.Get("sDireccion");
            tbCodigoPostal.Text = Strings.Get("sCodigoPostal");
            tbPoblacion.Text = Strings.Get("sPoblacion");
            tbProvincia.Text = Strings.Get("sProvincia");
            tbTelefono.Text = Strings.Get("sTelefono");
            tbEmail.Text = Strings.Get("sEmail");
        }

		public IModelEdicionCliente ModelEdicionCliente
		{
			get; private set;
		}
		
		public void Inicializar(Cliente cliente)
		{
			// A new model is created on every call. Handlers are attached before Editar so that
			// events raised from then on reach this form.
			ModelEdicionCliente = new ModelEdicionCliente();
			ModelEdicionCliente.OnEdicionFinalizada += ModelEdicionCliente_OnEdicionFinalizada;
            ModelEdicionCliente.OnErrorValidacion += ModelEdicionCliente_OnErrorValidacion;
			ModelEdicionCliente.Editar(cliente);
			this.DataContext = ModelEdicionCliente;
            HelperView.SetFocus(tBoxNombre);
		}

		private void ModelEdicionCliente_OnEdicionFinalizada(object sender, EventArgs e)
		{
			Cliente clienteEditado = null;
			// Current is read before the model is dropped. If the model is already null, OnClosed
			// still fires, but with a null client.
			if (ModelEdicionCliente != null)
			{
				clienteEditado = ModelEdicionCliente.Current;
				// Unsubscribing means the discarded model no longer calls back into this form.
				ModelEdicionCliente.OnEdicionFinalizada -= ModelEdicionCliente_OnEdicionFinalizada;
				ModelEdicionCliente.OnErrorValidacion -= ModelEdicionCliente_OnErrorValidacion;
				ModelEdicionCliente = null;
			}
			// With the model now null, the DataContextChanged guard sees null equal to null and
			// leaves DataContext cleared.
			this.DataContext = null;
			SendOnClosed(clienteEditado);

		}

        private void BarraTitulo_OnClose(object sender, EventArgs e)
		{
			if (ModelEdicionCliente != null)
			{
				// OnClosed is never raised here; it comes only from the model's end-of-editing
				// handler.
				ModelEdicionCliente.Finalizar();
			}
		}

        private void ToolBarFichaCliente_ComandoSelected(object sender, ComandoSelectedEventArgs e)
		{
			switch (e.Comando.Id)
			{
			// Nuevo resets the model and focus returns to the name box. Command ids not listed are
			// ignored.
			case ComandosFichaCliente.CMD_NUEVO:
				if (ModelEdicionCliente != null)
				{
					ModelEdicionCliente.Nuevo();

                    HelperView.SetFocus(tBoxNombre);
				}
				break;		
			case ComandosFichaCliente.CMD_BORRAR:
				if (ModelEdicionCliente != null)
				{
					ModelEdicionCliente.Borrar();
				}
				break;
			}
		}
		
		/// <summary>
		/// Leaving a box by keyboard saves through the model; failures come back through
		/// OnErrorValidacion.
		/// </summary>
		private void TextBox_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
		{
			if (ModelEdicionCliente != null)
			{
				ModelEdicionCliente.Guardar();
			}
		}

        /// <summary>
        /// An empty name focuses the name box; an empty or repeated code focuses the code box.
        /// Other error kinds leave focus where it is.
        /// </summary>
        private void ModelEdicionCliente_OnErrorValidacion(object sender, ErrorValidacionClienteEventArgs e)
        {
            switch (e.ErrorValidacion)
            {
                case TipoErrorValidacionCliente.NombreVacio:
                    HelperView.SetFocus(tBoxNombre, true);
                    break;
                case TipoErrorValidacionCliente.CodigoVacio:
                case TipoErrorValidacionCliente.CodigoRepetido:
                    HelperView.SetFocus(tBoxCodigo, true);
                    break;
            }
        }

        // *********************             Evento Cerrar la Región             *********************
        public event EventHandler<ClosedEventArgs> OnClosed;

        /// <summary>
        /// Skips raising when nothing is subscribed.
        /// </summary>
        private void SendOnClosed(Cliente cliente)
		{
			if (OnClosed != null)
			{
				OnClosed(this, new ClosedEventArgs(cliente));
			}
		}		
	}
}
