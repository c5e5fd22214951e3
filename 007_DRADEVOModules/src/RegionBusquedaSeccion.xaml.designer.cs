namespace DRADEVO.Modules {
    using System;
    
    
    /// <summary>
    /// RegionBusquedaSeccion
    /// </summary>
    public partial class RegionBusquedaSeccion : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591
        
        internal DRADEVO.Modules.RegionBarraTitulo BarraTitulo;
        
        internal System.Windows.Controls.TextBlock tbTitulo;
        
        internal DRADEVO.Controls.TextBoxExtended tbEntrada;
        
        internal DRADEVO.Controls.VirtualViewer ListBoxSecciones;
        
        internal DRADEVO.Controls.PaginadorVirtualViewer paginador;
        
        internal DRADEVO.Controls.Teclado teclado;
        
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
            System.Uri resourceLocater = new System.Uri("/DRADEVO.Modules;component/generico/regionbusquedaseccion/regionbusquedaseccion.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Modulos\GUI\Generico\RegionBusquedaSeccion\RegionBusquedaSeccion.xaml"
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
            this.tbTitulo = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.tbEntrada = ((DRADEVO.Controls.TextBoxExtended)(target));
            return;
            case 4:
            this.ListBoxSecciones = ((DRADEVO.Controls.VirtualViewer)(target));
            return;
            case 5:
            this.paginador = ((DRADEVO.Controls.PaginadorVirtualViewer)(target));
            return;
            case 6:
            this.teclado = ((DRADEVO.Controls.Teclado)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
