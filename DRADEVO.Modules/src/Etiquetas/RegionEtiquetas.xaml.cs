/*
 * Hosts the label-template screen, which holds a template search list, an editor with its toolbar
 * and a print preview; RegionVisible decides which of the three is shown. Inicializar must run
 * before use: it wires the child regions' events, the toolbar commands and the shared label
 * printer's error event, and sets a ControllerEtiqueta as DataContext. The controller's visibility
 * flags then decide which side panel covers the editor. Choosing or creating a template loads it
 * into the editor, and toolbar commands save, delete, export, preview or toggle full screen. The
 * title bar's close button steps back one level at a time, and the answers to confirmation dialogs
 * arrive in viewManager_OnMessageBoxClosed, matched by the Guid that ShowMessageBox returned.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Model;
using DRADEVO.Base.Dispositivos;
using DRADEVO.Recursos;
using DRADEVO.Modules.Configuracion;

namespace DRADEVO.Modules.Etiquetas
{
    public partial class RegionEtiquetas : UserControl, IRegionEtiquetas, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field of RegionVisible; set it only through the property so that the child
        /// regions' visibility follows it.
        /// </summary>
        private enumRegionEtiquetaVisible regionVisible;
        private DRADEVO.Base.IViewManager viewManager;
        public event EventHandler OnClosed;
        /// <summary>
        /// Id returned by ShowMessageBox for the save-changes dialog.
        /// viewManager_OnMessageBoxClosed receives every message box that closes, so it compares
        /// against this id to know the answer is about saving.
        /// </summary>
        private Guid messageBoxGuardar;
        /// <summary>
        /// Id of the delete confirmation, matched the same way in viewManager_OnMessageBoxClosed.
        /// </summary>
        private Guid messageBoxBorrar;
        /// <summary>
        /// Folder chosen in the directory selector. btConfirmarExportar_Click reads it, so
        /// regionSeleccionDirectorio_OnDirectorioSeleccionado must have set it before the export
        /// balloon is confirmed.
        /// </summary>
        private DirectoryInfo directorioSelected;
        /// <summary>
        /// The toolbar's Guardar command, looked up once in Inicializar so its enabled state can be
        /// switched as the template is edited, saved or reopened.
        /// </summary>
        private Comando comandoGuardar;

        public RegionEtiquetas()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Wires the screen. RegionVisible is set last, so the first visibility switch happens only
        /// after every handler and the controller are in place.
        /// </summary>
        public void Inicializar()
        {
            BarraTitulo.Titulo = Strings.Get("sEtiquetas");
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            btConfirmarExportar.Content = Strings.Get("sExportar");

            viewManager = Container.Instance.Get<IViewManager>();
            viewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(viewManager_OnMessageBoxClosed);
            toolbarEdicionEtiquetas.Comandos = new ComandosEdicionEtiquetas();
            comandoGuardar = toolbarEdicionEtiquetas.Comandos.FirstOrDefault(c => c.Id == ComandosEdicionEtiquetas.CMD_GUARDAR);
            regionEdicionEtiquetas.editorEtiqueta.OnPlantillaModificada += new PropertyChangedEventHandler(editorEtiqueta_OnPlantillaModificada);
            regionBusquedaCodigoBarra.OnCodigoBarrasSeleccionado += new EventHandler<CodigoBarrasSeleccionadoEventArgs>(regionBusquedaCodigoBarra_OnCodigoBarrasSeleccionado);
            regionBusquedaCodigoBarra.OnClosed += new EventHandler(regionBusquedaCodigoBarra_OnClosed);
            regionBusquedaCamposDisponibles.OnCampoDisponibleSeleccionado += new EventHandler<CampoDisponibleSeleccionadoEventArgs>(regionBusquedaCamposDisponibles_OnCampoDisponibleSeleccionado);
            regionBusquedaCamposDisponibles.OnClosed += new EventHandler(regionBusquedaCamposDisponibles_OnClosed);
            regionBusquedaEtiqueta.OnEtiquetaSeleccionada += new EventHandler<EtiquetaSeleccionadaEventArgs>(regionBusquedaEtiqueta_OnEtiquetaSeleccionada);
            regionBusquedaEtiqueta.OnClosed += new EventHandler(regionBusquedaEtiqueta_OnClosed);
            regionBusquedaEtiqueta.btNuevo.Click += new RoutedEventHandler(btNuevo_Click);

            // The printer is a static shared instance. Delegate removal matches on target and
            // method, so removing first keeps this control from being subscribed twice when
            // Inicializar runs again; RegionEtiquetas_OnClosed removes it on close.
            if (DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas != null)
            {
                // Eliminar el manejador de eventos pues puede estar ya asignada
                DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas.OnError -= new DRADEVO.Base.Dispositivos.ErrorDispositivoEventHandler(impresora_OnError);
                DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas.OnError += new DRADEVO.Base.Dispositivos.ErrorDispositivoEventHandler(impresora_OnError);
            }

            btnImprimirVistaPrevia.Content = Strings.Get("sImprimir");

            // Controller reads DataContext, so it returns null until this line has run; every
            // handler below goes through it.
            this.DataContext = new ControllerEtiqueta();
            Controller.PropertyChanged += new PropertyChangedEventHandler(ControllerEtiqueta_PropertyChanged);
            Controller.ToolBarEdicionEtiquetas = toolbarEdicionEtiquetas;
            Controller.RegionEtiquetas = this;
            // Subscribing to its own OnClosed detaches the printer handler whenever SendOnClosed
            // fires, whether the close comes from the search region or from the title bar.
            this.OnClosed += new EventHandler(RegionEtiquetas_OnClosed);

            // La pantalla empieza en la búsqueda de plantillas.
            RegionVisible = enumRegionEtiquetaVisible.Plantillas;
        }

        /// <summary>
        /// Detaches impresora_OnError from the shared printer so that printer errors stop reaching
        /// a screen that is closed.
        /// </summary>
        void RegionEtiquetas_OnClosed(object sender, EventArgs e)
        {
            if (DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas != null)
            {
                // Eliminar el manejador de eventos pues puede estar ya asignada
                DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas.OnError -= new DRADEVO.Base.Dispositivos.ErrorDispositivoEventHandler(impresora_OnError);
            }
        }

        /// <summary>
        /// Selects which of the three screens is shown. The setter shows the matching region, hides
        /// the others and then raises PropertyChanged, even when the value has not changed.
        /// </summary>
        public enumRegionEtiquetaVisible RegionVisible
        {
            get { return this.regionVisible; }

            set
            {
                this.regionVisible = value;

                switch (RegionVisible)
                { 
                    case enumRegionEtiquetaVisible.Plantillas:

                        // Mostramos la región de la búsqueda de las plantillas.
                        regionBusquedaEtiqueta.Show();

                        // Ocultamos las regiones toolbar y edición para mostrar la búsqueda de las plantillas.
                        toolbarEdicionEtiquetas.Visibility = Visibility.Hidden;
                        this.toolbarVistaPrevia.Visibility = Visibility.Hidden;
                        regionEdicionEtiquetas.Visibility = Visibility.Hidden;
                        regionVistaPrevia.Visibility = Visibility.Hidden;
                        break;

                    case enumRegionEtiquetaVisible.Editor:

                        // Ocultamos la región de la búsqueda de la plantilla para mostrar la región de edición.
                        regionBusquedaEtiqueta.Hide();

                        // Ocultamos la región del editor de etiquetas dejando visible la toolbar de edición.
                        if (!Controller.IsPantallaCompleta)
                        {
                            toolbarEdicionEtiquetas.Visibility = Visibility.Visible;
                        }

                        regionEdicionEtiquetas.Visibility = Visibility.Visible;

                        // Deshabilitamos el comando guardar para cuando entramos a la plantilla.
                        comandoGuardar.IsEnabled = false;
                        // Clearing IsModified here is what lets the close button leave without
                        // asking; anything set on the template before this point is treated as
                        // already saved; closing the preview puts both back (BarraTitulo_OnClose).
                        regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified = false;

                        // Ocultamos la región toolbar y región vista previa.
                        this.toolbarVistaPrevia.Visibility = Visibility.Hidden;
                        regionVistaPrevia.Visibility = Visibility.Hidden;
                        break;

                    // regionBusquedaEtiqueta is left as it is here; preview is reached from the
                    // editor's toolbar, where entering the editor has already hidden the search.
                    case enumRegionEtiquetaVisible.VistaPrevia:

                        // Mostramos la región de vista previa de la etiqueta.
                        this.toolbarVistaPrevia.Visibility = Visibility.Visible;
                        this.regionVistaPrevia.Visibility = Visibility.Visible;

                        // Ocultamos la región de la edición y su toolbar.
                        toolbarEdicionEtiquetas.Visibility = Visibility.Hidden;
                        regionEdicionEtiquetas.Visibility = Visibility.Hidden;
                        break;
                }

                SendPropertyChanged("RegionVisible");
            }
        }

        /// <summary>
        /// Casts DataContext, so it is null before Inicializar assigns it, and a DataContext of any
        /// other type would throw InvalidCastException.
        /// </summary>
        public ControllerEtiqueta Controller
        {
            get
            {
                if (this.DataContext != null)
                    return (ControllerEtiqueta)this.DataContext;

                return null;
            }
        }

        private void regionBusquedaCamposDisponibles_OnClosed(object sender, EventArgs e)
        {
            // Ocultar la busqueda de campos disponibles
            Controller.IsRegionBusquedaCamposDisponiblesVisible = false;
        }

        /// <summary>
        /// Binds the chosen field to the element selected in the editor: its two ids plus a
        /// bracketed placeholder text, so a field described as Lote shows as [Lote]. It then marks
        /// the current record modified and redraws the editor.
        /// </summary>
        private void regionBusquedaCamposDisponibles_OnCampoDisponibleSeleccionado(object sender, CampoDisponibleSeleccionadoEventArgs e)
        {
            regionEdicionEtiquetas.editorEtiqueta.ElementoSelected.IdCampoDisponible = e.CampoDisponible.IdCampo;
            regionEdicionEtiquetas.editorEtiqueta.ElementoSelected.IdCampoTrazabilidad = e.CampoDisponible.IdCampoTrazabilidad;
            regionEdicionEtiquetas.editorEtiqueta.ElementoSelected.Valor = "[" + e.CampoDisponible.Descripcion + "]";
            // Ocultar la busqueda de campos disponibles
            Controller.IsRegionBusquedaCamposDisponiblesVisible = false;
            Controller.ModelEtiqueta.Ficha.Current.IsModified = true;
            this.regionEdicionEtiquetas.editorEtiqueta.Visualizar();
        }

        private void regionBusquedaCodigoBarra_OnClosed(object sender, EventArgs e)
        {
            // Ocultar la busqueda de código de barras
            Controller.IsRegionBusquedaCodigoBarrasVisible = false;
        }

        /// <summary>
        /// Cancelling the search adds nothing, because the barcode element is created only when a
        /// code is chosen.
        /// </summary>
        private void regionBusquedaCodigoBarra_OnCodigoBarrasSeleccionado(object sender, CodigoBarrasSeleccionadoEventArgs e)
        {
            // El elemento de código de barras se añade, seleccionado, sólo cuando se elige el código.
            regionEdicionEtiquetas.editorEtiqueta.AddElemento(DRADEVO.Entities.TipoElementoEtiqueta.CodigoBarras);
            regionEdicionEtiquetas.editorEtiqueta.ElementoSelected.ConfigCodigoBarras = e.CodigoBarras;
            // Ocultar la busqueda de código de barras
            Controller.IsRegionBusquedaCodigoBarrasVisible = false;
            Controller.ModelEtiqueta.Ficha.Current.IsModified = true;
            regionEdicionEtiquetas.editorEtiqueta.Visualizar();
        }

        /// <summary>
        /// Closing the template search closes the whole screen, since the search is the top level
        /// of it.
        /// </summary>
        private void regionBusquedaEtiqueta_OnClosed(object sender, EventArgs e)
        {
            SendOnClosed();
        }

        /// <summary>
        /// Makes the chosen template current in both the model and the editor, loads it, then
        /// switches to Editor. That switch clears IsModified, so loading the template does not
        /// count as an edit.
        /// </summary>
        private void regionBusquedaEtiqueta_OnEtiquetaSeleccionada(object sender, EtiquetaSeleccionadaEventArgs e)
        {
            Controller.ModelEtiqueta.Ficha.ChangeCurrent(e.Plantilla);

            this.regionEdicionEtiquetas.editorEtiqueta.Plantilla = e.Plantilla;

            // Mostramos la edicion de etiqueta
            this.regionEdicionEtiquetas.editorEtiqueta.CargarPlantilla(new LoaderPlantillaSQL(), new LoaderDataSourceEtiqueta());

            RegionVisible = enumRegionEtiquetaVisible.Editor;
        }

        private void btNuevo_Click(object sender, RoutedEventArgs e)
        {
            NuevaPlantilla();
        }

        /// <summary>
        /// Stores the folder and fills the balloon text with its name through the sExportarEtiqueta
        /// format; no file is written until btConfirmarExportar_Click runs.
        /// </summary>
        private void regionSeleccionDirectorio_OnDirectorioSeleccionado(object sender, DirectorioSeleccionadoEventArgs e)
        {
            // Mostramos el Globo para confirmar la exportación "X" del Label
            this.BallonExportar.Visibility = Visibility.Visible;

            directorioSelected = e.DirectoryInfo;
            tbDescripcionExportar.Text = string.Format(Strings.Get("sExportarEtiqueta"), this.directorioSelected.Name);
        }

        /// <summary>
        /// Hides the balloon and the folder selector, then writes the editor's template as XML to
        /// the .lbl file. A null or empty description splits into one empty piece, so the file
        /// becomes C:\Etiquetas\.lbl.
        /// </summary>
        private void btConfirmarExportar_Click(object sender, RoutedEventArgs e)
        {
            this.BallonExportar.Visibility = Visibility.Hidden;
            Controller.IsRegionSeleccionDirectorioVisible = false;
            // The file name is the template description plus .lbl; with a description of Caja and
            // folder C:\Etiquetas the file is C:\Etiquetas\Caja.lbl. Characters not valid in file
            // names are replaced by _.
            string nombreArchivo = string.Join("_", (regionEdicionEtiquetas.editorEtiqueta.Plantilla.Descripcion ?? string.Empty).Split(Path.GetInvalidFileNameChars()));
            string filePath = directorioSelected.FullName + "\\" +  nombreArchivo + ".lbl";

            EtiquetaXmlSerializer imp = new EtiquetaXmlSerializer();
            imp.Save((DRADEVO.Entities.PlantillaEtiqueta)regionEdicionEtiquetas.editorEtiqueta.Plantilla, filePath);
            viewManager.ShowMessageBox(MessageType.Information, Strings.Get("sEtiquetaExportada"));
        }

        /// <summary>
        /// Each visibility flag on the controller swaps the editor and its toolbar for one side
        /// panel and back again; property names other than these three are ignored.
        /// </summary>
        private void ControllerEtiqueta_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRegionBusquedaCodigoBarrasVisible")
            {
                if (Controller.IsRegionBusquedaCodigoBarrasVisible)
                {
                    regionEdicionEtiquetas.Visibility = Visibility.Hidden;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Hidden;
                    regionBusquedaCodigoBarra.Show();
                }
                else
                {
                    regionEdicionEtiquetas.Visibility = Visibility.Visible;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Visible;
                    regionBusquedaCodigoBarra.Hide();
                }
            }
            else if (e.PropertyName == "IsRegionBusquedaCamposDisponiblesVisible")
            {
                if (Controller.IsRegionBusquedaCamposDisponiblesVisible)
                {
                    regionEdicionEtiquetas.Visibility = Visibility.Hidden;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Hidden;
                    regionBusquedaCamposDisponibles.Show();
                }
                else
                {
                    regionEdicionEtiquetas.Visibility = Visibility.Visible;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Visible;
                    regionBusquedaCamposDisponibles.Hide();
                }
            }
            else if (e.PropertyName == "IsRegionSeleccionDirectorioVisible")
            {
                if (Controller.IsRegionSeleccionDirectorioVisible)
                {
                    regionEdicionEtiquetas.Visibility = Visibility.Hidden;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Hidden;
                    this.regionSeleccionDirectorio.Visibility = Visibility.Visible;
                }
                else
                {
                    regionSeleccionDirectorio.Visibility = Visibility.Hidden;
                    regionEdicionEtiquetas.Visibility = Visibility.Visible;
                    toolbarEdicionEtiquetas.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Saving dialog: Yes saves through the editor, and No only clears the current record's
        /// modified flag; either answer returns to the template list. Delete dialog: only Yes
        /// deletes and returns to the list, while No leaves the editor open.
        /// </summary>
        void viewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            if (e.IdMessageBox == messageBoxGuardar)
            {
                if (!e.IsCancelled)
                {
                    regionEdicionEtiquetas.editorEtiqueta.GuardarPlantilla();
                }
                else
                {
                    // Como se ha cancelado la plantilla dejamos el estado de guardado a false.
                    Controller.ModelEtiqueta.Ficha.Current.IsModified = false;
                }

                RegionVisible = enumRegionEtiquetaVisible.Plantillas;
                return;
            }

            if (e.IdMessageBox == messageBoxBorrar)
            {
                if (!e.IsCancelled)
                {
                    Controller.ModelEtiqueta.Borrar();
                    RegionVisible = enumRegionEtiquetaVisible.Plantillas;
                }
                return;
            }
        }

        /// <summary>
        /// Handles the edit toolbar's commands by their ids; ids that are not listed do nothing.
        /// </summary>
        private void ToolBarEdicionEtiquetas_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case ComandosEdicionEtiquetas.CMD_NUEVO:
                    NuevaPlantilla();
                    // NuevaPlantilla switches to Editor, and that switch disables Guardar, so
                    // Guardar has to be enabled after the call.
                    comandoGuardar.IsEnabled = true;
                    break;

                case ComandosEdicionEtiquetas.CMD_GUARDAR:
                    // Comprueba que tenga una descripción antes de guardar.
                    if (String.IsNullOrEmpty(regionEdicionEtiquetas.editorEtiqueta.Plantilla.Descripcion))
                    {
                        viewManager.ShowMessagePopup(Strings.Get("sDebeEntrarUnaDescripcion"), DRADEVO.Base.MessagePopupType.Warning);
                    }
                    else
                    {
                        // Saves only when the description is not empty. Afterwards Guardar is
                        // disabled and IsModified is cleared, so the close button goes back to the
                        // list without asking.
                        Controller.ModelEtiqueta.Ficha.Save();
                        comandoGuardar.IsEnabled = false;
                        regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified = false;
                    }
                    break;

                case ComandosEdicionEtiquetas.CMD_BORRAR:
                    // Confirma el borrado de la plantilla.
                    messageBoxBorrar = this.viewManager.ShowMessageBox(MessageType.Confirmation, Strings.Get("sSi"), MessageBoxColorButton.Red, Strings.Get("sNo"), MessageBoxColorButton.Blue, Strings.Get("sDeseaBorrarEtiqueta"));
                    break;

                case ComandosEdicionEtiquetas.CMD_EXPORTAR:
                    // Se elige la carpeta; el globo de exportación confirma.
                    Controller.IsRegionSeleccionDirectorioVisible = true;
                    break;

                case ComandosEdicionEtiquetas.CMD_VISTA_PREVIA:
                    // La vista previa muestra la plantilla tal como está, con los datos de la primera
                    // línea de documento.
                    int primeraLinea = Container.Instance.Get<IDataServiceEtiqueta>().GetPrimeraLineaDocumento(ControlConexion.Instance.IsOnLine);
                    // Clearing first leaves only one preview in the panel after repeated previews.
                    regionVistaPrevia.mainPanel.Children.Clear();
                    regionVistaPrevia.mainPanel.Children.Add(new ImpresorEtiqueta().GenerarVistaPrevia(regionEdicionEtiquetas.editorEtiqueta.Plantilla, primeraLinea));
                    RegionVisible = enumRegionEtiquetaVisible.VistaPrevia;
                    break;

                case ComandosEdicionEtiquetas.CMD_PANTALLA_COMPLETA:
                    // The close button also calls this to leave full screen before it takes any
                    // other step.
                    regionEdicionEtiquetas.SwitchPantallaCompleta();
                    break;
            }
        }

        /// <summary>
        /// Creates a new record in the model, hands it to the editor and loads it, then opens the
        /// editor with the focus on the description box, which must be filled before the template
        /// can be saved or closed normally.
        /// </summary>
        private void NuevaPlantilla()
        {
            Controller.ModelEtiqueta.Nuevo();

            this.regionEdicionEtiquetas.editorEtiqueta.Plantilla = Controller.ModelEtiqueta.Ficha.Current;
            this.regionEdicionEtiquetas.editorEtiqueta.CargarPlantilla(new LoaderPlantillaSQL(), new LoaderDataSourceEtiqueta());

            RegionVisible = enumRegionEtiquetaVisible.Editor;

            this.regionEdicionEtiquetas.tBoxDescripcion.Focus();
        }

        /// <summary>
        /// Any template change other than the grid size enables Guardar; a change to SizeCuadricula
        /// alone leaves Guardar as it is.
        /// </summary>
        void editorEtiqueta_OnPlantillaModificada(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SizeCuadricula")
            {
                comandoGuardar.IsEnabled = true;
            }
        }

        /// <summary>
        /// Prints the current template on the shared label printer, choosing the printer call by
        /// template type. When the first-line lookup returns 0, nothing is printed, and types other
        /// than the three listed print nothing either.
        /// </summary>
        private void btnImprimirVistaPrevia_Click(object sender, RoutedEventArgs e)
        {
            // Se comprueba la primera línea abierta antes de cualquier impresión.
            int primeraLinea = Container.Instance.Get<IDataServiceEtiqueta>().GetPrimeraLineaDocumento(ControlConexion.Instance.IsOnLine);

            if (primeraLinea == 0) return;

            ImpresorEtiqueta impresora = new ImpresorEtiqueta();
            DRADEVO.Entities.IPlantillaEtiqueta plantillaSelected = Controller.ModelEtiqueta.Ficha.Current;

            switch (plantillaSelected.Tipo)
            {
                case DRADEVO.Entities.TipoEtiqueta.Articulo:
                    impresora.ImprimirEtiquetaArticulo(plantillaSelected.Id, primeraLinea, DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas);
                    break;

                // Documento and EnvasadoTotal labels print with sample data that ImpresorEtiqueta
                // generates, not with primeraLinea.
                case DRADEVO.Entities.TipoEtiqueta.Documento:
                    DRADEVO.Entities.Documento documento = impresora.GenerarDocumentoVistaPrevia();
                    impresora.ImprimirEtiquetaTotal(plantillaSelected.Id, documento, DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas);
                    break;

                case DRADEVO.Entities.TipoEtiqueta.EnvasadoTotal:
                    EtiquetaTotal etiqueta = impresora.GenerarEtiquetaTotalEnvasadoVistaPrevia();
                    impresora.ImprimirEtiquetaTotalEnvasado(plantillaSelected.Id, etiqueta, DRADEVO.Base.Dispositivos.ServidorImpresion.ImpresoraEtiquetas);
                    break;
            }
        }

        /// <summary>
        /// Raised by the shared label printer; its message is shown as an error box.
        /// </summary>
        private void impresora_OnError(object sender, DRADEVO.Base.Dispositivos.ErrorDispositivoEventArgs e)
        {
            viewManager.ShowMessageBox(MessageType.Error, e.Message);
        }

        /// <summary>
        /// Steps back one level. From Plantillas it closes the screen. From Editor it first closes
        /// an open folder selector, then leaves full screen, then checks the description and the
        /// save state. From VistaPrevia it returns to the editor.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            switch (RegionVisible)
            {
                case enumRegionEtiquetaVisible.Plantillas:
                    SendOnClosed();
                    break;

                case enumRegionEtiquetaVisible.Editor:

                    if (this.Controller.IsRegionSeleccionDirectorioVisible)
                    {
                        // Ocultar el Globo para confirmar la exportación
                        this.BallonExportar.Visibility = Visibility.Hidden;
                        // Cerrar el Contenedor donde están los directorios a seleccionar
                        Controller.IsRegionSeleccionDirectorioVisible = false;
                    }
                    else
                    {
                        // Vuelve a la pantalla normal
                        if (this.Controller.IsPantallaCompleta)
                        {
                            this.regionEdicionEtiquetas.SwitchPantallaCompleta();

                            return;
                        }

                        if (String.IsNullOrEmpty(regionEdicionEtiquetas.editorEtiqueta.Plantilla.Descripcion))
                        {
                            // Si la descripción está vacía, comprobamos que no sea una plantilla nueva y que no se haya editado.
                            if (regionEdicionEtiquetas.editorEtiqueta.Plantilla.Id == 0 && !regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified)
                            {
                                Controller.ModelEtiqueta.Borrar();
                                RegionVisible = enumRegionEtiquetaVisible.Plantillas;
                            }
                            else
                            {
                                viewManager.ShowMessagePopup(Strings.Get("sDebeEntrarUnaDescripcion"), MessagePopupType.Warning);
                            }
                        }
                        else
                        {
                            // Comprobamos que este guardada, si no lo está lanzamos mensaje de confirmación.
                            if (regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified)
                            {
                                // The answer arrives in viewManager_OnMessageBoxClosed, which
                                // returns to the template list whether the user says yes or no.
                                messageBoxGuardar = this.viewManager.ShowMessageBox(MessageType.Confirmation, Strings.Get("sSi"), MessageBoxColorButton.Green, Strings.Get("sNo"), MessageBoxColorButton.Red, Strings.Get("sDeseaGuardarCambios"));
                            }
                            // Si está guardada enviamos al usuario a la selección de plantilla.
                            else
                            {
                                RegionVisible = enumRegionEtiquetaVisible.Plantillas;
                            }
                        }
                    }
                    break;

                case enumRegionEtiquetaVisible.VistaPrevia:
                    // La vista previa no guarda: el editor recupera el estado modificado y el de Guardar.
                    bool isModified = regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified;
                    bool isGuardarEnabled = comandoGuardar.IsEnabled;
                    RegionVisible = enumRegionEtiquetaVisible.Editor;
                    regionEdicionEtiquetas.editorEtiqueta.Plantilla.IsModified = isModified;
                    comandoGuardar.IsEnabled = isGuardarEnabled;

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Raises OnClosed; RegionEtiquetas_OnClosed is one of its subscribers and detaches the
        /// printer handler.
        /// </summary>
        private void SendOnClosed()
        {
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for bindings; the RegionVisible setter is the only caller in this
        /// class.
        /// </summary>
        private void SendPropertyChanged(string pName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(pName));
            }
        }
    }
}
