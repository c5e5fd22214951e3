/*
 * Base class for edit screens that pair a title bar and a Nuevo/Borrar/Guardar toolbar with a
 * record supplied by the subclass through the Ficha property. Toolbar commands and the title bar's
 * close button are routed here; deleting, and closing with unsaved changes, first open a question
 * box in the shared view manager and finish in its closed handler. The field currentComando
 * carries the pending action across that asynchronous step. Closing raises OnClosed, and the Save
 * button follows the record's modified state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
    public abstract class EditFrame : UserControl
    {
        #region Variables
        private ComandosFicha comandos;
        private Canvas rootCanvas;
        private bool initialized = false;
        /// <summary>
        /// Holds the id of the last action: 1, 2 or 3 from the toolbar, or 10 set internally for
        /// close-with-save, read back when the message box closes.
        /// </summary>
        private int currentComando;
        #endregion

        #region Variables de evento
        /// <summary>
        /// Backing delegate for the OnClosed event, invoked by Close.
        /// </summary>
        private EventHandler ed;
        #endregion

        #region Constructores
        public EditFrame()
        {
            BarraTitulo = new RegionBarraTitulo();
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            comandos = new ComandosFicha();
            this.ToolBarFicha = new DRADEVO.Controls.ToolBar();
            // The item template is looked up by key in the application resources; if it is absent
            // the cast yields null.
            this.ToolBarFicha.ItemTemplate = Application.Current.Resources["TemplateCommandFicha"] as ControlTemplate;
            this.ToolBarFicha.ItemsSource = comandos;
            this.ToolBarFicha.ComandoSelected += new ComandoSelectedEventHandler(ToolBarFicha_ComandoSelected);

            this.Loaded += (sender, e) => OnLoaded();
        }       
        #endregion

        #region Propiedades
        protected abstract IFicha Ficha
        {
            get;
        }

        protected abstract string GetMensajeBorrar();

        protected RegionBarraTitulo BarraTitulo
        {
            get;
            set;
        }

        protected DRADEVO.Controls.ToolBar ToolBarFicha
        {
            get;
            set;
        }

        private Canvas Root
        {
            get
            {
                if (rootCanvas == null)
                {
                    // Resolved by name and cached, so every derived XAML must contain a Canvas
                    // named "root".
                    rootCanvas = this.FindName("root") as Canvas;
                }

                return rootCanvas;
            }
        }

        private IViewManager ViewManager
        {
            get
            {
                // Fetched from the container on every access rather than cached.
                return Container.Instance.Get<IViewManager>();
            }
        }
        #endregion

        #region Eventos
        public event EventHandler OnClosed
        {
            add
            {
                this.ed += value;
            }
            remove
            {
                this.ed -= value;
            }
        }
        #endregion

        #region Métodos Privados
        protected virtual void OnLoaded()
        {
            // WPF raises Loaded each time the control re-enters the visual tree; the flag keeps
            // the bars from being re-added and the modified handler from being attached again.
            if (!initialized)
            {
                // Save starts disabled and is enabled later only by a change to the record or,
                // below, by the record being new.
                comandos.EnableGuardar(false);

                if (!Root.Children.Contains(BarraTitulo))
                {
                    Root.Children.Add(BarraTitulo);
                }

                if (!Root.Children.Contains(this.ToolBarFicha))
                {
                    Canvas.SetTop(ToolBarFicha, 35);
                    Canvas.SetLeft(ToolBarFicha, 20);
                    Root.Children.Add(ToolBarFicha);
                }

                if (Ficha != null)
                {
                    Ficha.OnModifiedChanged += new EnabledChangedEventHandler(Ficha_OnModifiedChanged);
                }

                initialized = true;

                //Comprobamos si debemos guardar el nuevo elemento
                if (Ficha != null && Ficha.Current != null && Ficha.Current.IsNew)
                {
                    comandos.EnableGuardar(true);
                }
            }
        }

        private void Ficha_OnModifiedChanged(object sender, EnabledChangedEventArgs e)
        {
            comandos.EnableGuardar(e.IsEnabled);
        }

        void ToolBarFicha_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            this.currentComando = e.Comando.Id;

            // Command 1 saves pending changes before starting a new record; command 2 only asks,
            // and the delete happens in ViewManager_OnMessageBoxClosed; command 3 saves directly.
            switch (e.Comando.Id)
            {
                case 1:
                    if (Ficha.Current.IsModified)
                    {
                        Ficha.Guardar();
                    }

                    Ficha.Nuevo();
                    break;

                case 2:
                    // Subscribed per question and removed on the first close, so each box triggers
                    // this frame's handler once.
                    ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                    ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.Verde, Strings.Get("sCancelar"), MessageBoxColorButton.Rojo, GetMensajeBorrar());
                    break;

                case 3:
                    Ficha.Guardar();
                    break;
            }
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Unsubscribed first, so a later box opened by any other screen does not reach this
            // frame.
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;

            switch (this.currentComando)
            {
                case 2:
                    if (!e.IsCancelled)
                    {
                        Ficha.Borrar();
                        Close();
                    }
                    break;
                // Close-with-save: "Sí" saves, "No" discards, and the frame closes either way.
                case 10:
                    if (!e.IsCancelled)
                    {
                        Ficha.Guardar();

                    }

                    Close();
                    break;
            }
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            PlantillaTiquet plantillaTq = Ficha.Current as PlantillaTiquet;
            // A receipt template with an empty description cannot be closed; the popup is shown
            // and the frame stays open.
            if (plantillaTq != null && string.IsNullOrEmpty(plantillaTq.Descripcion))
            {
                ViewManager.ShowMessagePopup(Strings.Get("sDebeEntrarUnaDescripcion"), 3);
            }
            else
            {
                if (Ficha.Current.IsModified)
                {
                    currentComando = 10;
                    ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
                    ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sSi"), default(MessageBoxColorButton), Strings.Get("sNo"), MessageBoxColorButton.Verde, Strings.Get("sDeseaGuardarCambios"));
                }
                else
                {
                    Close();
                }
            }
        }

        private void Close()
        {
            if (ed != null)
            {
                // Raised with the frame as sender; with no subscribers nothing happens and the
                // frame remains visible.
                ed(this, new EventArgs());
            }
        }
        #endregion
    }
}
