/*
 * Edits a permissions string through three trees (system, articles and regional settings), each
 * backed by its own tree source. The caller first seeds every source with InitializePermisos. The
 * user then toggles nodes, and each toggle flips that node's enabled state and raises
 * OnPermisosChanged. UpdatePermisos then folds the changes of the modified sources back into a
 * string. Each tree is fully expanded whenever its items source changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelAccesoConfiguracion.xaml
    /// </summary>
    public partial class PanelAccesoConfiguracion : UserControl
    {
        public event EventHandler OnPermisosChanged;

        private TreeSourceConfigSistema sourceSistema;
        private TreeSourceConfigArticulo sourceArticulo;
        private TreeSourceConfigRegional sourceConfigRegional;

        #region Constructors
        public PanelAccesoConfiguracion()
        {
            InitializeComponent();
            
            sourceSistema = new TreeSourceConfigSistema();
            // The handler is attached before ItemsSource is assigned, so the assignment on the
            // next line can already expand the tree. The other two trees use the same order.
            arbolSistema.InternalTreeControl.ItemsSourceChanged += Sistema_ItemsSourceChanged;
            arbolSistema.ItemsSource = sourceSistema;
            arbolSistema.NodeSelected += new ItemSelectedEventHandler(arbolSistema_NodeSelected);
            
            sourceArticulo = new TreeSourceConfigArticulo();
            arbolArticulo.InternalTreeControl.ItemsSourceChanged += Articulo_ItemsSourceChanged;
            arbolArticulo.ItemsSource = sourceArticulo;
            arbolArticulo.NodeSelected += new ItemSelectedEventHandler(arbolArticulo_NodeSelected);

            sourceConfigRegional = new TreeSourceConfigRegional();
            arbolConfigRegional.InternalTreeControl.ItemsSourceChanged += ConfigRegional_ItemsSourceChanged;
            arbolConfigRegional.ItemsSource = sourceConfigRegional;
            arbolConfigRegional.NodeSelected += arbolConfigRegional_NodeSelected;
        }
        #endregion

        #region Methods
        #region Internal Methods

        public void InitializePermisos(string permisos)
        {
            // All three sources are seeded from the same string, so they must be given the string
            // that UpdatePermisos will later be passed.
            sourceSistema.InitializePermisos(permisos);
            sourceArticulo.InitializePermisos(permisos);
            sourceConfigRegional.InitializePermisos(permisos);
        }

        public string UpdatePermisos(string permisos)
        {
            // The sources are chained: each modified one receives the previous one's output, in
            // the order system, articles, regional. Unmodified sources are skipped. If none is
            // modified, the input comes back unchanged.
            string result = permisos;

            if (sourceSistema.IsModified)
                result = sourceSistema.UpdatePermisos(result);

            if (sourceArticulo.IsModified)
                result = sourceArticulo.UpdatePermisos(result);

            if (sourceConfigRegional.IsModified)
                result = sourceConfigRegional.UpdatePermisos(result);

            return result;
        }
        #endregion

        #region Event Handlers
        private void arbolSistema_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            // The node is cast with as, so a value that is not an ItemConfiguracion reaches
            // ChangeEnabled as null. OnPermisosChanged is raised after every selection.
            sourceSistema.ChangeEnabled(e.Value as ItemConfiguracion);
            SendPermisosChanged();
        }

        private void arbolArticulo_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            sourceArticulo.ChangeEnabled(e.Value as ItemConfiguracion);
            SendPermisosChanged();
        }

        private void arbolConfigRegional_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            sourceConfigRegional.ChangeEnabled(e.Value as ItemConfiguracion);
            SendPermisosChanged();
        }

        private void Sistema_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolSistema.InternalTreeControl.ExpandAll();
        }

        private void Articulo_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolArticulo.InternalTreeControl.ExpandAll();
        }

        private void ConfigRegional_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolConfigRegional.InternalTreeControl.ExpandAll();
        }

        private void SendPermisosChanged()
        {
            if(OnPermisosChanged != null)
            {
                OnPermisosChanged(this, new EventArgs());
            }
        }
        #endregion
        #endregion
    }
}
