/*
 * Shows sales grouped by article for a filter made of a date period, document types, training mode
 * and either one section or one family. Initialize creates the sales source and the filter. After
 * that, every filter change follows the same path: update Filtro, clear the source, disable the
 * date and document-type selectors, then Load. The selectors are enabled again only when the
 * source raises SourceChanged. Section and family search regions open on demand, one of each at a
 * time, and picking a section drops the family and vice versa. GenerarInforme builds a printable
 * report from the source as currently loaded.
 */
namespace DRADEVO.Modules.Estadistica
{
 using System;
 using System.Windows.Controls;
 using System.Windows;
 using DRADEVO.Model;
 using DRADEVO.Model.Estadistica;
 using DRADEVO.Entities;
 using DRADEVO.Base;
 using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;
 using DRADEVO.Controls;
 using DRADEVO.Recursos;
 using EPELSA;
 using System.Windows.Media.Animation;

 /// <summary>
 /// Lógica de interacción para RegionVentasPorArticulo.xaml
 /// </summary>
 public partial class RegionVentasPorArticulo : RegionVentasBase
 {
  /// <summary>
  /// Current filter shared by every handler. It is null until Initialize runs, and the period and
  /// document-type handlers use it without a null check, so Initialize must come first.
  /// </summary>
  FiltroVentasPorEntidad Filtro { get; set; }
  /// <summary>
  /// Source bound to PanelListBox and reloaded on each filter change; each Initialize call replaces
  /// it with a new instance.
  /// </summary>
  SourceVentasPorArticulo SourceVentas { get; set; }

  /// <summary>
  /// Only wires events and localized captions; no data is loaded until Initialize is called.
  /// </summary>
  public RegionVentasPorArticulo()
  {
   InitializeComponent();
   this.SelectorFecha.OnPeriodoChanged += new EventHandler<PeriodoSelectedEventArgs>(ToolBarSelectorFecha_OnPeriodoChanged);
   this.SelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(SelectorTipoDocumento_OnTiposDocumentoSeleccionados);
   this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
   this.CheckVerVentasModoTraining.Click += new RoutedEventHandler(CheckVerVentasModoTraining_Click);
   this.BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sVentasPorArticulo");
   this.tbFiltroFamilia.Text = DRADEVO.Recursos.Strings.Get("sFamilia");
   this.tbFiltroSeccion.Text = DRADEVO.Recursos.Strings.Get("sMostrador");
  }

  public override Canvas Root
  {
   get
   {
    return this.root;
   }
  }

  public override void Initialize()
  {
   // Detaching from the previous source stops an old load from re-enabling the selectors through
   // sourceVentas_SourceChanged when Initialize is called again.
   if (this.SourceVentas != null)
    this.SourceVentas.SourceChanged -= new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);

   this.SourceVentas = new SourceVentasPorArticulo();
   this.SourceVentas.SourceChanged += new EventHandler<SourceChangedEventArgs>(sourceVentas_SourceChanged);
   this.PanelListBox.SetDataSource(SourceVentas);

   // Default filter: today only, training sales excluded, four document types, the default section
   // and no family.
   Filtro = new FiltroVentasPorEntidad(DateTime.Today, DateTime.Today);
   Filtro.ModoTraining = false;
   Filtro.TiposDocumento.Add((int)TipoDocumento.Ticket);
   Filtro.TiposDocumento.Add((int)TipoDocumento.Factura);
   Filtro.TiposDocumento.Add((int)TipoDocumento.Envasado);
   Filtro.TiposDocumento.Add((int)TipoDocumento.AutoServicio);
   this.SelectorTipoDocumento.SeleccionarTipoDocumento(true);

   this.SelectorFecha.Initialize();
   Filtro.Seccion = new ModelSeccion().GetSeccionDefecto();
   Filtro.Familia = null;
   this.RefreshLookUpFamilia();
   this.RefreshLookUpSeccion();

   // The selectors stay disabled while the first load runs; sourceVentas_SourceChanged turns them
   // back on.
   this.SelectorFecha.SetEnabled(false);
   this.SelectorTipoDocumento.SetEnabled(false);
   this.CheckVerVentasModoTraining.IsChecked = Filtro.ModoTraining;

   this.SourceVentas.Load(Filtro);
  }

  void BarraTitulo_OnClose(object sender, EventArgs e)
  {
   // Only sets the cancellation flag, and only while a query is running; the source itself is
   // kept.
   if (this.SourceVentas != null && this.SourceVentas.IsExecutingConsulta) this.SourceVentas.IsCancelled = true;
  }

