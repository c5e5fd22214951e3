namespace DRADEVO.Modules {
    using System;
    
    
    /// <summary>
    /// RegionSelectorFichero
    /// </summary>
    public partial class RegionSelectorFichero : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591
        
        internal DRADEVO.Modules.RegionBarraTitulo BarraTitulo;
        
        internal DRADEVO.Modules.RegionSelectorDirectorio frameSelectorDirectorio;
        
        internal DRADEVO.Controls.ListBoxViewer ListBoxFicheros;
        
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
            System.Uri resourceLocater = new System.Uri("/DRADEVO.Modules;component/generico/regionselectorfichero/regionselectorfichero.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Modulos\GUI\Generico\RegionSelectorFichero\RegionSelectorFichero.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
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
            this.frameSelectorDirectorio = ((DRADEVO.Modules.RegionSelectorDirectorio)(target));
            return;
            case 3:
            this.ListBoxFicheros = ((DRADEVO.Controls.ListBoxViewer)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
