using System;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Utils;
using System.Windows;


namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for FrameEdicionCodigoBarras.xaml
    /// </summary>
    public partial class FrameEdicionCodigoBarras : UserControl
    {
        /// <summary>
        /// The ficha owns the barcode being edited and is the DataContext, so bindings follow
        /// whatever ficha.Current points to.
        /// </summary>
        FichaCodigoBarras ficha;
        ComandosFichaCodBarras comandos;
        ValorCodigoBarras valorIniciales;
        enum TipoMessageBox { none, mboxBorrar, mboxSalir, mboxNuevo }
        TipoMessageBox currentMessageBox;

        /// <summary>
        /// Es el tipo actual del código de barras en proceso de creación (EAN-13...). Esto es necesario porque al cambiar
        /// de código de barras en proceso de creación, guardar, este atributo nos sirve para saber que tipo tiene que mostrar en la Interface agun qie al Ean-13 en proceso de creacion
        /// ya se le asignó otro tipo Code-128, por ejemplo.
        /// </summary>
        string currentTipo;

        /// <summary>
        /// Starts as true so the first call to SetTecladoVisible(false) actually collapses the
        /// keyboard and shrinks nothing; with false the heights would never be set until the
        /// keyboard was shown once.
        /// </summary>
        bool isTecladoVisible = true;

        public FrameEdicionCodigoBarras()
        {
            InitializeComponent();

      
            comandos = new ComandosFichaCodBarras();
            ToolBarFicha.Comandos = comandos;
            this.ToolBarFicha.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFicha_ComandoSelected);

            BarraTitulo.Titulo = Strings.Get("sCodigoBarras");
            tbDescripcion.Text = Strings.Get("sDescripcion");
            tbLabelTipo.Text = Strings.Get("sTipo");
            tbSeleccioneProgramacion.Text = "1. " + Strings.Get("sSeleccioneUnaProgramacion");
            tbPulseDigito.Text = "2. " + Strings.Get("sPulseSobreDigitoAProgramar");

            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            ficha = new FichaCodigoBarras();
            ficha.OnModifiedChanged += ficha_OnModifiedChanged;
            this.DataContext = ficha;
            botTipoCodigoBarras.Click += botTipoCodigoBarras_Click;
            this.PopupTipoCodigoBarras.OnSelected += PopupTipoCodigoBarras_OnSelected;
            tBoxDescripcion.GotFocus += Descripcion_GotFocus;
            tBoxDescripcion.LostFocus += Descripcion_LostFocus;

            PanelSeleccionIniciales.ItemSelected += PanelSeleccionIniciales_ItemSelected;
            barcodeDesigner.ItemSelected += barcodeDesigner_ItemSelected;
            barcodeDesigner2.ItemSelected += barcodeDesigner2_ItemSelected;
            
        }

        #region --[ Metodos públicos ]--

        /// <summary>
        /// Preparamos la Interface. Asignamos el código de barras que vamos a editar y todas sus propiedaeds:tipo,
        /// descripción, mascara...
        /// y actualizamos la vista en consecuencia.
        /// </summary>
        public void Initialize(ConfigCodigoBarras codBarras)
        {
            ficha.Current = codBarras;
            // Kept apart from ficha.Current because Current is replaced on Nuevo and on Close,
            // while new barcodes must keep the type last shown.
            currentTipo = codBarras.Tipo;
            PanelSeleccionIniciales.UnSellectAll();

            // Must run after Current is assigned, since the masks are read from the current
            // barcode.
            SetEdicionEnFuncionDelTipo();
            HelperView.SetFocus(this);                  // para que se capture el teclado
            // Editing an existing barcode starts with the keyboard hidden; a new one shows it
            // because focus goes to the description.
            SetTecladoVisible(false);                   // por defecto esta invisible
        }

        /// <summary>
        /// Crea un nuevo codigo de barras del mismo tipo que el atributo pasado como parámetro.
        /// Actializa la interface en consecuencia.
        /// </summary>
        public void Initialize(string tipo)
        {
            ficha.Nuevo(tipo);
            currentTipo = tipo;
            PanelSeleccionIniciales.UnSellectAll();
            SetEdicionEnFuncionDelTipo();
            HelperView.SetFocus(tBoxDescripcion);
            SetTecladoVisible(true);
        }

        #endregion

        #region --[ Eventos ]--

        /// <summary>
        /// The save command is enabled only while the ficha reports unsaved changes.
        /// </summary>
        private void ficha_OnModifiedChanged(object sender, EnabledChangedEventArgs e)
        {
            comandos.ComandoGuardar.IsEnabled = e.IsEnabled;
        }

        // En función del tipo de codigo de barras (EAN13...) actualizamos la vista.
        private void SetEdicionEnFuncionDelTipo()
        {
            // A type outside these three leaves both designers with whatever masks they had
            // before.
            switch (ficha.Current.Tipo)
            {
                case "EAN-13": SetEdicionEAN13(); break;
                case "GTIN-14": SetEdicionGTIN14(); break;
                case "CODE-128": SetEdicionCODE128(); break;
            }
        }

        // Ajustamos la vista a un codigo de barras de tipo Ean-13
        private void SetEdicionEAN13()
        {
            // Only CODE-128 uses the second designer; the other types hide it and clear its mask.
            barcodeDesigner2.Visibility = Visibility.Collapsed;                 // designador del prefijo

            // asignamos las mascaras con los tamanyos normaizados para todos los códigos de barras del mismo tipo
            barcodeDesigner.Mask = ficha.Current.GetMascaraNormalizadaEAN13();
            barcodeDesigner2.Mask = null;
        }

        // Ajustamos la vista a un codigo de barras de tipo Gtin14
        private void SetEdicionGTIN14()
        {
            barcodeDesigner2.Visibility = Visibility.Collapsed;

            // asignamos las mascaras con los tamanyos normaizados para todos los códigos de barras del mismo tipo
            barcodeDesigner.Mask = ficha.Current.GetMascaraNormalizadaGTIN14();
            barcodeDesigner2.Mask = null;
        }

        // Ajustamos la vista a un codigo de barras de tipo Code-128
        private void SetEdicionCODE128()
        {
            barcodeDesigner2.Visibility = Visibility.Visible;

            // asignamos las mascaras con los tamanyos normaizados para todos los códigos de barras del mismo tipo
            barcodeDesigner.Mask = ficha.Current.GetMascaraNormalizadaCODE128_Parte1();
            barcodeDesigner2.Mask = ficha.Current.GetMascaraNormalizadaCODE128_Parte2();
        }

        // pulsamos sobre un item de la lista de iniciales: ocultamos el teclado y guardamos el valor seleccionado para asignarlo a los digitos
        private void PanelSeleccionIniciales_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            HelperView.SetFocus(PanelSeleccionIniciales);
            SetTecladoVisible(false);

            // The chosen initial stays in effect for every later digit tap until another item is
            // picked; a value that is not a ValorCodigoBarras gives null and later taps do
            // nothing.
            valorIniciales = e.Value as ValorCodigoBarras;
            barcodeDesigner.ClearSelection();
        }

        void barcodeDesigner_ItemSelected(object sender, DRADEVO.Controls.BarCodeItemSelectedEventArgs e)
        {
            // Taps on a digit before any initial has been chosen are ignored.
            if (valorIniciales != null)
            {

                barcodeDesigner.SetValor((int)e.Position, valorIniciales.Inicial);
                // The view and the barcode's mask are updated together so the screen matches what
                // will be saved.
                ficha.Current.SetDigitoMascara(e.Position, valorIniciales.Inicial);
            }
        }

        void barcodeDesigner2_ItemSelected(object sender, DRADEVO.Controls.BarCodeItemSelectedEventArgs e)
        {
            if (valorIniciales != null)
            {
                barcodeDesigner2.SetValor((int)e.Position, valorIniciales.Inicial);
                // Both designers pass their own position to the same SetDigitoMascara, so the
                // positions of the second part are not offset here.
                ficha.Current.SetDigitoMascara(e.Position, valorIniciales.Inicial);
            }
        }

        // hacemos invisible el teclado (dejamos de escribir en el TextBox de la descripcion)
        private void Descripcion_LostFocus(object sender, RoutedEventArgs e)
        {
            SetTecladoVisible(false);
        }

        // hacemos visible el teclado (tenemos el foco en el TextBox de la descripcion)
        private void Descripcion_GotFocus(object sender, RoutedEventArgs e)
        {
            SetTecladoVisible(true);
        }

        // dependiendo del paramatro redimensionamos la altura del panel de las iniciales, mostramos el teclado u ocultamos en consecuencia del parametro de entrada
        private void SetTecladoVisible(bool value)
        {
            if (value && !isTecladoVisible)
            {
                Teclado.Visibility = System.Windows.Visibility.Visible;
                // Heights 350 with the keyboard shown and 540/545 without it; the list and its
                // pager are resized together so the keyboard row fits under them.
                PanelSeleccionIniciales.ListBox.Height = 350;
                PanelSeleccionIniciales.paginador.Height = 350;
            }
            else if (!value && isTecladoVisible)
            {
                Teclado.Visibility = System.Windows.Visibility.Collapsed;               // dejamos de mostrar el teclado
                PanelSeleccionIniciales.ListBox.Height = 540;
                PanelSeleccionIniciales.paginador.Height = 545;
            }

            // The flag is stored on every call, so repeated calls with the same value do nothing
            // and the heights are only changed on a real transition.
            isTecladoVisible = value;
 
        }

        #endregion

        // mostramos el popup de seleccion del tipo de codigo de barras
        private void botTipoCodigoBarras_Click(object sender, RoutedEventArgs e)
        {
            this.PopupTipoCodigoBarras.GenerateItems(false);
            this.PopupTipoCodigoBarras.IsRegionVisible = true;                          // mostramos el popup
        }

        // EventHandler del evento PopupTipoCodigoBarras_OnSelected. Actualizamos el tipo del código de barras y actualizamos la vista en consecuencia
        private void PopupTipoCodigoBarras_OnSelected(object sender, ObjectSelectedEventArgs e)
        {
            // Current is null after Close, so a late selection from the popup must not touch it.
            if (ficha.Current != null)
            {
                ficha.Current.Tipo = e.Value as string;
                // Must stay in step with Current.Tipo, because the New command creates the next
                // barcode with currentTipo.
                currentTipo = ficha.Current.Tipo;       // importante actualizar la variable currentTipo
                SetEdicionEnFuncionDelTipo();
            }
        }


        #region --[ toolbar ]--

        private IViewManager ViewManager
        {
            get
            {
                return Container.Instance.Get<IViewManager>();
            }
        }

        private void ToolBarFicha_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            switch (e.Comando.Id)
            {
                case ComandosFichaCodBarras.CMD_NUEVA:

                    // A new barcode with nothing entered is simply kept; no prompt and no second
                    // empty barcode.
                    if (ficha.Current.IsNew && ficha.Current.IsEmpty)
                        break;

                    // Unsaved work (new or modified) asks first; the answer is handled in
                    // ViewManager_OnMessageBoxClosed under mboxNuevo.
                    if (ficha.Current.IsNew || ficha.Current.IsModified)
                    {
                        // preguntamos si queremos guardar cabios
                        currentMessageBox = TipoMessageBox.mboxNuevo;
                        // The handler is subscribed per prompt and removes itself when the box
                        // closes, so each prompt is handled once.
                        ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                        ViewManager.ShowMessageBox(MessageType.Question,
                                                     Strings.Get("sGuardar"),
                                                     MessageBoxColorButton.Green,
                                                     Strings.Get("sCancelar"),
                                                     MessageBoxColorButton.Yellow,
                                                     Strings.Get("sDeseaGuardarCambios"));
                    }
                    else  // is Editing
                    {
                        // creamos un nuevo elemento
                        ficha.Nuevo(currentTipo);

                        // ponemos la mascara a null
                        barcodeDesigner.Mask = null;
                        barcodeDesigner2.Mask = null;

                        // un sello todos los items del panel de iniciales
                        PanelSeleccionIniciales.UnSellectAll();
                       
                        // actualizamos la vista en consecuencia del tipo del codigo de barras
                        SetEdicionEnFuncionDelTipo();
                        HelperView.SetFocus(tBoxDescripcion);
                    }
                    break;
                case ComandosFichaCodBarras.CMD_GUARDAR:
                    ficha.Guardar();
                    break;
                case ComandosFichaCodBarras.CMD_BORRAR:                   
                    // currentMessageBox tells the shared close handler which question was
                    // answered; it must be set before the box is shown.
                    currentMessageBox = TipoMessageBox.mboxBorrar;
                    ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                    ViewManager.ShowMessageBox(MessageType.Question,
                                                 Strings.Get("sBorrar"),
                                                 MessageBoxColorButton.Yellow,
                                                 Strings.Get("sCancelar"),
                                                 MessageBoxColorButton.Red,
                                                 Strings.Get("sDeseaBorrarCodigoBarras"));

                    break;
            }
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Unsubscribe first so a later message box from another screen does not reach this
            // handler.
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;
            switch (currentMessageBox)
            {
                case TipoMessageBox.mboxBorrar:
                    if (!e.IsCancelled)
                    {
                        ficha.Borrar();
                        Close();
                    }
                    break;

                case TipoMessageBox.mboxNuevo:
                    if (!e.IsCancelled)
                    {
                        // Save must come before Nuevo, which replaces Current with the new
                        // barcode.
                        ficha.Guardar();
                        ficha.Nuevo(currentTipo);

                        // un sello todos los items del panel de iniciales
                        PanelSeleccionIniciales.UnSellectAll();

                         // ponemos la mascara a null
                        barcodeDesigner.Mask = null;
                        barcodeDesigner2.Mask = null;
                        
                        // actualizamos la vista en consecuencia del tipo del codigo de barras
                        SetEdicionEnFuncionDelTipo();
                        HelperView.SetFocus(tBoxDescripcion);
                    }
                    break;
                case TipoMessageBox.mboxSalir:
                    // On exit the frame closes whether or not the user chose to save.
                    if (!e.IsCancelled)
                        ficha.Guardar();
                    Close();
                    break;
            }
        }
        #endregion


        #region --[ Close ]--

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Only non-empty modified barcodes prompt; an empty one closes without asking.
            if (!ficha.Current.IsEmpty && ficha.Current.IsModified)
            {
                currentMessageBox = TipoMessageBox.mboxSalir;
                ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                ViewManager.ShowMessageBox(MessageType.Question,
                                             "Si",
                                             MessageBoxColorButton.Green,
                                             "No",
                                             MessageBoxColorButton.Yellow,
                                             "¿Desea guardar los cambios?");
            }
            else
            {
                Close();
            }
        }

        // invocado también desde fuera de esta clase,cerramos sin petición de guardar
        public void Close()
        {
            // Current is cleared and the masks reset so the next Initialize starts from a blank
            // state.
            ficha.Current = null;

            // ponemos la mascara a null
            barcodeDesigner.Mask = null;
            barcodeDesigner2.Mask = null;      

            if (closedHandler != null)
                closedHandler(this, new EventArgs());
        }

        private EventHandler closedHandler;
        /// <summary>
        /// Custom accessors over a private delegate so Close can raise it even when nobody is
        /// subscribed.
        /// </summary>
        public event EventHandler OnClosed
        {
            add { closedHandler += value; }
            remove { closedHandler -= value; }
        }

        #endregion
    }
}
