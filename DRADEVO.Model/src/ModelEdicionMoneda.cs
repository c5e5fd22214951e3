/*
 * Drives the editing of one currency (Moneda) and its pieces (PiezaMoneda). Current holds the
 * edited entity, and SourcePiezas holds a separate list copied from Current.Piezas, so adding or
 * removing a piece must touch both. Deletions are two-step: Borrar or BorrarPieza subscribes to
 * ViewManager.OnMessageBoxClosed and stores the id of the confirmation box, and the handler then
 * detaches itself and runs the matching deletion. Most edits end in Guardar, which saves only when
 * the currency or one of its pieces has state and then clears that state. OnEdicionFinalizada is
 * raised by Finalizar and after a confirmed currency deletion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelEdicionMoneda : NotifyPropertyClass, IModelEdicionMoneda
    {
        private Moneda current = null;
        private SourcePiezasMoneda sourcePiezas = null;
        /// <summary>
        /// These ids are returned by ShowMessageBox for the two confirmation boxes. The close
        /// handler compares the closing box's id against them to choose which deletion to run.
        /// </summary>
        private Guid idMsgBoxConfirmacionBorradoMoneda = Guid.Empty;
        private Guid idMsgBoxConfirmacionBorradoPieza = Guid.Empty;


        public event EventHandler<EventArgs> OnEdicionFinalizada;
        

        public Moneda Current
        {
            get { return current; }
            set
            {
                if (current != value)
                {
                    current = value;
                    SendPropertyChanged("Current");
                }
            }
        }

        public SourcePiezasMoneda SourcePiezas
        {
            get { return sourcePiezas; }
            set
            {
                if (sourcePiezas != value)
                {
                    sourcePiezas = value;
                    SendPropertyChanged("SourcePiezas");
                }
            }
        }

        /// <summary>
        /// Resolved from the container on each access.
        /// </summary>
        public IDataServiceMoneda Service
        {
            get { return Container.Instance.Get<IDataServiceMoneda>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        /// <summary>
        /// An existing currency is reloaded from the service by IdMoneda, so Current ends up as the
        /// service's instance rather than the argument. A new currency is used exactly as passed.
        /// Afterwards the piece list is guaranteed non-null, copied into SourcePiezas, and every
        /// piece gets its back-reference to Current.
        /// </summary>
        public void Editar(Moneda moneda)
        {
            if (moneda != null)
            {
                //Cargamos la entidad en Current en caso de que ya exista.
                if (!moneda.IsNew)
                {
                    try
                    {
                        Current = Service.GetMoneda(moneda.IdMoneda, true);
                    }
                    catch(Exception ex)
                    {
                        // A failed load only shows the error, and Current is not reassigned.
                        ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                    }
                }
                else
                    Current = moneda;

                //Inicializamos el source de las piezas
                if (Current != null)
                {
                    // A null piece collection is replaced with an empty one, so the copy and the
                    // loop below always have a collection to work on.
                    Current.Piezas = Current.Piezas ?? new ObservableCollection<PiezaMoneda>();

                    // Once created, the same SourcePiezas object is reused and refilled through
                    // SetValues. It always receives a new List copy, not Current.Piezas itself.
                    if (SourcePiezas == null)
                        SourcePiezas = new SourcePiezasMoneda(new List<PiezaMoneda>(Current.Piezas));
                    else
                        SourcePiezas.SetValues(new List<PiezaMoneda>(Current.Piezas));

                    //Aseguramos la relación circular entre Moneda y PiezaMoneda. Es necesario al insertar
                    foreach (PiezaMoneda pieza in Current.Piezas)
                        pieza.Moneda = Current;
                }
            }
            else
                Current = moneda;
        }

        /// <summary>
        /// Saves the current currency before opening a fresh one. When Current is new and still
        /// empty, nothing is saved and no new currency is created, so repeated calls on a blank
        /// currency do nothing. When Current is null, Guardar returns at once and a new currency is
        /// opened.
        /// </summary>
        public void Nueva()
        {
            //Evitamos datos basura en moneda en estado nuevo y vacio. En este caso no guardamos.
            if (Current == null || !Current.IsNew || !Current.IsEmpty)
            {
                Guardar(Current);

                Moneda m = new Moneda();
                m.IsNew = true;
                m.Iniciales = "";

                Editar(m);
            }
        }

        /// <summary>
        /// A new empty currency, or no currency at all, is simply closed through Finalizar. The
        /// system default currency is refused with a popup. Any other currency gets a confirmation
        /// box, and deletion continues in ViewManager_OnMessageBoxClosed.
        /// </summary>
        public void Borrar()
        {
            //Si se da este caso es porque no se ha insertado nada. Solo nos salimos de la edidión
            if (Current == null || (Current.IsNew && Current.IsEmpty))
                Finalizar();
            else
            {
                try
                {
                    IDataServiceSistema ds = Container.Instance.Get<IDataServiceSistema>();

                    Moneda monedaSistema = ds.GetMonedaSistema();
                    if (monedaSistema != null && monedaSistema.IdMoneda == Current.IdMoneda)
                        ViewManager.ShowMessagePopup(Strings.Get("sNoSePuedeBorrarMonedaDefecto"), MessageType.Warning);

                    else
                    {
                        //Paso 1: Mostramos cuadro de confirmación.
                        ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        // The box id is kept so the shared close handler can tell this box from
                        // the piece-deletion box.
                        idMsgBoxConfirmacionBorradoMoneda = ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"),
                            MessageBoxColorButton.Rojo, Strings.Get("sDeseaBorrarMoneda"));
                    }
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }                
        }

        /// <summary>
        /// If the service allows deletion, the currency is deleted and its state cleared. Otherwise
        /// it is flagged IsDescatalogada and saved. In both cases OnEdicionFinalizada fires, but an
        /// exception only shows the message and skips the event.
        /// </summary>
        private void BorrarMonedaPendienteBorrado()
        {
            try
            {
                if (Current != null)
                {
                    if (Service.CanDeleteMoneda(Current.IdMoneda))
                    {
                        Service.DeleteMoneda(Current.IdMoneda);

                        //Marcamos la entidad como eliminada para que no se intente al actualizar IsEmpty
                        Current.ClearState();
                    }
                    else
                    {
                        Current.IsDescatalogada = true;
                        Guardar(Current);
                    }

                    SendOnEdicionFinalizada();
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Before adding a piece, the first existing piece with Importe 0 is reselected and no new
        /// piece is added. A new piece takes the next position: with pieces at 0, 1 and 2 it gets
        /// Posicion 3. It is added to Current.Piezas and to SourcePiezas, because they are separate
        /// lists.
        /// </summary>
        public void NuevaPieza()
        {
            //Paso 1: Comprobamos si existe en la lista una pieza vacía
            if (Current != null)
            {
                for (int i = 0; i < SourcePiezas.NumeroTotalRegistros; i++)
                {
                    PiezaMoneda pza = SourcePiezas.GetElementAt(i);
                    
                    if (pza != null && pza.Importe == 0.0M)
                    {
                        SourcePiezas.Current = pza;
                        return;
                    }
                }

                PiezaMoneda pieza = new PiezaMoneda();
                pieza.IsNew = true;
                pieza.IdMoneda = Current.IdMoneda;
                pieza.Moneda = Current;
                pieza.Posicion = Current.Piezas.Count;
                Current.Piezas.Add(pieza);

                SourcePiezas.Add(pieza);

                SourcePiezas.Current = pieza;
            }
        }

        /// <summary>
        /// A piece not yet stored (IsNew) is removed at once. A stored piece needs confirmation
        /// first, which the close handler acts on.
        /// </summary>
        public void BorrarPieza()
        {
            if (SourcePiezas != null)
            {
                PiezaMoneda current = SourcePiezas.Current as PiezaMoneda;
                if (current != null)
                {
                    if (!current.IsNew)
                    {
                        ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                        idMsgBoxConfirmacionBorradoPieza = ViewManager.ShowMessageBox(MessageType.Question,
                            Strings.Get("sBorrar"), MessageBoxColorButton.Rojo, Strings.Get("sDeseaBorrarPiezaMoneda"));
                    }
                    else
                        BorrarPieza(current);
                }
            }
        }

        /// <summary>
        /// Calls the service for the piece, then closes the gap in positions. For example, with
        /// positions 0 to 3, deleting position 1 turns 2 and 3 into 1 and 2. IsModified is read
        /// before and written back after each decrement, so renumbering leaves each piece's
        /// modified flag as it was. The piece at position 0 becomes the selection.
        /// </summary>
        private void BorrarPieza(PiezaMoneda pieza)
        {
            if (pieza == null)
                return;

            Service.DeletePiezaMoneda(pieza);

            if (Current != null && Current.Piezas != null)
            {
                //Actualizamos la posición del resto de items
                bool isModified = false;
                foreach (PiezaMoneda p in Current.Piezas)
                {
                    if (p.Posicion > pieza.Posicion)
                    {
                        isModified = p.IsModified;
                        p.Posicion -= 1;
                        p.IsModified = isModified;
                    }
                }

                Current.Piezas.Remove(pieza);

                SourcePiezas.Remove(pieza);

                foreach (PiezaMoneda p in Current.Piezas)
                {
                    if (p.Posicion == 0)
                    {
                        SourcePiezas.Current = p;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false and shows a popup when the amount is zero, or when another piece of
        /// Current already has that amount. For example, with pieces of 1.00 and 2.00, setting the
        /// 1.00 piece to 2.00 is refused. An accepted amount is stored and the whole currency
        /// saved.
        /// </summary>
        public bool CambiarImportePieza(decimal importe)
        {
        PiezaMoneda current = SourcePiezas.Current as PiezaMoneda;
            if (current != null && Current != null)
            {
                if (importe == 0.0M)
                {
                    ViewManager.ShowMessagePopup(Strings.Get("sImporteDebeSerSuperiorCero"), MessageType.Warning);
                    return false;
                }

                //Comprobamos el caso de dos piezas con el mismo valor no se puede. Lo impedimos
                foreach (PiezaMoneda pza in Current.Piezas)
                {
                    if (pza != current && pza.Importe == importe)
                    {
                        ViewManager.ShowMessagePopup(Strings.Get("sYaExistePiezaMismoImporte"), MessageType.Warning);
                        return false;
                    }
                }
                
                current.Importe = importe;
                Guardar(Current);
            }

            return true;
        }

        /// <summary>
        /// Pieces are scanned only when the currency itself has no state, since saving the currency
        /// already covers its pieces. The finally block clears the state of the currency and every
        /// piece even if SaveMoneda threw, so a later Guardar saves again only after new changes.
        /// </summary>
        public void Guardar(Moneda moneda)
        {
            //No hay nada que guardar si es null
            if (moneda == null)
                return;

            //Evitamos que vuelva a actualizarse la entidad completa si solo se ha insertado/modificado una pieza
            bool monedaHasState = moneda.IsNew || moneda.IsModified;
            bool piezasHaveState = false;

            if (moneda.Piezas != null && !monedaHasState)
            {
                //Sacamos si alguna pieza tiene estado.
                foreach (PiezaMoneda p in moneda.Piezas)
                {
                    if (p.IsNew || p.IsModified)
                    {
                        piezasHaveState = true;
                        break;
                    }
                }
            }

            try
            {
                if (monedaHasState || piezasHaveState)
                    Service.SaveMoneda(moneda);

            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                moneda.ClearState();

                if (moneda.Piezas != null)
                    foreach (PiezaMoneda p in moneda.Piezas)
                        p.ClearState();
            }
        }

        /// <summary>
        /// For anything other than a new empty currency, pieces with Importe 0 are deleted and the
        /// currency saved. The loop runs from the last index down so removals do not shift indices
        /// still to be visited. OnEdicionFinalizada is raised through finally even after an error.
        /// </summary>
        public void Finalizar()
        {
            try
            {
                if (Current != null)
                {
                    if (!Current.IsNew || !Current.IsEmpty)
                    {
                        //Paso 1: Borramos las piezas que sean null
                        for (int i = SourcePiezas.NumeroTotalRegistros - 1; i >= 0; i--)
                        {
                            PiezaMoneda pza = Current.Piezas[i];

                            if (pza.Importe == 0.0M)
                                BorrarPieza(pza);
                        }

                        //Paso 2: Guardamos la moneda
                        Guardar(Current);
                    }
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
            finally
            {
                SendOnEdicionFinalizada();
            }
        }

        public void AsignarImagen(string fullPath)
        {
            if (Current != null && !String.IsNullOrEmpty(fullPath))
            {
                try
                {
                    //Ajustamos la foto a los márgenes superior, izquierdo y derecho.
                    Size limit = new Size(280.0, 180.0);

                    Current.Imagen = HelperImagen.ReducirImagen(fullPath, limit, TipoImagen.Jpg);

                    Guardar(Current);
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        public void AsignarImagenPieza(string fullPath)
        {
            if (SourcePiezas != null && !String.IsNullOrEmpty(fullPath))
            {
                try
                {
                    PiezaMoneda current = SourcePiezas.Current as PiezaMoneda;

                    if (current != null)
                    {
                        //Ajustamos la foto a los márgenes superior, izquierdo y derecho.
                        Size limit = new Size(200.0, 200.0);

                        current.Imagen = HelperImagen.ReducirImagen(fullPath, limit, TipoImagen.Jpg);

                        Guardar(Current);
                    }
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        public void QuitarImagen()
        {
            if (Current != null)
            {
                Current.Imagen = null;
                Guardar(Current);
            }
        }

        public void QuitarImagenPieza()
        {
            if (Current != null && SourcePiezas != null && SourcePiezas.Current != null)
            {
                PiezaMoneda current = SourcePiezas.Current as PiezaMoneda;

                if (current != null)
                {
                    current.Imagen = null;
                    Guardar(Current);
                }
            }
        }

        /// <summary>
        /// Entries flagged IsDescatalogada are sent by IdMoneda to CatalogarMonedas, and the rest
        /// are inserted. Current is then saved unless it is new and has no description. The first
        /// entry of the list is opened for editing, and when it is not new it is reloaded from the
        /// service by IdMoneda.
        /// </summary>
        public void InsertarMonedasFromLibreria(List<Moneda> monedas)
        {
            if (monedas != null && monedas.Count > 0)
            {
                try
                {

                    //Separamos monedas para insertar de monedas para descatalogar
                    List<Moneda> paraInsertar = new List<Moneda>();
                    List<int> paraDescatalogar = new List<int>();

                    foreach (Moneda m in monedas)
                    {
                        if (m.IsDescatalogada)
                            paraDescatalogar.Add(m.IdMoneda);
                        else
                            paraInsertar.Add(m);
                    }

                    if (paraInsertar.Count > 0)
                    {
                        IDataServiceInicializacion ds = Container.Instance.Get<IDataServiceInicializacion>();

                        ds.InsertMonedas(paraInsertar);
                    }

                    //Se dará el caso de monedas ya existentes en sistema y descatalogadas
                    if (paraDescatalogar.Count > 0)
                    {
                        IDataServiceMoneda ds = Container.Instance.Get<IDataServiceMoneda>();

                        ds.CatalogarMonedas(paraDescatalogar);
                    }


                    //Paso 2: Guardamos el contenido al completo. Insertamos la nueva moneda en la edición
                    if (Current == null || !Current.IsNew || !String.IsNullOrEmpty(Current.Descripcion))
                        Guardar(Current);

                    Editar(monedas[0]);

                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }


        /// <summary>
        /// Detaches itself on the first box closed after subscribing, then matches the box id
        /// against the two stored ids. A cancelled box does nothing. Piece deletion acts on the
        /// piece selected when the box closes.
        /// </summary>
        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed;

            if (e.IdMessageBox == this.idMsgBoxConfirmacionBorradoMoneda)
            {
                if (!e.IsCancelled)
                    BorrarMonedaPendienteBorrado();
            }
            else if (e.IdMessageBox == this.idMsgBoxConfirmacionBorradoPieza)
            {
                if (!e.IsCancelled)
                    BorrarPieza(SourcePiezas.Current as PiezaMoneda);
            }
        }

        private void SendOnEdicionFinalizada()
        {
            if (OnEdicionFinalizada != null)
                OnEdicionFinalizada(this, new EventArgs());
        }
    }
}
