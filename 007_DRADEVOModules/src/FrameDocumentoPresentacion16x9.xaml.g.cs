namespace DRADEVO.Modules {
    
    
    /// <summary>
    /// FrameDocumentoPresentacion16x9
    /// </summary>
    public partial class FrameDocumentoPresentacion16x9 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        #line 21 "..\..\..\..\MODULOS\PantallaTrasera\ViewPresentacion\FrameDocumentoPresentacion16x9.xaml"
        internal DRADEVO.Controls.ListBoxViewer ListBoxLineasDocumento;
        
        #line default
        #line hidden
        
        #line 37 "..\..\..\..\MODULOS\PantallaTrasera\ViewPresentacion\FrameDocumentoPresentacion16x9.xaml"
        internal System.Windows.Controls.Grid PanelTotal;
        
        #line default
        #line hidden
        
        #line 39 "..\..\..\..\MODULOS\PantallaTrasera\ViewPresentacion\FrameDocumentoPresentacion16x9.xaml"
        internal System.Windows.Controls.TextBlock tbTotalDocumento;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/DRADEVO.Modules;component/pantallatrasera/viewpresentacion/framedocumentopresentacion16x9" +
                    ".xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\MODULOS\PantallaTrasera\ViewPresentacion\FrameDocumentoPresentacion16x9.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.ListBoxLineasDocumento = ((DRADEVO.Controls.ListBoxViewer)(target));
            return;
            case 2:
            this.PanelTotal = ((System.Windows.Controls.Grid)(target));
            return;
            case 3:
            this.tbTotalDocumento = ((System.Windows.Controls.TextBlock)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
