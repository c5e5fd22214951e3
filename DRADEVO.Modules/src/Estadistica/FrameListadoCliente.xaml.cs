/*
 * Shows a client listing in a list box. The list's data source is a SourceListadoCliente created
 * once in the constructor and kept for the control's whole lifetime. Load passes a filter to that
 * source to fill it. Each column-header button sorts the same source by its column: code, postal
 * code, name, town, province, phone or NIF. The button captions come from localized strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Model.Estadistica;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Base;

namespace DRADEVO.Modules.Estadistica
{
	/// <summary>
	/// Interaction logic for FrameListadoCliente.xaml
	/// </summary>
	public partial class FrameListadoCliente : UserControl, IFrameListadoCliente
    {
        /// <summary>
        /// Assigned only in the constructor and bound once as ItemsSource. Load and every sort
        /// button act on this same instance and never replace it.
        /// </summary>
        public SourceListadoCliente Source { get; private set; }
        
        public FrameListadoCliente()
		{
			this.InitializeComponent();

            this.Source = new SourceListadoCliente();
            this.ListBoxClientes.ItemsSource = this.Source;

            btCodigo.Click += new RoutedEventHandler(btCodigo_Click);
            btCodigoPostal.Click +=new RoutedEventHandler(btCodigoPostal_Click);
            btNombre.Click += new RoutedEventHandler(btNombre_Click);
            btPoblacion.Click +=new RoutedEventHandler(btPoblacion_Click);
            btProvincia.Click +=new RoutedEventHandler(btProvincia_Click);
            btNIF.Click += new RoutedEventHandler(btNIF_Click);
            btTelefono.Click+=new RoutedEventHandler(btTelefono_Click);

            btCodigo.Content = Strings.Get("sCodigo");
            btCodigoPostal.Content = Strings.Get("sCodigoPostal");
            btNombre.Content = Strings.Get("sNombre");
            btPoblacion.Content = Strings.Get("sPoblacion");
            btProvincia.Content = Strings.Get("sProvincia");
            btTelefono.Content = Strings.Get("sTelefono");
            btNIF.Content = Strings.Get("sNIF");

		}

        /// <summary>
        /// Hands the filter straight to the source; the control keeps no filter of its own.
        /// </summary>
        public void Load(FiltroListadoCliente filtro)
        {
            this.Source.Load(filtro);
        }

        /// <summary>
        /// Each sort handler passes one SortType value to Sort. Clicking the same button twice
        /// calls Sort again with the same value.
        /// </summary>
        void btProvincia_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porProvincia);
        }

        void btPoblacion_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porPoblacion);
        }

        void btNombre_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porNombre);
        }

        void btCodigoPostal_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porCodigoPostal);
        }

        void btCodigo_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porCodigoCliente);
        }
        void btTelefono_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porTelefono);
        }
        void btNIF_Click(object sender, RoutedEventArgs e)
        {
            this.Source.Sort(SourceListadoCliente.SortType.porNIF);
        }
		

    }
}
