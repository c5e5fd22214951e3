/*
 * Implements a sales-document lookup screen with two lists: documents found by the number typed
 * into tbEntrada, and the latest documents. Selecting from either list, or a change in either
 * model source, routes through ShowTiquet, which stores the document in currentDocumento, renders
 * it as a ticket report or a label template, and recomputes which toolbar commands are enabled.
 * The print, ModificarCurrentTiquet and AbonarCurrentTiquet commands all act on currentDocumento.
 * When a payment terminal is present, AbonarCurrentTiquet first voids electronic payments one at a
 * time through modelCobroElectronico, re-entering itself from the transaction callback until none
 * remain. Filters (local or server location, document types, training mode) are written into
 * Controller.Model and then applied through RefreshDocumentos.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Model.Informes;
using DRADEVO.Modules.ConsultaVentas;
using DRADEVO.Modules.Estadistica;
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using SourceChangedEventArgs = DRADEVO.Base.SourceChangedEventArgs;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Lógica de interacción para FrameConsultaVentas.xaml
    /// </summary>
    public partial class FrameConsultaVentas : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Toolbar command set bound to ToolBarDocumento; the constructor seeds it from permissions
        /// and ShowTiquet recomputes its enabled states for each shown document.
        /// </summary>
        private ComandosConsultaVentas comandos;
        /// <summary>
        /// Document currently displayed and targeted by the toolbar commands; only ShowTiquet
        /// assigns it.
        /// </summary>
        private Documento currentDocumento;
        private IPermisosService permisos;
        private IModelEsquemaConfiguracion modelEsquemaConfiguracion;
        private ModelCobroElectronico modelCobroElectronico;
        /// <summary>
        /// Electronic payments whose void transaction was captured, so repeated AbonarCurrentTiquet
        /// calls skip them and move on to the next one.
        /// </summary>
        private List<MedioPagoDocumento> mediosPagoAbonados;

        public FrameConsultaVentas()
        {
            InitializeComponent();

            permisos = Container.Instance.Get<IPermisosService>();
            comandos = new ComandosConsultaVentas();
            // Permission 41 gates AbonarCurrentTiquet, 42 gates ModificarCurrentTiquet and 43
            // gates reprinting; ShowTiquet applies the same mapping per document.
            comandos.EnableAbonar(permisos.GetPermiso(41));
            comandos.EnableModificar(permisos.GetPermiso(42));
            comandos.EnableReimprimir(permisos.GetPermiso(43));
            ToolBarDocumento.ItemsSource = comandos;
            ToolBarDocumento.ComandoSelected += new ComandoSelectedEventHandler(ToolBarDocumento_ComandoSelected);

            // Passes false for the Envasado and AutoServicio types to the selector before its
            // selection event is hooked up.
            FrameSelectorTipoDocumento.SeleccionarTipoDocumento(TipoDocumento.Envasado, false);
            FrameSelectorTipoDocumento.SeleccionarTipoDocumento(TipoDocumento.AutoServicio, false);
            FrameSelectorTipoDocumento.OnTiposDocumentoSeleccionados += new EventHandler<TiposDocumentoSeleccionadosEventArgs>(FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados);

            modelEsquemaConfiguracion = new ModelEsquemaConfiguracion();

            modelCobroElectronico = new ModelCobroElectronico();
            modelCobroElectronico.OnTransactionFinished += new EventHandler<TransactionResultEventArgs>(modelCobroElectronico_OnTransactionFinished);
            mediosPagoAbonados = new List<MedioPagoDocumento>();
            ListBox.ItemSelelected += new ItemSelectedEventHandler(ListBox_ItemSelected);
            ListBoxUltimos.ItemSelelected += new ItemSelectedEventHandler(ListBoxUltimos_ItemSelected);
            btOk.Click += new RoutedEventHandler(btOk_Click);
            Teclado.OnTeclaPulsada += new EventHandler<TeclaPulsadaEventArgs>(Teclado_OnTeclaPulsada);
            tbEntrada.OnExitPorTeclado += new EventHandler<TeclaPulsadaEventArgs>(tbEntrada_OnExitPorTeclado);

            Loaded += new RoutedEventHandler(FrameConsultaVentas_Loaded);
            Unloaded += new RoutedEventHandler(FrameConsultaVentas_Unloaded);

            tbNumeroDoc.Text = Strings.Get("sNumeroDocumento");
            tbUltimos.Text = Strings.Get("sUltimosTiquetsFinalizados");
            btBalanza.Content = Strings.Get("sBalanza");
            btNumero.Content = Strings.Get("sNumero");
            btFecha.Content = Strings.Get("sFecha");
            btHora.Content = Strings.Get("sHora");
            btVendedor.Content = Strings.Get("sVendedor");
            btImporte.Content = Strings.Get("sImporte");
            tbAbonado.Text = Strings.Get("sAbonado");
            tbTituloPerfil.Text = Strings.Get("sPerfil");
            tbCancelada.Text = Strings.Get("sCancelada");
            rbConsultaEnLocal.Content = Strings.Get("sDocumentosEnLocal");
            rbConsultaSobreServidor.Content = Strings.Get("sDocumentosEnServidor");
            chkModoTraining.Content = Strings.Get("sModoTraining");
        }

        void FrameConsultaVentas_Loaded(object sender, RoutedEventArgs e)
        {
            // The training-mode checkbox only appears when the configuration enables training
            // mode.
            chkModoTraining.Visibility = HelperConfigManager.UseTrainingMode ? Visibility.Visible : Visibility.Collapsed;

            // Subscribed on each load and removed in the Unloaded handler, so the singleton does
            // not call back into a frame that is off screen.
            ControlConexion.Instance.OnConnectionChanged += new EventHandler<ConnectionChangedEventArgs>(Instance_OnConnectionChanged);
            // Only terminals with a client-type connection can choose where to search: the radio
            // buttons mirror the current online state and the panel is enabled only while online,
            // so an offline terminal is locked to local documents. Any other terminal always
            // searches locally.
            if (Controller != null && Controller.Model.HasTerminalTipoConexionCliente)
            {
                PanelFiltroConexion.Visibility = Visibility.Visible;
                rbConsultaSobreServidor.IsChecked = ControlConexion.Instance.IsOnLine;
                rbConsultaEnLocal.IsChecked = !ControlConexion.Instance.IsOnLine;
                PanelFiltroConexion.IsEnabled = ControlConexion.Instance.IsOnLine;
                Controller.Model.UbicacionBusquedaDocumentos = ControlConexion.Instance.IsOnLine ? UbicacionDocumento.OnLine : UbicacionDocumento.Local;
            }
            else
            {
                if (Controller != null)
                {
                    Controller.Model.UbicacionBusquedaDocumentos = UbicacionDocumento.Local;
                }
                PanelFiltroConexion.Visibility = Visibility.Collapsed;
            }

            if (Controller != null)
            {
                Controller.Model.SourceDocumentosPorNumero.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceDocumentosPorNumero_SourceChanged);
                Controller.Model.SourceUltimosDocumentos.SourceChanged += new EventHandler<SourceChangedEventArgs>(SourceUltimosDocumentos_SourceChanged);
                // The latest list is loaded on every show; its SourceChanged selects the first one.
                Controller.Model.LoadUltimosDocumentos();
            }

            if (Controller != null)
            {
                // Explicitly selects the first of the latest documents and clears the
                // number-search selection, so the view opens on the newest document (or an empty
                // view when there is none).
                Documento d = Controller.Model.SourceUltimosDocumentos.GetFirst();
                ListBoxUltimos.SelectedItem = d;
                ListBox.SelectedItem = null;
                ShowTiquet(d, false);
            }
            else
            {
                ShowTiquet(null, false);
            }

            // The profile label is refreshed on each load, so the displayed user profile reflects
            // the current user.
            modelEsquemaConfiguracion.RefreshPerfilUsuario();
            tbPerfil.Text = modelEsquemaConfiguracion.LabelPerfilUsuario;

            HelperView.SetFocus(tbEntrada);
        }

        void FrameConsultaVentas_Unloaded(object sender, RoutedEventArgs e)
        {
            ControlConexion.Instance.OnConnectionChanged -= Instance_OnConnectionChanged;
        }

        private DRADEVO.Modules.ConsultaVentas.IControllerConsultaVentas Controller
        {
            // Null whenever the DataContext is not an IControllerConsultaVentas; several handlers
            // check for this before touching the model.
            get { return DataContext as DRADEVO.Modules.ConsultaVentas.IControllerConsultaVentas; }
        }

        private IViewManager ViewManager
        {
            get
            {
                // Resolved from the container on each access rather than cached.
                return Container.Instance.Get<IViewManager>();
            }
        }

        private void ToolBarDocumento_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Command ids map as follows: 30 prints, 10 runs AbonarCurrentTiquet and 20 runs
            // ModificarCurrentTiquet; any other id is ignored.
            switch (e.Comando.Id)
            {
                case 30:
                    {
                        PrintCurrentTiquet();
                        break;
                    }
                case 10:
                    {
                        AbonarCurrentTiquet();
                        break;
                    }
                case 20:
                    {
                        ModificarCurrentTiquet();
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void PrintCurrentTiquet()
        {
            if (Controller == null || Controller.Model == null || currentDocumento == null)
            {
                return;
            }

            // A ticket report is printed through the model, while a label is printed from its
            // template id and document line id, with no copy count involved.
            if (VisualizadorTiquet.Informe != null)
            {
                // Re-renders the document with its copy count incremented, so the printed report
                // carries the new count. ShowTiquet may replace currentDocumento with the object
                // returned by GetDocumentoAVisualizar, or set it to null, which is why it is
                // null-checked again below.
                ShowTiquet(currentDocumento, true);
                bool reimpreso = Controller.Model.ImprimirInforme(currentDocumento, VisualizadorTiquet.Informe);
                if (!reimpreso)
                {
                    // When printing reports failure, the increment is undone and the view
                    // re-rendered, so the copy count only grows for copies actually printed.
                    if (currentDocumento != null)
                    {
                        currentDocumento.NumCopias--;
                    }
                    ShowTiquet(currentDocumento, false);
                }
            }
            else if (VisualizadorTiquet.Etiqueta != null)
            {
                Controller.Model.ImprimirEtiqueta(VisualizadorTiquet.Etiqueta.Plantilla.Id, VisualizadorTiquet.Etiqueta.IdLineaDocumento);
            }

        }

        private void AbonarCurrentTiquet()
        {
            if (currentDocumento != null)
            {
                // With a payment terminal present, each electronic payment (non-empty transaction
                // id) that has not been voided yet gets a void request, and the method returns
                // immediately. modelCobroElectronico_OnTransactionFinished calls back here after
                // each captured void. For example, a document with two card payments takes two
                // void round-trips before ModelAbono.Abonar runs.
                if (DRADEVO.Base.Dispositivos.ExternalDevices.Tef != null)
                {
                    foreach (MedioPagoDocumento medioPago in currentDocumento.MediosPago)
                    {
                        if (!string.IsNullOrEmpty(medioPago.IdTransaccionElectronica) && !mediosPagoAbonados.Contains(medioPago))
                        {
                            modelCobroElectronico.SendVoidTransaction(medioPago);
                            return;
                        }
                    }
                }

                ModelAbono modelAbono = new ModelAbono();
                // Once abonado succeeds, the latest list is reloaded and the document re-rendered,
                // which makes ShowTiquet disable the abonar and modificar commands if the document
                // now has an IdDocumentoAbono.
                bool abonado = modelAbono.Abonar(currentDocumento);
                if (abonado)
                {
                    Controller.Model.LoadUltimosDocumentos();
                    ShowTiquet(currentDocumento, false);
                }
            }
        }

        void modelCobroElectronico_OnTransactionFinished(object sender, TransactionResultEventArgs e)
        {
            // A captured void is recorded and the process resumes with the next payment. A failure
            // shows the terminal's message and stops, leaving the document unchanged.
            if (e.Result.IsCaptured)
            {
                mediosPagoAbonados.Add(e.MedioPagoDocumento);
                AbonarCurrentTiquet();
            }
            else
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, e.Result.Message);
            }
        }

        private void ModificarCurrentTiquet()
        {
            if (currentDocumento == null)
                return;

            ModelAbono model = new ModelAbono();
            ResultEditarDocumento result = model.Editar(currentDocumento);
            // ModelAbono.Editar reports the outcome as an enum value; only OK re-renders the
            // document, and any value not listed here is silently ignored.
            switch (result)
            {
                case ResultEditarDocumento.NOTITULARIDAD:
                    ViewManager.ShowMessageBox(MessageType.WARNING, Strings.Get("sNoPuedeRealizarseAccion"));
                    break;
                case ResultEditarDocumento.NUMERADORNODEFINIDO:
                    ViewManager.ShowMessageBox(MessageType.WARNING, Strings.Get("sSerieNumeroDocumentoNoDefinido"));
                    break;
                case ResultEditarDocumento.OK:
                    ShowTiquet(currentDocumento, false);
                    break;
            }
        }

        void Teclado_OnTeclaPulsada(object sender, TeclaPulsadaEventArgs e)
        {
            // The on-screen keypad's Clear key empties the number field. Any other key, when the
            // field is not focused, moves focus there, and a numeric key also replaces the field's
            // content with that key and puts the caret at the end, so typing starts a new number.
            // Keys pressed while the field already has focus are not handled here.
            if (e.Key == System.Windows.Input.Key.Clear)
            {
                tbEntrada.UnMaskedText = "";
            }
            else
            {
                if (!tbEntrada.IsFocused)
                {
                    HelperView.SetFocus(tbEntrada);
                    if (HelperString.IsNumeric(e.TextoPulsado))
                    {
                        tbEntrada.UnMaskedText = e.TextoPulsado;
                        tbEntrada.SelectionStart = tbEntrada.Text.Length;
                    }
                }
            }
        }

        void tbEntrada_OnExitPorTeclado(object sender, TeclaPulsadaEventArgs e)
        {
            // Pressing Return in the number field runs the same search as the OK button.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btOk_Click(this, new RoutedEventArgs());
            }
        }

        void btOk_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty entry is converted with Convert.ToInt32 and searched; an empty entry
            // clears the number-search results instead.
            if (!string.IsNullOrEmpty(tbEntrada.Text))
            {
                int numeroDoc = Convert.ToInt32(tbEntrada.Text);
                Controller.Model.LoadDocumentosPorNumero(numeroDoc);
            }
            else
            {
                Controller.Model.SourceDocumentosPorNumero.Clear();
            }
        }

        void ListBox_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            // The two lists act as one selection: picking in one clears the other before the
            // document is shown.
            ListBoxUltimos.SelectedItem = null;
            ShowTiquet(e.Value as Documento, false);
        }

        void ListBoxUltimos_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            ListBox.SelectedItem = null;
            ShowTiquet(e.Value as Documento, false);
        }

        void SourceUltimosDocumentos_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Prefers the newest document. If the latest list is empty and nothing is selected in
            // the number list, it falls back to the first number-search result, which may be null
            // and then empties the view.
            Documento item = Controller.Model.SourceUltimosDocumentos.GetFirst();
            if (item != null)
            {
                ListBoxUltimos.SelectedItem = item;
                ListBox.SelectedItem = null;
                ShowTiquet(item, false);
            }
            else if (ListBox.SelectedItem == null)
            {
                item = Controller.Model.SourceDocumentosPorNumero.GetFirst();
                ListBox.SelectedItem = item;
                ShowTiquet(item, false);
            }
        }

        void SourceDocumentosPorNumero_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            // Mirrors SourceUltimosDocumentos_SourceChanged: a number-search hit wins and clears
            // the other selection; with no hit and no selection in the latest list, it falls back
            // to the first latest document.
            Documento item = Controller.Model.SourceDocumentosPorNumero.GetFirst();
            if (item != null)
            {
                ListBox.SelectedItem = item;
                ListBoxUltimos.SelectedItem = null;
                ShowTiquet(item, false);
            }
            else if (ListBoxUltimos.SelectedItem == null)
            {
                item = Controller.Model.SourceUltimosDocumentos.GetFirst();
                ListBoxUltimos.SelectedItem = item;
                ShowTiquet(item, false);
            }
        }

        private void rbConsultaEnLocal_Click(object sender, RoutedEventArgs e)
        {
            if (Controller != null && Controller.Model != null)
            {
                // Both radio buttons are set explicitly, and the lists are reloaded against the
                // newly chosen location.
                rbConsultaSobreServidor.IsChecked = false;
                rbConsultaEnLocal.IsChecked = true;
                Controller.Model.UbicacionBusquedaDocumentos = UbicacionDocumento.Local;
                RefreshDocumentos();
            }
        }

        private void rbConsultaSobreServidor_Click(object sender, RoutedEventArgs e)
        {
            if (Controller != null && Controller.Model != null)
            {
                rbConsultaSobreServidor.IsChecked = true;
                rbConsultaEnLocal.IsChecked = false;
                Controller.Model.UbicacionBusquedaDocumentos = UbicacionDocumento.OnLine;
                RefreshDocumentos();
            }
        }

        private void FrameSelectorTipoDocumento_OnTiposDocumentoSeleccionados(object sender, TiposDocumentoSeleccionadosEventArgs e)
        {
            if (Controller != null)
            {
                // Replaces the model's type filter with exactly the selected types before
                // reloading; an empty selection leaves the filter empty.
                Controller.Model.TiposDocumento.Clear();
                foreach (int tipo in e.TiposDocumento)
                {
                    Controller.Model.TiposDocumento.Add(tipo);
                }

                RefreshDocumentos();
            }
        }

        private void chkModoTraining_Click(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                // The checkbox's checked state becomes the model's training flag, and both lists
                // are reloaded with it.
                Controller.Model.ModoTraining = (sender as CheckBox).IsChecked.Value;
                RefreshDocumentos();
            }
        }

        /// <summary>
        /// Applies changed filters to both lists: the number search is rerun (or cleared when the
        /// field is empty), then the latest list is reloaded.
        /// </summary>
        private void RefreshDocumentos()
        {
            if (!string.IsNullOrEmpty(tbEntrada.Text))
            {
                int numeroDoc = Convert.ToInt32(tbEntrada.Text);
                Controller.Model.LoadDocumentosPorNumero(numeroDoc);
            }
            else
            {
                Controller.Model.SourceDocumentosPorNumero.Clear();
            }

            Controller.Model.LoadUltimosDocumentos();
        }

        /// <summary>
        /// Evento que cambia el filtro del modelo con la conexión de ventas.
        /// Cuando se pasa a off-line, deja de consultar sobre el servidor y vacía las listas de documentos.
        /// </summary>
        private void Instance_OnConnectionChanged(object sender, ConnectionChangedEventArgs e)
        {
            // Only real transitions are handled. Coming back online only re-enables the location
            // panel; the search location stays Local until the user picks the server option again.
            if (e.OldValue == true && e.NewValue == false)
            {
                PanelFiltroConexion.IsEnabled = false;
                rbConsultaSobreServidor.IsChecked = false;
                rbConsultaEnLocal.IsChecked = true;
                Controller.Model.UbicacionBusquedaDocumentos = UbicacionDocumento.Local;
                Controller.Model.SourceDocumentosPorNumero.Clear();
                Controller.Model.SourceUltimosDocumentos.Clear();
            }
            else if (e.OldValue == false && e.NewValue == true)
            {
                PanelFiltroConexion.IsEnabled = true;
            }
        }

        private void ShowTiquet(Documento documento, bool incrementarNumeroCopias)
        {
            // The previous document's panels and rendering are cleared first, so a null or
            // unresolvable document ends with an empty view. On this early return,
            // currentDocumento keeps its previous value.
            panelAbonado.Visibility = Visibility.Collapsed;
            panelCancelada.Visibility = Visibility.Collapsed;
            VisualizadorTiquet.Informe = null;
            VisualizadorTiquet.Etiqueta = null;

            if (Controller == null || Controller.Model == null)
            {
                return;
            }
            if (documento != null)
            {
                // The model supplies the instance to display, which can differ from the list item
                // or be null.
                currentDocumento = Controller.Model.GetDocumentoAVisualizar(documento);
            }
            else
            {
                currentDocumento = null;
            }
            if (currentDocumento != null)
            {
                if (incrementarNumeroCopias)
                {
                    currentDocumento.NumCopias++;
                }

                // AutoServicio and Envasado documents are shown as labels built from a template
                // and the document's first line, rather than as a ticket report. When the model
                // returns no label template, nothing is rendered, but the command states below are
                // still updated.
                bool esEtiqueta = currentDocumento.TipoDocumento == (int)TipoDocumento.AutoServicio || currentDocumento.TipoDocumento == (int)TipoDocumento.Envasado;
                if (esEtiqueta)
                {
                    IPlantillaEtiqueta plantilla = Controller.Model.GetPlantillaEtiqueta(currentDocumento);
                    if (plantilla != null)
                    {
                        // Removes from the template the elements that fall outside it before it is
                        // assigned to the viewer.
                        new ImpresorEtiqueta().EliminarElementosFueraPlantilla(plantilla);

                        VisualizadorTiquet.Etiqueta = new SourcePlantillaEtiqueta()
                        {
                            Plantilla = plantilla,
                            IdLineaDocumento = currentDocumento.Lineas[0].IdLineaDocumento,
                            IsOnline = Controller.Model.IsConsultaOnLine
                        };
                    }
                }
                else
                {
                    PlantillaTiquet plantilla = Controller.Model.GetPlantillaTiquet(currentDocumento);
                    InformeTiquet informe = new InformeTiquet(currentDocumento, plantilla);
                    VisualizadorTiquet.Informe = informe;
                }


                // The credited panel needs a positive IdDocumentoAbono, while the command rules
                // below treat any non-zero value as credited.
                panelAbonado.Visibility = (currentDocumento.IdDocumentoAbono > 0) ? Visibility.Visible : Visibility.Collapsed;
                bool abonado = (currentDocumento.IdDocumentoAbono != 0);
                // Credited documents and labels can be neither credited nor modified. Reprinting
                // follows permission 43, except for a cancelled label, which also shows the
                // cancelled panel and cannot be reprinted. Any other document gets all three
                // commands from permissions 41, 42 and 43.
                if (abonado || esEtiqueta)
                {
                    comandos.EnableAbonar(false);
                    comandos.EnableModificar(false);
                    if (esEtiqueta && currentDocumento.IsCancelado)
                    {
                        panelCancelada.Visibility = Visibility.Visible;
                        comandos.EnableReimprimir(false);
                    }
                    else
                    {
                        comandos.EnableReimprimir(permisos.GetPermiso(43));
                    }
                }
                else
                {
                    comandos.EnableAbonar(permisos.GetPermiso(41));
                    comandos.EnableModificar(permisos.GetPermiso(42));
                    comandos.EnableReimprimir(permisos.GetPermiso(43));
                }
            }
        }
    }
}
