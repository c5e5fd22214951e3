namespace DRADEVO.Modules.Estadistica {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Resources;
    
    
    /// <summary>
    /// FrameEstadisticaVendedor
    /// </summary>
    public partial class FrameEstadisticaVendedor : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 20 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal DRADEVO.Modules.RegionBarraTitulo BarraTitulo;
        
        #line default
        #line hidden
        
        
        #line 25 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.TextBlock tbDescripcionVendedor;
        
        #line default
        #line hidden
        
        
        #line 31 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.Image ImagenArticulo;
        
        #line default
        #line hidden
        
        
        #line 33 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.TextBlock tbMeses;
        
        #line default
        #line hidden
        
        
        #line 35 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal DRADEVO.Controls.Grafica graficaMeses;
        
        #line default
        #line hidden
        
        
        #line 37 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.TextBlock tbDias;
        
        #line default
        #line hidden
        
        
        #line 39 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal DRADEVO.Controls.Grafica graficaDias;
        
        #line default
        #line hidden
        
        
        #line 61 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.CheckBox CheckModoTraining;
        
        #line default
        #line hidden
        
        
        #line 75 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.StackPanel PanelFiltros;
        
        #line default
        #line hidden
        
        
        #line 76 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.Button btPorImporte;
        
        #line default
        #line hidden
        
        
        #line 81 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.Button btPorPeso;
        
        #line default
        #line hidden
        
        
        #line 87 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal System.Windows.Controls.Button btPorUnidades;
        
        #line default
        #line hidden
        
        
        #line 93 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal DRADEVO.Controls.MonthViewer MonthViewer;
        
        #line default
        #line hidden
        
        
        #line 95 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
        internal DRADEVO.Modules.Estadistica.FrameSelectorTipoDocumento FrameSelectorTipoDocumento;
        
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
            System.Uri resourceLocater = new System.Uri("/DRADEVO.Modules;component/estadistica/regiones/regionestadisticavendedor/frameestadist" +
                    "icavendedor.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate _CreateDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.BarraTitulo = ((DRADEVO.Modules.RegionBarraTitulo)(target));
            return;
            case 2:
            this.tbDescripcionVendedor = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 3:
            this.ImagenArticulo = ((System.Windows.Controls.Image)(target));
            return;
            case 4:
            this.tbMeses = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 5:
            this.graficaMeses = ((DRADEVO.Controls.Grafica)(target));
            return;
            case 6:
            this.tbDias = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 7:
            this.graficaDias = ((DRADEVO.Controls.Grafica)(target));
            return;
            case 8:
            this.CheckModoTraining = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 9:
            this.PanelFiltros = ((System.Windows.Controls.StackPanel)(target));
            return;
            case 10:
            this.btPorImporte = ((System.Windows.Controls.Button)(target));
            
            #line 76 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
            this.btPorImporte.Click += new System.Windows.RoutedEventHandler(this.btPorImporte_Click);
            
            #line default
            #line hidden
            return;
            case 11:
            this.btPorPeso = ((System.Windows.Controls.Button)(target));
            
            #line 81 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
            this.btPorPeso.Click += new System.Windows.RoutedEventHandler(this.btPorPeso_Click);
            
            #line default
            #line hidden
            return;
            case 12:
            this.btPorUnidades = ((System.Windows.Controls.Button)(target));
            
            #line 87 "..\..\..\..\MODULOS\ESTADISTICA\REGIONES\RegionEstadisticaVendedor\FrameEstadisticaVendedor.xaml"
            this.btPorUnidades.Click += new System.Windows.RoutedEventHandler(this.btPorUnidades_Click);
            
            #line default
            #line hidden
            return;
            case 13:
            this.MonthViewer = ((DRADEVO.Controls.MonthViewer)(target));
            return;
            case 14:
            this.FrameSelectorTipoDocumento = ((DRADEVO.Modules.Estadistica.FrameSelectorTipoDocumento)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