  void ToolBarSelectorFecha_OnPeriodoChanged(object sender, PeriodoSelectedEventArgs e)
  {
   this.Filtro.FechaInicio = e.FechaInicio;
   this.Filtro.FechaFin = e.FechaFin;
   this.SourceVentas.Clear();
   this.SelectorFecha.SetEnabled(false);
   this.SelectorTipoDocumento.SetEnabled(false);
   this.SourceVentas.Load(this.Filtro);
  }

  void SelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
  {
   // The set is replaced, not merged, so types unchecked in the selector drop out of the filter.
   Filtro.TiposDocumento.Clear();
   foreach(int tipoDocumento in e.TiposDocumento)
    Filtro.TiposDocumento.Add(tipoDocumento);

   this.SourceVentas.Clear();
   this.SelectorFecha.SetEnabled(false);
   this.SelectorTipoDocumento.SetEnabled(false);
   this.SourceVentas.Load(this.Filtro);
  }

  void lookUpSeccion_Click(object sender, System.EventArgs e)
  {
   // A non-null region means one is already shown, so repeated clicks open nothing new.
   if (this.RegionBusquedaSeccion == null)
   {
    this.RegionBusquedaSeccion = new RegionBusquedaSeccion();
    this.RegionBusquedaSeccion.OnClosed += new EventHandler(RegionBusquedaSeccion_OnClosed);
    this.RegionBusquedaSeccion.OnSeccionSeleccionada += new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);

    this.ShowRegion(this.RegionBusquedaSeccion as UIElement);
   }
  }

  void RegionBusquedaSeccion_OnSeccionSeleccionada(object sender, SeccionSeleccionadaEventArgs e)
  {
   // Teardown comes before the filter changes: hide the region, unhook both handlers and clear the
   // reference so the next lookup click can open a fresh one.
   if (this.RegionBusquedaSeccion != null)
   {
    this.HideRegion(this.RegionBusquedaSeccion as UIElement);
    this.RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
    this.RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
    this.RegionBusquedaSeccion = null;

    if (this.Filtro != null)
    {
     this.Filtro.Seccion = e.Seccion;
     // Section and family are exclusive: choosing a section clears the family, and both captions
     // are refreshed before the reload.
     this.Filtro.Familia = null;
     this.RefreshLookUpSeccion();
     this.RefreshLookUpFamilia();
     if (this.SourceVentas != null)
     {
      this.SourceVentas.Clear();
      this.SelectorFecha.SetEnabled(false);
      this.SelectorTipoDocumento.SetEnabled(false);
      this.SourceVentas.Load(this.Filtro);
     }
    }
   }
  }

  void RegionBusquedaSeccion_OnClosed(object sender, EventArgs e)
  {
   // Closing without a choice tears the region down the same way but leaves the filter and the
   // loaded data untouched.
   if (this.RegionBusquedaSeccion != null)
   {
    this.HideRegion(this.RegionBusquedaSeccion as UIElement);
    this.RegionBusquedaSeccion.OnClosed -= new EventHandler(RegionBusquedaSeccion_OnClosed);
    this.RegionBusquedaSeccion.OnSeccionSeleccionada -= new EventHandler<SeccionSeleccionadaEventArgs>(RegionBusquedaSeccion_OnSeccionSeleccionada);
    this.RegionBusquedaSeccion = null;
   }
  }

  void btQuitarFiltroSeccion_Click(object sender, EventArgs e)
  {
   // Nothing reloads when no section is set, and clearing the section leaves the family as it is.
   if (this.Filtro != null && this.Filtro.Seccion != null)
   {
    this.Filtro.Seccion = null;
    if (this.SourceVentas != null)
    {
     this.SourceVentas.Clear();
     this.SelectorFecha.SetEnabled(false);
     this.SelectorTipoDocumento.SetEnabled(false);
     this.SourceVentas.Load(Filtro);
    }
    this.RefreshLookUpSeccion();
   }
  }

  void lookUpFamilia_Click(object sender, System.EventArgs e)
  {
   if (this.RegionBusquedaFamilia == null)
   {
    this.RegionBusquedaFamilia = new RegionBusquedaFamilia();
    this.RegionBusquedaFamilia.OnClosed += new EventHandler(RegionBusquedaFamilia_OnClosed);
    this.RegionBusquedaFamilia.OnFamiliaSeleccionada += new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);

    this.ShowRegion(this.RegionBusquedaFamilia as UIElement);
   }
  }

  void RegionBusquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
  {
   if (this.RegionBusquedaFamilia != null)
   {
    this.RegionBusquedaFamilia.OnClosed -= new EventHandler(RegionBusquedaFamilia_OnClosed);
    this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);
    this.HideRegion(this.RegionBusquedaFamilia as UIElement);
    this.RegionBusquedaFamilia = null;
    if (this.Filtro != null)
    {
     this.Filtro.Familia = e.Familia;
     // Choosing a family clears the section, mirroring the section handler.
     this.Filtro.Seccion = null;
     this.RefreshLookUpFamilia();
     this.RefreshLookUpSeccion();
     if (this.SourceVentas != null)
     {
      this.SourceVentas.Clear();
      this.SelectorFecha.SetEnabled(false);
      this.SelectorTipoDocumento.SetEnabled(false);
      this.SourceVentas.Load(this.Filtro);
     }
    }
   }
  }

  void RegionBusquedaFamilia_OnClosed(object sender, EventArgs e)
  {
   if (this.RegionBusquedaFamilia != null)
   {
    this.RegionBusquedaFamilia.OnClosed -= new EventHandler(RegionBusquedaFamilia_OnClosed);
    this.RegionBusquedaFamilia.OnFamiliaSeleccionada -= new EventHandler<FamiliaSeleccionadaEventArgs>(RegionBusquedaFamilia_OnFamiliaSeleccionada);
    this.HideRegion(this.RegionBusquedaFamilia as UIElement);
    this.RegionBusquedaFamilia = null;
   }
  }

  void btQuitarFiltroFamilia_Click(object sender, EventArgs e)
  {
   // Same rule as the section button: with no family set there is no reload.
   if (this.Filtro != null && this.Filtro.Familia != null)
   {
    this.Filtro.Familia = null;
    if (this.SourceVentas != null)
    {
     this.SourceVentas.Clear();
     this.SelectorFecha.SetEnabled(false);
     this.SelectorTipoDocumento.SetEnabled(false);
     this.SourceVentas.Load(Filtro);
    }
    this.RefreshLookUpFamilia();
   }
  }

  void RefreshLookUpSeccion()
  {
   // The caption is empty when there is no filter, no section, or a section whose description is
   // null, which the ?? covers.
   string descripcionSeccion = "";
   if (this.Filtro != null && this.Filtro.Seccion != null) 
    descripcionSeccion = this.Filtro.Seccion.Descripcion;

   this.lookUpSeccion.Caption = descripcionSeccion ?? "";
  }

  void RefreshLookUpFamilia()
  {
   string descripcionFamilia = "";
   if (this.Filtro != null && this.Filtro.Familia != null)
    descripcionFamilia = this.Filtro.Familia.Descripcion;

   this.lookUpFamilia.Caption = descripcionFamilia ?? "";
  }

  void CheckVerVentasModoTraining_Click(object sender, RoutedEventArgs e)
  {
   // Copies the checkbox state into the filter and reloads the source with it.
   this.Filtro.ModoTraining = this.CheckVerVentasModoTraining.IsChecked.Value;
   SourceVentas.Load(Filtro);
  }

  /// <summary>
  /// The only place the selectors are re-enabled, which ends each disable-and-load sequence.
  /// </summary>
  void sourceVentas_SourceChanged(object sender, SourceChangedEventArgs e)
  {
   this.SelectorFecha.SetEnabled(true);
   this.SelectorTipoDocumento.SetEnabled(true);
  }

  public override IInformeEstadistica GenerarInforme(out string tituloInforme)
  {
   // Returns the localized title through the out parameter and a report built over the loaded
   // source, so it reflects whatever filter was last applied.
   tituloInforme = DRADEVO.Recursos.Strings.Get("sVentasPorArticulo");
   InformeVentaArticulo report = new InformeVentaArticulo(this.SourceVentas, 1000, Base.Dispositivos.ExternalPrinterConfiguration.IsDefaultReportPrinter);
   return report;
  }

  /// <summary>
  /// Open search regions; each is null while none of its kind is shown.
  /// </summary>
  private IRegionBusquedaSeccion RegionBusquedaSeccion { get; set; }
  private IRegionBusquedaFamilia RegionBusquedaFamilia { get; set; }
 }
}
