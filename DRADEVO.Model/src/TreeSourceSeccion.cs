/*
 * Feeds a two-level tree of sections and their families. GetRootLevel loads and caches the
 * sections, and GetNextLevel loads the families of one section. Selection lives in each entity's
 * IsSelected flag: the SelectedChanged handlers keep at most one item selected per level and
 * derive CurrentSeccion and CurrentFamilia from whichever item is flagged, so the navigation and
 * add or remove methods move the flag rather than the current item. While an entity is current,
 * its PropertyChanged is watched so that changes to IsModified raise the modification events.
 * GetRootLevel must have run before the section methods have a list to work on, and GetNextLevel
 * before the family methods do.
 */
using DRADEVO.Base;
using Container = DRADEVO.Base.Container;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DRADEVO.Model
{
    public class TreeSourceSeccion : ITreeSourceSeccion
    {
        /// <summary>
        /// Resolved once in the constructor; every fetch of sections and families goes through it.
        /// </summary>
        private IDataServiceArticulo dataServiceArticulo;
        /// <summary>
        /// Null until the first successful GetRootLevel, and null again after a failed one so the
        /// next call refetches.
        /// </summary>
        private IList<Seccion> secciones;
        /// <summary>
        /// Families of the section whose id is held in filtroFamilia.IdSeccion; null when no
        /// section is loaded.
        /// </summary>
        private IList<Familia> familiasCurrentSeccion;
        private Seccion currentSeccion;
        private Familia currentFamilia;
        /// <summary>
        /// Last IsModified value reported for the current family, kept so the change event fires
        /// only when the value really flips.
        /// </summary>
        private bool isCurrentFamiliaModificada;
        private bool isCurrentSeccionModificada;
        /// <summary>
        /// Reused for every family fetch; its IdSeccion of -1 means no section is loaded, and
        /// GetNextLevel compares against it to skip reloading the same section.
        /// </summary>
        private FiltroFamilia filtroFamilia;

        public TreeSourceSeccion() 
		{
            this.dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
            this.filtroFamilia = new FiltroFamilia();
            this.filtroFamilia.IdSeccion = -1;
            filtroFamilia.OrdenarPorPosicion = false;
            // Families are fetched sorted by description, not by their Posicion field.
            filtroFamilia.OrdenarPorDescripcion = true;
        }

        public Familia CurrentFamilia
        {
            get { return this.currentFamilia; }
            // Order matters: Changing is raised while the old family is still current, the old
            // entity is unhooked before the field changes, and the modified flag is resynced
            // before the new one is hooked. Removing with a new delegate works because delegates
            // compare by target and method.
            set
            {
                if (this.currentFamilia != value)
                {
                    SendCurrentFamiliaChanging();
                    if (this.currentFamilia != null)
                        this.currentFamilia.PropertyChanged -= new PropertyChangedEventHandler(Entidad_PropertyChanged);
                    this.currentFamilia = value;
                    this.ActualizarControlCambiosFamilia(this.currentFamilia);
                    if (this.currentFamilia != null)
                        this.currentFamilia.PropertyChanged += new PropertyChangedEventHandler(Entidad_PropertyChanged);
                    SendCurrentFamiliaChanged();
                    SendPropertyChanged("IsFirstFamilia");
                    SendPropertyChanged("IsLastFamilia");
                    SendPropertyChanged("CurrentFamilia");
                }
            }
        }

        public Seccion CurrentSeccion
        {
            get { return this.currentSeccion; }
            set
            {
                if (this.currentSeccion != value)
                {
                    this.SendCurrentSeccionChanging();
                    if (this.currentSeccion != null)
                        this.currentSeccion.PropertyChanged -= new PropertyChangedEventHandler(this.Entidad_PropertyChanged);
                    this.currentSeccion = value;
                    // Resyncs the modified flag to the new section, treating null as unmodified,
                    // so OnSeccionModificadaChanged fires only if the value differs from the one
                    // last reported.
                    this.ActualizarControlCambiosSeccion(this.currentSeccion);
                    if (this.currentSeccion != null)
                        this.currentSeccion.PropertyChanged += new PropertyChangedEventHandler(Entidad_PropertyChanged);
                    this.SendCurrentSeccionChanged();
                    this.SendPropertyChanged("IsFirstSeccion");
                    this.SendPropertyChanged("IsLastSeccion");
                    this.SendPropertyChanged("CurrentSeccion");
                }
            }
        }

        /// <summary>
        /// False when nothing is loaded or nothing is current; otherwise true only when the current
        /// section sits at index 0.
        /// </summary>
        public bool IsFirstSeccion
        {
            get
            {
                bool res = false;
                if (this.secciones != null && this.CurrentSeccion != null)
                {
                    int index = this.secciones.IndexOf(this.CurrentSeccion);
                    res = index == 0;
                }
                return res;
            }
        }

        public bool IsLastSeccion
        {
            get
            {
                bool res = false;
                if (this.secciones != null && this.CurrentSeccion != null)
                {
                    int index = this.secciones.IndexOf(this.CurrentSeccion);
                    // With 3 sections and the current one at index 2, 2 equals 3 - 1, so this is
                    // true.
                    res = index == this.secciones.Count - 1;
                }
                return res;
            }
        }

        public bool IsFirstFamilia
        {
            get
            {
                bool res = false;
                if (this.familiasCurrentSeccion != null && this.CurrentFamilia != null)
                {
                    int index = this.familiasCurrentSeccion.IndexOf(CurrentFamilia);
                    res = index == 0;
                }
                return res;
            }
        }

        public bool IsLastFamilia
        {
            get
            {
                bool res = false;
                if (this.familiasCurrentSeccion != null && this.CurrentFamilia != null)
                {
                    int index = this.familiasCurrentSeccion.IndexOf(this.CurrentFamilia);
                    res = index == this.familiasCurrentSeccion.Count - 1;
                }
                return res;
            }
        }

        #region MŽtodos Privados

        /// <summary>
        /// When one section's selection changes, every other selected section is cleared. The
        /// handler is detached around each clear so clearing does not re-enter it for every cleared
        /// section. If the sender itself was deselected, nothing may remain selected and
        /// CurrentSeccion becomes null.
        /// </summary>
        private void seccion_SelectedChanged(Object sender, SelectedChangedEventArgs e)
        {
            if (this.secciones != null)
            {
                Seccion s = sender as Seccion;
                foreach (Seccion sec in this.secciones)
                {
                    if (sec != s && sec.IsSelected)
                    {
                        sec.SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(seccion_SelectedChanged);
                        sec.IsSelected = false;
                        sec.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(seccion_SelectedChanged);
                    }
                }
            }
            this.CurrentSeccion = this.GetSelected(secciones) as Seccion;
        }

        private void familia_SelectedChanged(Object sender, SelectedChangedEventArgs e)
        {
            if (this.familiasCurrentSeccion != null)
            {
                Familia f = sender as Familia;
                foreach (Familia fc in this.familiasCurrentSeccion)
                {
                    if (fc != f && fc.IsSelected)
                    {
                        fc.SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(familia_SelectedChanged);
                        fc.IsSelected = false;
                        fc.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(familia_SelectedChanged);
                    }
                }
            }
            this.CurrentFamilia = (this.GetSelected(this.familiasCurrentSeccion) as Familia);
        }

        /// <summary>
        /// Returns the first item whose IsSelected is true, or null for a null list or when none is
        /// selected; every item must implement ISeleccionable or the cast in the loop throws.
        /// </summary>
        private ISeleccionable GetSelected(System.Collections.IEnumerable items)
        {
            if (items == null)
                return null;
            foreach (ISeleccionable item in items)
            {
                if (item.IsSelected)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// Entities implementing IEntidad matter only when IsModified changes, and other property
        /// changes from them are ignored. Senders that are not IEntidad pass straight through to
        /// the type checks.
        /// </summary>
        private void Entidad_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (sender is IEntidad && !e.PropertyName.Equals("IsModified"))
                return;
            if (sender is Seccion)
            {
                this.ActualizarControlCambiosSeccion(sender as Seccion);
            }
            else if (sender is Familia)
            {
                this.ActualizarControlCambiosFamilia(sender as Familia);
            }
        }

        /// <summary>
        /// Null counts as unmodified. Switching from a modified section to an unmodified one raises
        /// the event once, while switching between two modified ones raises nothing.
        /// </summary>
        private void ActualizarControlCambiosSeccion(Seccion seccion)
        {
            if (seccion == null)
            {
                if (this.isCurrentSeccionModificada)
                {
                    this.isCurrentSeccionModificada = false;
                    this.SendOnSeccionModificadaChanged();
                }
                return;
            }
            if (seccion.IsModified != this.isCurrentSeccionModificada)
            {
                this.isCurrentSeccionModificada = seccion.IsModified;
                this.SendOnSeccionModificadaChanged();
            }
        }

        private void ActualizarControlCambiosFamilia(Familia familia)
        {
            if (familia == null)
            {
                if (this.isCurrentFamiliaModificada)
                {
                    this.isCurrentFamiliaModificada = false;
                    this.SendOnFamiliaModificadaChanged();
                }
                return;
            }
            if (familia.IsModified != this.isCurrentFamiliaModificada)
            {
                this.isCurrentFamiliaModificada = familia.IsModified;
                this.SendOnFamiliaModificadaChanged();
            }
        }

        #endregion
        
        #region ITreeSourceSeccion

        public event EventHandler<EventArgs> MovedPreviousSeccion;
        public event EventHandler<EventArgs> MovedNextSeccion;
        public event EventHandler<CurrentChangingEventArgs> CurrentFamiliaChanging;
        public event EventHandler<EventArgs> CurrentFamiliaChanged;
        public event EventHandler<CurrentChangingEventArgs> CurrentSeccionChanging;
        public event EventHandler<EventArgs> CurrentSeccionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<EventArgs> OnSeccionModificadaChanged;
        public event EventHandler<EventArgs> OnFamiliaModificadaChanged;        

        /// <summary>
        /// Sections are fetched and subscribed to only on the first successful call; later calls just re-sort
        /// the cached list by Nombre, so sections added later stay in alphabetical order.
        /// </summary>
        public List<Object> GetRootLevel()
        {
            List<Object> nodes = new List<Object>();
            FiltroSeccion f = new FiltroSeccion();
            f.OrdenarAlfabeticamente = true;
            try
            {
                // Only the first call subscribes to the sections; later calls keep the same
                // objects, so each keeps exactly one handler.
                if (this.secciones == null)
                {
                    this.secciones = this.dataServiceArticulo.GetSecciones(f);
                    foreach (Seccion s in this.secciones)
                        s.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(seccion_SelectedChanged);
                }
                else
                {
                    this.secciones = this.secciones.OrderBy(s => s.Nombre).ToList();
                }
                if (this.secciones != null)
                {
                    // A new list of the same objects is returned, so the caller's node list does
                    // not share storage with the cached one.
                    nodes = this.secciones.OfType<Object>().ToList();
                    // Re-derives the current section from the selection flags, which may still be
                    // set from before a re-sort.
                    this.CurrentSeccion = this.GetSelected(this.secciones) as Seccion;
                }
                else
                {
                    // A null result from the service clears all family state and both current
                    // items, so nothing stale stays selected.
                    this.familiasCurrentSeccion = null;
                    this.filtroFamilia.IdSeccion = -1;
                    this.CurrentSeccion = null;
                    this.CurrentFamilia = null;
                }
            }
            catch { this.secciones = null; }
            // If anything above threw, secciones was reset to null so the next call fetches again,
            // and the caller gets whatever nodes held, normally the empty list.
            return nodes;
        }

        /// <summary>
        /// Families are refetched only when the node is a section whose id differs from the
        /// filter's. For example, with the filter at -1, section 5 loads and sets the filter to 5,
        /// and a second call for section 5 reuses the cached list. A null node clears the cache,
        /// and a null or non-section node returns null.
        /// </summary>
        public List<Object> GetNextLevel(Object currentNode)
        {
            List<Object> nodes = null;
            Seccion seccion = null;

            try
            {
                if (currentNode != null)
                {
                    seccion = currentNode as Seccion;
                    if (seccion != null && seccion.IdSeccion != this.filtroFamilia.IdSeccion)
                    {
                        try
                        {
                            // The id is recorded before the fetch, so if the fetch fails the empty
                            // list stays cached for this section and a later call for the same id
                            // does not retry.
                            this.filtroFamilia.IdSeccion = seccion.IdSeccion;
                            this.familiasCurrentSeccion = this.dataServiceArticulo.GetFamilias(this.filtroFamilia);
                            if (this.familiasCurrentSeccion != null)
                            {
                                foreach (Familia f in this.familiasCurrentSeccion)
                                    f.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(familia_SelectedChanged);
                            }
                        }
                        catch { this.familiasCurrentSeccion = new List<Familia>(); }
                    }
                }
                else
                {
                    this.familiasCurrentSeccion = null;
                    this.filtroFamilia.IdSeccion = -1;
                }
                if (this.familiasCurrentSeccion != null && seccion != null)
                {
                    nodes = this.familiasCurrentSeccion.OfType<Object>().ToList();
                }
                // Runs even when the families came from the cache, so CurrentFamilia always
                // matches the selection flags of the list now loaded, or becomes null.
                this.CurrentFamilia = (this.GetSelected(this.familiasCurrentSeccion) as Familia);
            }
            catch {  }
            return nodes;
        }

        /// <summary>
        /// The section is appended at the end, and re-sorting waits for the next GetRootLevel.
        /// Setting IsSelected on each entry lets the selection handler make the new section
        /// current.
        /// </summary>
        public void AddSeccion(Seccion seccion)
        {
            if (seccion == null || this.secciones == null)
                return;
            
            this.secciones.Add(seccion);
            seccion.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(seccion_SelectedChanged);
            foreach (Seccion sec in this.secciones)
                sec.IsSelected = sec == seccion;
        }

        /// <summary>
        /// After removal, the section that moved into the freed slot is selected, or the first one
        /// if the removed section was last. With 4 sections, removing index 1 selects the new index
        /// 1, while removing index 3 leaves count 3, fails 3 &lt; 3 and selects index 0.
        /// </summary>
        public void RemoveSeccion(Seccion seccion)
        {
            if (seccion == null || this.secciones == null)
                return;
            seccion.SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(seccion_SelectedChanged);
            int index = this.secciones.IndexOf(seccion);
            this.secciones.Remove(seccion);
            if (index != -1 && this.secciones.Count > 0)
            {
                if (index < this.secciones.Count)
                {
                    this.secciones[index].IsSelected = true;
                }
                else
                {
                    this.secciones[0].IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Moving is done by selecting the neighbour, so the selection handler updates
        /// CurrentSeccion; MovedNextSeccion is raised only when a move actually happened.
        /// </summary>
        public void NextSeccion()
        {
            if (this.CurrentSeccion == null)
                return;
            
            int index = this.secciones.IndexOf(this.CurrentSeccion);
            if (index != -1 && index + 1 < this.secciones.Count)
            {
                this.secciones[index + 1].IsSelected = true;
                this.SendMovedNextSeccion();
            }
        }

        public void PreviousSeccion()
        {
            if (this.CurrentSeccion == null)
                return;
            int index = this.secciones.IndexOf(this.CurrentSeccion);
            if (index != -1 && index > 0)
            {
                this.secciones[index - 1].IsSelected = true;
                this.SendMovedPreviousSeccion();
            }
        }

        /// <summary>
        /// Posicion is the count before adding, so with 3 families the new one gets 3, one past the
        /// last 0-based position. Selecting it fires the handler, which clears the others.
        /// </summary>
        public void AddFamilia(Familia familia)
        {
            if (familia == null || this.familiasCurrentSeccion == null)
                return;
            
            familia.SelectedChanged += new EventHandler<SelectedChangedEventArgs>(familia_SelectedChanged);
            familia.Posicion = this.familiasCurrentSeccion.Count;
            this.familiasCurrentSeccion.Add(familia);
            familia.IsSelected = true;
            this.CurrentFamilia = familia;
        }

        /// <summary>
        /// Positions are closed up and a neighbour is selected. For example, with positions 0 to 3,
        /// removing position 1 shifts 2 and 3 down to 1 and 2 and selects index 1. Removing index 3
        /// of 4 leaves count 3, so indexFinal is 2. When the list becomes empty, indexFinal is -1,
        /// nothing is selected and CurrentFamilia ends up null.
        /// </summary>
        public void RemoveFamilia(Familia familia)
        {
            if (familia == null || this.familiasCurrentSeccion == null || !this.familiasCurrentSeccion.Contains(familia))
                return;
            familia.SelectedChanged -= new EventHandler<SelectedChangedEventArgs>(familia_SelectedChanged);
            int index = this.familiasCurrentSeccion.IndexOf(familia);
            if (index != -1)
            {
                this.familiasCurrentSeccion.Remove(familia);
                int indexFinal = (index < this.familiasCurrentSeccion.Count) ? 
                                    index : this.familiasCurrentSeccion.Count - 1;
                for (int i = 0; i < this.familiasCurrentSeccion.Count; i++)
                {
                    Familia f = this.familiasCurrentSeccion[i];
                    if (f.Posicion > familia.Posicion)
                        f.Posicion = f.Posicion - 1;
                    f.IsSelected = (i == indexFinal);
                }
            }
            this.CurrentFamilia = this.GetSelected(this.familiasCurrentSeccion) as Familia;
        }

        /// <summary>
        /// Moves by selecting the next family so the handler updates CurrentFamilia; unlike the
        /// section version, no event is raised.
        /// </summary>
        public void NextFamilia()
        {
            if (this.CurrentFamilia == null || this.familiasCurrentSeccion == null)
                return;
            int i = this.familiasCurrentSeccion.IndexOf(this.CurrentFamilia);
            if (i != -1 && i + 1 < this.familiasCurrentSeccion.Count)
                this.familiasCurrentSeccion[i + 1].IsSelected = true;
        }

        public void PreviousFamilia()
        {
            if (this.CurrentFamilia == null || this.familiasCurrentSeccion == null)
                return;
            int i = this.familiasCurrentSeccion.IndexOf(this.CurrentFamilia);
            if (i != -1 && i > 0)
                this.familiasCurrentSeccion[i - 1].IsSelected = true;
        }

        /// <summary>
        /// Sets CurrentFamilia directly from the first family with a matching id without touching
        /// any IsSelected flag; an unknown id or an unloaded list clears the current family.
        /// </summary>
        public void SeleccionarFamilia(int idFamilia)
        {
            bool seleccionado = false;
            if (this.familiasCurrentSeccion != null)
            {
                foreach (Familia familia in this.familiasCurrentSeccion)
                {
                    if (familia.IdFamilia == idFamilia)
                    {
                        this.CurrentFamilia = familia;
                        seleccionado = true;
                        break;
                    }
                }
            }
            if (!seleccionado)
                this.CurrentFamilia = null;
        }

        #endregion

        #region Send to suscribers

        /// <summary>
        /// Each Send helper raises its event only when someone has subscribed, with this object as
        /// sender.
        /// </summary>
        private void SendMovedPreviousSeccion()
        {
            if (this.MovedPreviousSeccion != null)
                this.MovedPreviousSeccion(this, new EventArgs());
        }

        private void SendMovedNextSeccion()
        {
            if (this.MovedNextSeccion != null)
                this.MovedNextSeccion(this, new EventArgs());
        }

        private void SendCurrentSeccionChanging()
        {
            if (this.CurrentSeccionChanging != null)
                this.CurrentSeccionChanging(this, new CurrentChangingEventArgs());
        }

        private void SendCurrentSeccionChanged()
        {
            if (this.CurrentSeccionChanged != null)
                this.CurrentSeccionChanged(this, new EventArgs());
        }

        private void SendCurrentFamiliaChanging()
        {
            if (this.CurrentFamiliaChanging != null)
                this.CurrentFamiliaChanging(this, new CurrentChangingEventArgs());
        }

        private void SendCurrentFamiliaChanged()
        {
            if (this.CurrentFamiliaChanged != null)
                this.CurrentFamiliaChanged(this, new EventArgs());
        }

        private void SendOnSeccionModificadaChanged()
        {
            if (this.OnSeccionModificadaChanged != null)
                this.OnSeccionModificadaChanged(this, new EventArgs());
        }

        private void SendOnFamiliaModificadaChanged()
        {
            if (this.OnFamiliaModificadaChanged != null)
                this.OnFamiliaModificadaChanged(this, new EventArgs());
        }

        private void SendPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
