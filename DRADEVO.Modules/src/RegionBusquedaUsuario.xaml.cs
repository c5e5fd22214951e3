/*
 * Search panel for users. Each change to the input text starts a search on an IBusquedaUsuario,
 * and the results it reports through OnBusquedaFinalizada are loaded into the list's virtual
 * source. Picking a list item, leaving the input by keyboard while results are shown, or pressing
 * the new-user button all lead to SendOnUsuarioSeleccionado. That method raises
 * OnUsuarioSeleccionado at most once per load, because usuarioYaSeleccionado blocks later calls
 * until the Loaded handler resets it. Closing the title bar raises OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Utils;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Carries the chosen user, which can be a new, unsaved Usuario created by the new-user button.
    /// </summary>
    public class UsuarioSeleccionadoEventArgs : EventArgs
    {
        public UsuarioSeleccionadoEventArgs(Usuario usuario)
        {
            this.Usuario = usuario;
        }

        public Usuario Usuario { get; private set; }
    }

    public partial class RegionBusquedaUsuario : UserControl, IRegionBusquedaUsuario
    {
        private GenericVirtualSource<Usuario> virtualSourceUsuario;
        /// <summary>
        /// Set once OnUsuarioSeleccionado has been raised, and cleared only in the Loaded handler.
        /// </summary>
        private bool usuarioYaSeleccionado;
        /// <summary>
        /// Starts as true without changing the button; only the setter changes btNuevoUsuario's
        /// visibility.
        /// </summary>
        private bool canCreateUsuario = true;

        public RegionBusquedaUsuario()
        {
            InitializeComponent();

            this.BusquedaUsuario = new BusquedaUsuario();
            this.BusquedaUsuario.OnBusquedaFinalizada += this.BusquedaUsuario_OnBusquedaFinalizada;

            virtualSourceUsuario = new GenericVirtualSource<Usuario>();

            this.ListBoxUsuario.ItemsSource = virtualSourceUsuario;
            this.ListBoxUsuario.ItemSelelected += this.ListBoxUsuario_ItemSelelected;

            this.BarraTitulo.Titulo = Strings.Get("sBuscarUsuario");
            this.BarraTitulo.OnClose += this.BarraTitulo_OnClose;

			this.tbEntrada.TextChanged += this.tbEntrada_TextChanged;
			this.tbEntrada.OnExitPorTeclado += this.tbEntrada_OnExitPorTeclado;

            this.Loaded += this.RegionBusquedaUsuario_Loaded;
            
            this.tbTitulo.Text = Strings.Get("sEntreAquiSuBusqueda");

            this.btNuevoUsuario.Content = Strings.Get("sNuevoUsuario");
        }

        public IBusquedaUsuario BusquedaUsuario { get; private set; }

        public bool CanCreateUsuario
        {
            get { return canCreateUsuario; }
            set 
            { 
                canCreateUsuario = value;
                btNuevoUsuario.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loaded fires each time the control enters the visual tree, so showing the panel again
        /// clears the text and results and re-arms the one-time selection. It also starts an
        /// empty-text search, whose results arrive through OnBusquedaFinalizada.
        /// </summary>
        private void RegionBusquedaUsuario_Loaded(object sender, RoutedEventArgs e)
        {
            Clear();
            usuarioYaSeleccionado = false;
            HelperView.SetFocus(this.tbEntrada);

            BusquedaUsuario.Buscar("");
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            this.SendOnClosed();
        }

		/// <summary>
		/// Leaving the input by keyboard picks the first result when there is at least one; with no
		/// results, nothing is raised.
		/// </summary>
		private void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
		{
            if (virtualSourceUsuario.NumeroTotalRegistros > 0)
            {
                Usuario usuarioFirst = virtualSourceUsuario.GetFirst();
                this.SendOnUsuarioSeleccionado(usuarioFirst);
            }
		}

        private void tbEntrada_TextChanged(object sender, TextChangedEventArgs e)
        {
            BusquedaUsuario.Buscar(tbEntrada.Text);
        }

        /// <summary>
        /// A null result passes a null list to SetValues, and OfType drops any item that is not a
        /// Usuario.
        /// </summary>
        private void BusquedaUsuario_OnBusquedaFinalizada(object sender, BusquedaEntidadFinalizadaEventArgs e)
        {
            IList<Usuario> result = null;

            if (e.Result != null) 
                result = e.Result.OfType<Usuario>().ToList();

            virtualSourceUsuario.SetValues(result);
        }

        private void ListBoxUsuario_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            // A value that is not a Usuario becomes null here and is then ignored by
            // SendOnUsuarioSeleccionado.
            Usuario usuario = e.Value as Usuario;
            this.SendOnUsuarioSeleccionado(usuario);
        }

        private void btNuevoUsuario_Click(object sender, RoutedEventArgs e)
        {
            // The new user is flagged IsNew and given a fresh global id. It passes through the
            // same one-time guard as a user found by the search.
            Usuario usuario = new Usuario { IsNew = true, IdGlobal = Guid.NewGuid() };
            this.SendOnUsuarioSeleccionado(usuario);
        }

        public void Clear()
        {
			tbEntrada.UnMaskedText = "";
            virtualSourceUsuario.Clear();
        }

        public event EventHandler<UsuarioSeleccionadoEventArgs> OnUsuarioSeleccionado;

        /// <summary>
        /// The flag is set only when a handler is attached and the user is not null, so a call with
        /// no subscribers or with null still allows a later selection. The results are cleared
        /// before the handler runs.
        /// </summary>
        private void SendOnUsuarioSeleccionado(Usuario usuario)
        {
            if (usuarioYaSeleccionado)
                return;

            if (OnUsuarioSeleccionado != null && usuario != null)
            {
                usuarioYaSeleccionado = true;
                virtualSourceUsuario.Clear();
                OnUsuarioSeleccionado(this, new UsuarioSeleccionadoEventArgs(usuario));
            }
        }

        public event EventHandler<EventArgs> OnClosed;

        private void SendOnClosed()
        {
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }
    }
} 
