/*
 * Hosts two permission trees, one for sales queries and one generic, each backed by its own tree
 * source that reads and rewrites the same permission string. InitializePermisos loads that string
 * into both sources. Selecting a node in either tree changes the item through its source and
 * raises OnPermisosChanged. UpdatePermisos then passes the string through each modified source in
 * turn to produce the combined result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;

//PROPOSITO:Vista de permisos de consulta de ventas y generico.

namespace DRADEVO.Modules.Configuracion
{
    public partial class PanelAccesoConsultaVentas : UserControl
    {
        private TreeSourceConsultaVentas sourceConsultaVentas;
        private TreeSourceGenerico sourceGenerico;

        public PanelAccesoConsultaVentas()
        {
            this.InitializeComponent();

            sourceConsultaVentas = new TreeSourceConsultaVentas();
            // Subscribed before ItemsSource is assigned, so a change raised by the assignment on
            // the next line also expands the whole tree.
            arbol.InternalTreeControl.ItemsSourceChanged += ConsultaVentas_ItemsSourceChanged;
            arbol.ItemsSource = sourceConsultaVentas;
            arbol.NodeSelected += arbol_NodeSelected;

            sourceGenerico = new TreeSourceGenerico();
            arbolGenerico.ItemsSource = sourceGenerico;
            arbolGenerico.NodeSelected += arbolGenerico_NodeSelected;
        }


        public void InitializePermisos(string permisos)
        {
            sourceConsultaVentas.InitializePermisos(permisos);
            sourceGenerico.InitializePermisos(permisos);
        }

        public string UpdatePermisos(string permisos)
        {
            // Each modified source receives the string returned by the previous step and returns
            // its own rewrite; when neither source is modified, the input comes back unchanged.
            string permisosTotales = permisos;

            if (sourceConsultaVentas.IsModified)
                permisosTotales = sourceConsultaVentas.UpdatePermisos(permisosTotales);

            if (sourceGenerico.IsModified)
                permisosTotales = sourceGenerico.UpdatePermisos(permisosTotales);

            return permisosTotales;
        }

        private void arbol_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            sourceConsultaVentas.ChangeEnabled(e.Value as ItemConfiguracion);
            SendPermisosChanged();
        }

        private void ConsultaVentas_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbol.InternalTreeControl.ExpandAll();
        }

        private void arbolGenerico_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            sourceGenerico.ChangeEnabled(e.Value as ItemConfiguracion);
            SendPermisosChanged();
        }

        #region Custom Event
        public event EventHandler OnPermisosChanged;

        private void SendPermisosChanged()
        {
            if (OnPermisosChanged != null)
                OnPermisosChanged(this, new EventArgs());
        }
        #endregion
    }
}
