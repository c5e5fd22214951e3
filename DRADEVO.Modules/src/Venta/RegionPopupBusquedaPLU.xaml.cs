/*
 * Popup that looks up one article by PLU, scoped to the terminal's section, or by code, and
 * searches on every text change. Results come back through BusquedaArticuloPorReferencia's
 * finished event, are stored in resultBusqueda and shown in panelArticulo. The OK button, a click
 * on the article panel or a keyboard exit then raises OnArticuloSeleccionado if an article was
 * found. Otherwise the popup closes through SendClosed.
 */
namespace DRADEVO.Modules.Venta
{
 using System.Windows;
 using System.Windows.Controls;
 using System.Windows.Input;
 using DRADEVO.Base;
 using DRADEVO.Controls;
 using DRADEVO.Model;
 using DRADEVO.Recursos;
 using EPELSA;
 using System.Windows.Media.Animation;
 using System;
 using System.Windows.Threading;
 using System.Threading;
 using DRADEVO.Entities;

 public partial class RegionPopupBusquedaPLU : UserControl, IRegionPopupBusquedaPLU
 {
  public event EventHandler<ArticuloSeleccionadoEventArgs> OnArticuloSeleccionado;
  public event EventHandler OnClosed;

  /// <summary>
  /// Section of this terminal, read on Loaded; PLU searches made before that use 0.
  /// </summary>
  int idMostrador;
  bool isRegionVisible;
  private BusquedaArticuloPorReferencia busquedaReferencia;
  enum TipoBusqueda
  {
   PLU,
   Codigo
  }
  TipoBusqueda tipoBusqueda;
  /// <summary>
  /// Holds the most recent search result; it is cleared when the text is emptied.
  /// </summary>
  ResultBusquedaArticulo resultBusqueda;
   
  public RegionPopupBusquedaPLU()
  {
   InitializeComponent();

   tboxCodigo.TextChanged += tboxCodigo_TextChanged;
   tboxCodigo.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tboxCodigo_OnExitPorTeclado);
   btOk.Click += btOk_Click;
   panelArticulo.Click += btOk_Click;
   
   busquedaReferencia = new BusquedaArticuloPorReferencia();
   busquedaReferencia.OnBusquedaFinalizada += busquedaReferencia_OnBusquedaFinalizada;

   Panel.OnPanelClosed += (sender, e) => { SendClosed(); };

   this.Loaded += RegionPopupBusquedaPLU_Loaded;
  }

  private void RegionPopupBusquedaPLU_Loaded(object sender, RoutedEventArgs e)
  {
   var serviceSistema = Container.Instance.Get<IDataServiceSistema>();
   idMostrador = serviceSistema.GetTerminal().IdSeccion;
  }

  public void SetBusquedaPLU(string texto)
  {
   tbTitulo.Text = Strings.Get("sPLU");
   // The search type is set before the text because assigning the text can trigger a search that
   // reads tipoBusqueda.
   tipoBusqueda = TipoBusqueda.PLU;
   tboxCodigo.UnMaskedText = texto;
  }

  public void SetBusquedaCodigo(string texto)
  {
   tbTitulo.Text = Strings.Get("sCodigo");
   tipoBusqueda = TipoBusqueda.Codigo;
   tboxCodigo.UnMaskedText = texto;
  }

  void tboxCodigo_TextChanged(object sender, TextChangedEventArgs e)
  {
   // An empty box clears both the displayed item and resultBusqueda.
   if (!string.IsNullOrEmpty(tboxCodigo.Text))
   {
    if (tipoBusqueda == TipoBusqueda.PLU)
     busquedaReferencia.BuscarPLU(tboxCodigo.Text, idMostrador);
    else
     busquedaReferencia.BuscarCodigo(tboxCodigo.Text);
   }
   else
   {
    resultBusqueda = null;
    panelArticulo.DataContext = null;
   }
  }

  void busquedaReferencia_OnBusquedaFinalizada(object sender, BusquedaArticuloFinalizadaEventArgs e)
  {
   this.resultBusqueda = e.Result;
   panelArticulo.DataContext = resultBusqueda;
  }

  #region IRegionPopupBusquedaPLU

  public bool IsRegionVisible
  {
   get
   {
    return isRegionVisible;
   }
   set
   {
    if (isRegionVisible != value)
    {
     isRegionVisible = value;
     // Focus is requested before Show, but FocusTextBox defers it to idle priority.
     if (isRegionVisible == true)
     {
      FocusTextBox();
      Panel.Show();
     }
     else
      Panel.Hide();
    }
   }
  }

  public bool PosicionFlechaArriba
  {
   get
   {
    return Panel.PosicionFlecha == PosicionFlecha.Arriba;
   }
   set
   {
    // With the arrow at the top the canvas has no offset; with the arrow at the bottom it shifts
    // 20 right and 10 up.
    if (value == true)
    {
     Panel.PosicionFlecha = PosicionFlecha.Arriba;
     canvasPanel.Margin = new Thickness(0, 0, 0, 0);
    }
    else
    {
     Panel.PosicionFlecha = PosicionFlecha.Abajo;
     canvasPanel.Margin = new Thickness(20, -10, 0, 0);
    }
   }
  }
  #endregion

  void btOk_Click(object sender, RoutedEventArgs e)
  {
   // With no found article the button acts as a close.
   if (resultBusqueda != null && resultBusqueda.IsArticuloEncontrado)
    SendArticuloSeleccionado(resultBusqueda.IdArticulo, resultBusqueda.Descripcion);
   else
    SendClosed();
  }
   
  void tboxCodigo_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
  {
   if (resultBusqueda != null && resultBusqueda.IsArticuloEncontrado)
   {
    // Unlike the OK button, the keyboard exit hides the popup itself before reporting the article.
    this.IsRegionVisible = false;
    SendArticuloSeleccionado(resultBusqueda.IdArticulo, resultBusqueda.Descripcion);
   }
   else
    SendClosed();
  }
   
  void FocusTextBox()
  {
   // Runs at SystemIdle so that focus and caret placement happen after pending layout and
   // rendering; the caret goes to the end of the existing text.
   this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (ThreadStart)delegate()
   {
    Keyboard.Focus(tboxCodigo);
    tboxCodigo.SelectionStart = tboxCodigo.Text.Length;
    tboxCodigo.SelectionLength = 0;
   });
  }

  public void SendArticuloSeleccionado(int idArticulo, string descripcion)
  {
   if (OnArticuloSeleccionado != null)
    OnArticuloSeleccionado(this, new ArticuloSeleccionadoEventArgs(idArticulo, descripcion));
  }

  void SendClosed()
  {
   // Clearing the text leaves the box empty for the next opening before OnClosed is raised; this
   // also runs when Panel.OnPanelClosed fires.
   tboxCodigo.UnMaskedText = "";
   this.IsRegionVisible = false;
   if (OnClosed != null)
    OnClosed(this, new EventArgs());
  }
 }
}
