namespace DRADEVO.Modules.Estadistica {
    using System;
    
    
    /// <summary>
    /// RegionEsquemaEstadistica
    /// </summary>
    public partial class RegionEsquemaEstadistica : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591
        
        internal DRADEVO.Modules.RegionBarraTitulo BarraTitulo;
        
        internal System.Windows.Controls.TextBlock tbVersion;
        
        internal System.Windows.Controls.TextBlock tbNombreEmpresa;
        
        internal System.Windows.Controls.TextBlock tbDireccion;
        
        internal System.Windows.Controls.TextBlock tbTituloPerfil;
        
        internal System.Windows.Controls.TextBlock tbPerfil;
        
        internal System.Windows.Controls.TextBlock tbBalanza;
        
        internal System.Windows.Controls.TextBlock tbNumeroBalanzaSeccion;
        
        internal DRADEVO.Controls.TreeControlViewer arbolSistema;
        
        internal DRADEVO.Controls.TreeControlViewer arbolFechaHora;
        
        internal DRADEVO.Controls.TreeControlViewer arbolVendedor;
        
        internal DRADEVO.Controls.TreeControlViewer arbolArticulo;
        
        internal DRADEVO.Controls.TreeControlViewer arbolCliente;
        
        private bool _contentLoaded;
        
        #pragma warning restore 1591

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/DRADEVO.Modules;component/estadistica/regiones/regionesquemaestadistica.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Modulos\GUI\Estadistica\Regiones\RegionEsquemaEstadistica.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.BarraTitulo = ((DRADEVO.Modules.RegionBarraTitulo)(target));
            return;
            case 2:
            this.tbVersion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.tbNombreEmpresa = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 4:
            this.tbDireccion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.tbTituloPerfil = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 6:
            this.tbPerfil = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.tbBalanza = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 8:
            this.tbNumeroBalanzaSeccion = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 9:
            this.arbolSistema = ((DRADEVO.Controls.TreeControlViewer)(target));
            return;
            case 10:
            this.arbolFechaHora = ((DRADEVO.Controls.TreeControlViewer)(target));
            return;
            case 11:
            this.arbolVendedor = ((DRADEVO.Controls.TreeControlViewer)(target));
            return;
            case 12:
            this.arbolArticulo = ((DRADEVO.Controls.TreeControlViewer)(target));
            return;
            case 13:
            this.arbolCliente = ((DRADEVO.Controls.TreeControlViewer)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
