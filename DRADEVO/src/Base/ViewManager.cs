/*
 * Controls which elements sit in one root panel: views, named regions inside a view, a timed
 * popup, a wait cursor, a queue of modal message boxes and a remote control screen. Showing adds
 * an element to the panel's children, and hiding removes it. Message boxes and the wait cursor
 * also disable the other children while they are up and re-enable them afterwards. The
 * messageBoxes list is shared state: ShowView, HideView and the message box methods read it to
 * decide enabling. ShowControlRemoto must run before HideControlRemoto, which restores the
 * children that ShowControlRemoto saved.
 */
using DRADEVO.Recursos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Base
{
    /// <summary>
    /// Representa cada visor de TPV.
    /// </summary>
    public class ViewManager : IViewManager
    {
        /// <summary>
        /// Every element this class shows goes into this panel's Children. ShowView, HideView and
        /// HideMessagePopup check it for null; the other methods use it directly.
        /// </summary>
        private Panel rootPanel;

        /// <summary>
        /// The popup and the wait cursor are fetched from Container on first use and then kept.
        /// Later calls reuse that instance and only add it to the panel or remove it.
        /// </summary>
        private IMessagePopup messagePopup;
        private ICursorEspera cursorEspera;

        /// <summary>
        /// This is set only between ShowControlRemoto and HideControlRemoto.
        /// </summary>
        private ViewControlRemoto viewControlRemoto;
        /// <summary>
        /// Holds the panel children that ShowControlRemoto removed, in their original order, so
        /// HideControlRemoto can put them back the same way.
        /// </summary>
        private List<UIElement> currentUIElements;
        /// <summary>
        /// The queue of open message boxes, in the order they were shown. Only index 0 sits in the
        /// panel; the rest wait in the list. A non-empty list means the UI is in its modal state.
        /// </summary>
        private List<IMessageBox> messageBoxes = new List<IMessageBox>();
        /// <summary>
        /// Maps each box to the Guid its Show returned, so CloseMessageBox can report the right id.
        /// Each entry is removed when its box closes.
        /// </summary>
        private Dictionary<IMessageBox, Guid> messageBoxIds = new Dictionary<IMessageBox, Guid>();

        /// <summary>
        /// Construye un nuevo objeto de tipo ViewManager.
        /// </summary>
        /// <param name="rootPanel">Panel principal donde añadir todos los componentes.</param>
        public ViewManager(Panel rootPanel)
        {
            this.rootPanel = rootPanel;
        }

        /// <summary>
        /// Obtiene el panel principal.
        /// </summary>
        public Panel RootPanel
        {
            get
            {
                return rootPanel;
            }
        }

        /// <summary>
        /// Muestra una vista.
        /// </summary>
        /// <param name="view">vista.</param>
        public void ShowView(IView view)
        {
            if (rootPanel != null && view != null)
            {
                // The Contains check turns a repeated ShowView into a no-op. Without it, the same
                // element would be added twice, and WPF throws when an element that already has a
                // parent is added again.
                if (!rootPanel.Children.Contains(view as UIElement))
                {
                    rootPanel.Children.Add(view as UIElement);

                    // A view added while a message box is open is disabled at once, so it stays
                    // inert behind the modal box like the children that were disabled when the box
                    // appeared.
                    if (messageBoxes.Count > 0)
                    {
                        HelperView.SetEnabled(view as UIElement, false);
                    }
                }
            }
        }

        /// <summary>
        /// Oculta una vista.
        /// </summary>
        /// <param name="view"></param>
        public void HideView(IView view)
        {
            if (rootPanel != null && view != null)
            {
                if (rootPanel.Children.Contains(view as UIElement))
                {
                    rootPanel.Children.Remove(view as UIElement);

                    // When a box is open, the view leaves the panel re-enabled, which undoes the
                    // disable applied by ShowView or by the box.
                    if (messageBoxes.Count > 0)
                    {
                        HelperView.SetEnabled(view as UIElement, true);
                    }
                }
            }
        }

        /// <summary>
        /// Muestra una region en una view.
        /// </summary>
        /// <param name="region"></param>
        /// <param name="hostView"></param>
        /// <param name="regionName"></param>
        public void ShowRegion(IRegion region, IView hostView, string regionName)
        {
            if (region == null || hostView == null)
            {
                return;
            }

            // Only two levels are searched: the direct children of hostView, and the direct
            // children of any Panel among them. A ContentControl nested deeper is never found, and
            // the call then does nothing. The first name match ends the search.
            foreach (UIElement control in hostView.Children)
            {
                if (control is ContentControl)
                {
                    if ((control as ContentControl).Name == regionName)
                    {
                        // Content is reassigned only when it differs, so showing the same region
                        // twice keeps the existing visual. The region is made visible in both
                        // cases.
                        if ((control as ContentControl).Content != region)
                        {
                            (control as ContentControl).Content = region;
                        }

                        (region as UIElement).Visibility = Visibility.Visible;
                        return;
                    }
                }

                else if (control is Panel)
                {
                    foreach (UIElement child in (control as Panel).Children)
                    {
                        if (child is ContentControl)
                        {
                            if ((child as ContentControl).Name == regionName)
                            {
                                if ((child as ContentControl).Content != region)
                                {
                                    (child as ContentControl).Content = region;
                                }

                                (region as UIElement).Visibility = Visibility.Visible;
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Esconde una region en una view.
        /// </summary>
        /// <param name="region"></param>
        /// <param name="hostView"></param>
        /// <param name="regionName"></param>
        public void HideRegion(IRegion region, IView hostView, string regionName)
        {
            // This uses the same two-level search as ShowRegion. Unlike ShowRegion, it does not
            // check region or hostView first.
            foreach (UIElement control in hostView.Children)
            {
                if (control is ContentControl)
                {
                    if ((control as ContentControl).Name == regionName)
                    {
                        // The slot is cleared only if it still holds this region. If another
                        // region has since been placed there, it is left alone, but the search
                        // still stops at the name match.
                        if ((control as ContentControl).Content == region)
                        {
                            (control as ContentControl).Content = null;
                        }

                        return;
                    }
                }

                else if (control is Panel)
                {
                    foreach (UIElement child in (control as Panel).Children)
                    {
                        if (child is ContentControl)
                        {
                            if ((child as ContentControl).Name == regionName)
                            {
                                if ((child as ContentControl).Content == region)
                                {
                                    (child as ContentControl).Content = null;
                                }

                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Muestra el MessagePopUp.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="segundos"></param>
        /// <summary>
        /// The popup shows only text, so the type just selects the form of the call; it stays
        /// the usual 3 seconds.
        /// </summary>
        public void ShowMessagePopup(string text, MessageType messageType)
        {
            ShowMessagePopup(text, 3);
        }

        public void ShowMessagePopup(string text, MessagePopupType tipo)
        {
            ShowMessagePopup(text, 3);
        }

        public void ShowMessagePopup(string text, int segundos = 3)
        {
            // The popup is resolved once. If the container returns null, this call shows nothing,
            // and the lookup is tried again on the next call.
            if (messagePopup == null)
            {
                messagePopup = Container.Instance.Get<IMessagePopup>();
                if (messagePopup != null)
                {
                    rootPanel.Children.Add(messagePopup as UIElement);
                }
            }

            if (messagePopup != null)
            {
                // HideMessagePopup takes the popup out of the panel, so this check puts it back on
                // the next show. Right after the first lookup the popup is already a child and is
                // not added twice.
                if (!rootPanel.Children.Contains(messagePopup as UIElement))
                {
                    rootPanel.Children.Add(messagePopup as UIElement);
                }
                messagePopup.Show(text, segundos);
            }
        }

        /// <summary>
        /// Oculta el MessagePopUp.
        /// </summary>
        public void HideMessagePopup()
        {
            // This returns early when the popup was never created, so calling hide first is a
            // no-op.
            if (messagePopup == null || rootPanel == null)
            {
                return;
            }

            messagePopup.Hide();
            if (rootPanel.Children.Contains(messagePopup as UIElement))
            {
                rootPanel.Children.Remove(messagePopup as UIElement);
            }
        }

        /// <summary>
        /// Muestra un MessageBox con una lista de mensajes.
        /// Es un MessageBox con Aceptar y Cancelar.
        /// </summary>
        /// <param name="messageType">Tipo de mensaje.</param>
        /// <param name="messages">Mensajes a mostrar.</param>
        /// <returns>Guid asociado al mensaje.</returns>
        public Guid ShowMessageBox(MessageType messageType, params string[] messages)
        {
            // A null params array is passed on as an empty list. Cancel is shown only for Aviso,
            // with a green Accept button and a red Cancel button.
            List<string> lstMessages = messages == null ? new List<string>() : messages.ToList();
            bool isBotonCancelarVisible = (messageType == MessageType.Aviso);
            Guid id = ShowMessageBox(messageType, lstMessages, Strings.Get("sAceptar"), MessageBoxColorButton.Green, Strings.Get("sCancelar"), MessageBoxColorButton.Red, isBotonCancelarVisible);
            return id;
        }

        /// <summary>
        /// Muestra un MessageBox con el boton aceptar con el caption pasado.
        /// </summary>
        /// <param name="messageType">Tipo de mensaje.</param>
        /// <param name="captionAceptar">Texto del boton.</param>
        /// <param name="messages">Mensajes a mostrar.</param>
        /// <returns>Guid asociado al mensaje.</returns>
        public Guid ShowMessageBox(MessageType messageType, string captionAceptar, MessageBoxColorButton colorAceptar, params string[] messages)
        {
            // This works like the previous overload, except that the caller supplies the Accept
            // caption and color; Cancel stays red and appears only for Aviso.
            List<string> lstMessages = messages == null ? new List<string>() : messages.ToList();
            bool isBotonCancelarVisible = (messageType == MessageType.Aviso);
            Guid id = ShowMessageBox(messageType, lstMessages, captionAceptar, colorAceptar, Strings.Get("sCancelar"), MessageBoxColorButton.Red, isBotonCancelarVisible);
            return id;
        }

        /// <summary>
        /// Muestra un MessageBox con el boton aceptar con el caption pasado.
        /// </summary>
        /// <param name="messageType">Tipo de mensaje.</param>
        /// <param name="captionAceptar">Texto del boton.</param>
        /// <param name="captionCancelar">Texto del boton.</param>
        /// <param name="messages">Mensajes a mostrar.</param>
        /// <returns>Guid asociado al mensaje.</returns>
        public Guid ShowMessageBox(MessageType messageType, string captionAceptar, MessageBoxColorButton colorAceptar, string captionCancelar, MessageBoxColorButton colorCancelar, params string[] messages)
        {
            List<string> lstMessages = messages == null ? new List<string>() : messages.ToList();
            // This overload always shows the Cancel button, whatever the message type.
            Guid id = ShowMessageBox(messageType, lstMessages, captionAceptar, colorAceptar, captionCancelar, colorCancelar, true);
            return id;
        }

        private Guid ShowMessageBox(MessageType messageType, List<string> mensajes, string captionAceptar, MessageBoxColorButton colorAceptar, string captionCancelar, MessageBoxColorButton colorCancelar, bool isBotonCancelarVisible)
        {
            // Guid.Empty is returned when the container yields no IMessageBox. In that case
            // nothing is shown, queued or disabled.
            Guid idMessageBox = Guid.Empty;

            IMessageBox messageBoxProvider = Container.Instance.Get<IMessageBox>();
            if (messageBoxProvider != null)
            {
                // Only a box opened while the queue is empty disables the existing children and
                // enters the panel. Later boxes are appended to the queue and wait until
                // messageBox_OnClosed moves them in.
                if (messageBoxes.Count == 0)
                {
                    foreach (UIElement element in rootPanel.Children)
                    {
                        HelperView.SetEnabled(element, false);
                    }

                    rootPanel.Children.Add(messageBoxProvider as UIElement);
                }

                // The maximum z-index keeps the box above every sibling. It is set at enqueue time
                // even for boxes that wait, so a box is already on top when it enters the panel.
                Panel.SetZIndex(messageBoxProvider as UIElement, int.MaxValue);
                messageBoxes.Add(messageBoxProvider);
                // Each box gets this handler once per show. messageBox_OnClosed detaches it again.
                messageBoxProvider.OnClosed += messageBox_OnClosed;

                //Localizar el caption del Titulo
                string captionTitulo = "";
                // Message types other than these three leave the title empty.
                switch (messageType)
                {
                    case MessageType.Alerta:
                        captionTitulo = Strings.Get("sAlerta");
                        break;

                    case MessageType.Info:
                        captionTitulo = Strings.Get("sInformacion");
                        break;

                    case MessageType.Aviso:
                        captionTitulo = Strings.Get("sAviso");
                        break;
                }

                idMessageBox = messageBoxProvider.Show(messageType, captionTitulo, mensajes, captionAceptar, colorAceptar, captionCancelar, colorCancelar, isBotonCancelarVisible);
                messageBoxIds[messageBoxProvider] = idMessageBox;
            }

            return idMessageBox;
        }

        void messageBox_OnClosed(object sender, MessageBoxClosedEventArgs e)
        {
            IMessageBox messageBoxProvider = sender as IMessageBox;
            // Detaching here pairs with the subscription made in ShowMessageBox, so each show adds
            // exactly one handler.
            messageBoxProvider.OnClosed -= messageBox_OnClosed;
            messageBoxIds.Remove(messageBoxProvider);
            rootPanel.Children.Remove(messageBoxProvider as UIElement);

            if (messageBoxes.Count > 0)
            {
                // The head of the queue is dropped, whichever box raised the event.
                messageBoxes.RemoveAt(0);
            }

            // When the queue is empty, every remaining child is enabled, including views shown
            // while the box was up. Otherwise the next queued box enters the panel, with the
            // z-index it was given in ShowMessageBox.
            if (messageBoxes.Count == 0)
            {
                foreach (UIElement element in rootPanel.Children)
                {
                    HelperView.SetEnabled(element, true);
                }
            }
            else
            {
                rootPanel.Children.Add(messageBoxes[0] as UIElement);
            }

            //Notificar el OnClosed
            SendOnMessageBoxClosed(e.IdMessageBox, e.IsCancelled);
        }

        /// <summary>
        /// Cierra el primer MessageBox.
        /// </summary>
        public void CloseMessageBox()
        {
            // With an empty queue nothing happens, and OnMessageBoxClosed is not raised.
            if (messageBoxes.Count > 0)
            {
                IMessageBox messageBox = messageBoxes[0];
                // The box's own Guid and IsCancelled = true are reported, so the id that subscribers
                // receive matches the Guid returned by ShowMessageBox.
                Guid idMessageBox;
                // If the box has no entry in the map, the Guid keeps the default Guid.Empty.
                messageBoxIds.TryGetValue(messageBox, out idMessageBox);
                messageBox_OnClosed(messageBox, new MessageBoxClosedEventArgs(idMessageBox, true));
            }
        }

        public void ShowControlRemoto()
        {
            currentUIElements = new List<UIElement>();

            // The children are copied first because removing them while enumerating Children would
            // invalidate the enumerator.
            foreach (UIElement element in rootPanel.Children)
            {
                currentUIElements.Add(element);
            }

            foreach (UIElement element in currentUIElements)
            {
                rootPanel.Children.Remove(element);
            }

            // The remote control view becomes the panel's only child. Message boxes, the popup and
            // the cursor are saved and removed along with the rest.
            viewControlRemoto = new ViewControlRemoto();
            rootPanel.Children.Add(viewControlRemoto);
        }

        public void HideControlRemoto()
        {
            // This needs a prior ShowControlRemoto, because currentUIElements is iterated without
            // a null check.
            rootPanel.Children.Remove(viewControlRemoto);
            viewControlRemoto = null;

            foreach (UIElement element in currentUIElements)
            {
                rootPanel.Children.Add(element);
            }

            // The event is raised only after the saved children are back, so handlers see the
            // previous screen restored.
            if (OnControlRemotoFinished != null)
            {
                OnControlRemotoFinished(this, new EventArgs());
            }
        }

        public void ShowErrorControlRemoto(string message)
        {
            if (viewControlRemoto != null)
            {
                // Removing the handler before adding it keeps a single subscription when an error
                // is shown more than once.
                viewControlRemoto.OnClose -= viewControlRemoto_OnClose;
                viewControlRemoto.OnClose += viewControlRemoto_OnClose;
                viewControlRemoto.ShowErrorMessage(message);
            }
        }

        void viewControlRemoto_OnClose(object sender, EventArgs e)
        {
            // The handler detaches itself before HideControlRemoto sets viewControlRemoto to null.
            viewControlRemoto.OnClose -= viewControlRemoto_OnClose;
            HideControlRemoto();
        }

        /// <summary>
        /// Evento de salida del control remoto;
        /// </summary>
        public event EventHandler OnControlRemotoFinished;

        public void ActivarCursorEspera(string caption, string textoCursor)
        {
            if (cursorEspera == null)
            {
                cursorEspera = Container.Instance.Get<ICursorEspera>();
            }

            // Every child except the cursor is disabled, even when no cursor could be resolved.
            foreach (UIElement element in rootPanel.Children)
            {
                if (element != cursorEspera)
                {
                    HelperView.SetEnabled(element, false);
                }
            }

            if (cursorEspera != null)
            {
                // The Contains check lets repeated activation only refresh the caption and text,
                // instead of adding the cursor twice.
                if (!rootPanel.Children.Contains(cursorEspera as UIElement))
                {
                    rootPanel.Children.Add(cursorEspera as UIElement);
                }
                cursorEspera.Show(caption, textoCursor);
            }
        }

        public void DesactivarCursorEspera()
        {
            if (cursorEspera != null)
            {
                cursorEspera.Hide();
                if (rootPanel.Children.Contains(cursorEspera as UIElement))
                {
                    rootPanel.Children.Remove(cursorEspera as UIElement);
                }
            }

            // This re-enables every remaining child without consulting messageBoxes.
            foreach (UIElement element in rootPanel.Children)
            {
                if (element != cursorEspera)
                {
                    HelperView.SetEnabled(element, true);
                }
            }
        }

        /// <summary>
        /// Evento Message Box Closed.
        /// </summary>
        public event EventHandler<MessageBoxClosedEventArgs> OnMessageBoxClosed;
        private void SendOnMessageBoxClosed(Guid idMessageBox, bool isCancelled)
        {
            if (OnMessageBoxClosed != null)
            {
                // The new args carry the box's id and cancel flag. When the close comes from
                // CloseMessageBox, the flag is always true.
                OnMessageBoxClosed(this, new MessageBoxClosedEventArgs(idMessageBox, isCancelled));
            }
        }
    }
}
