/*
 * Edits one ticket template (PlantillaTiquet) and its list of elements, and reports unsaved
 * changes through OnModifiedChanged. Setting Current loads a saved template's elements from
 * IDataServicePlantillasTiquet, fills in barcode descriptions, subscribes to change events and
 * hands the template to SourceElementos. Edits to the template's IsModified flag or to any loaded
 * element raise OnModifiedChanged(true), as do AddElemento and RemoveElemento, while Nuevo and
 * Guardar raise it with false. Current must hold a template, through Nuevo or the setter, before
 * AddElemento or RemoveElemento is called, because both read CurrentPlantilla.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class FichaPlantillaTiquet : NotifyPropertyClass, IFichaPlantillaTiquet
    {
        private PlantillaTiquet current;
        private SourceElementosPlantillaTiquet sourceElementos;
        public FichaPlantillaTiquet()
        {
            sourceElementos = new SourceElementosPlantillaTiquet();
        }
        public PlantillaTiquet CurrentPlantilla { get { return current; } }
        #region IFichaPlantillaTiquet Members
        /// <summary>
        /// Assigning null, or a value that is not a PlantillaTiquet, detaches the old handler and
        /// leaves current null without loading anything or raising "Current". A valid value has its
        /// elements loaded before the handler is attached and before "Current" is sent, so
        /// listeners see the template with its elements.
        /// </summary>
        public Base.Entidad Current
        {
            get
            {
                return current;
            }
            set
            {
                if (this.current != null)
                    this.current.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(current_PropertyChanged);
                this.current = value as PlantillaTiquet;
                if (this.current != null)
                {
                    LoadElementosCurrentPlantilla();
                    this.current.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(current_PropertyChanged);
                    SendPropertyChanged("Current");
                }
            }
        }

        /// <summary>
        /// Only called from the Current setter once current is non-null. A template marked IsNew is
        /// not queried, but it is still passed to SourceElementos, so the element source always
        /// follows the current template.
        /// </summary>
        private void LoadElementosCurrentPlantilla()
        {
            if (!this.Current.IsNew)
            {
                IDataServicePlantillasTiquet dataService = Container.Instance.Get<IDataServicePlantillasTiquet>();
                this.current.Elementos = dataService.GetElementosPlantilla(this.current.IdPlantillaTiquet);
                foreach (ElementoTiquet elemento in this.current.Elementos)
                {
                    // For barcode elements ValorTexto holds the GUID of a ConfigCodigoBarras; new
                    // Guid throws FormatException if the text is not a valid GUID. If no
                    // configuration is found, DescripcionAuxiliar is left unchanged.
                    if (elemento.TipoElemento == ElementoTiquet.TIPO_CODIGOBARRAS && !String.IsNullOrEmpty(elemento.ValorTexto))
                    {
                        IDataServiceCodigoBarras dataServiceCB = DRADEVO.Base.Container.Instance.Get<IDataServiceCodigoBarras>();
                        ConfigCodigoBarras configCB = dataServiceCB.GetCodigoBarrasById(new Guid(elemento.ValorTexto));
                        if (configCB != null)
                            elemento.DescripcionAuxiliar = configCB.Descripcion;
                    }
                    // Subscribing each loaded element means any property change on it flags the
                    // form as modified.
                    elemento.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(elemento_PropertyChanged);
                }
            }
            this.SourceElementos.SetPlantilla(this.current);
        }

        void elemento_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SendModifiedChanged(true);
        }

        public void Nuevo()
        {
            PlantillaTiquet plantilla = new PlantillaTiquet();
            plantilla.IsNew = true;
            this.Current = plantilla;
            
            // Setting Current does not reset the modified state, so it is cleared here: a fresh
            // template has no unsaved edits.
            SendModifiedChanged(false);
        }

        public void Guardar()
        {
            if (this.Current != null)
            {
                IDataServicePlantillasTiquet dataService = DRADEVO.Base.Container.Instance.Get<IDataServicePlantillasTiquet>();
                // IsNew decides between insert and update. After either call the form reports
                // itself unmodified.
                if (this.Current.IsNew) dataService.InsertPlantilla(this.CurrentPlantilla);
                else dataService.UpdatePlantilla(this.CurrentPlantilla);
                SendModifiedChanged(false);
            }
        }

        public void Borrar()
        {
            if (this.Current != null)
            {
                IDataServicePlantillasTiquet dataService = DRADEVO.Base.Container.Instance.Get<IDataServicePlantillasTiquet>();
                // Current stays assigned after the delete, and the modified state is not changed
                // here.
                dataService.DeletePlantilla(this.CurrentPlantilla);
            }
        }

        public ElementoTiquet AddElemento(int idTipoElemento)
        {
            ElementoTiquet elemento = new ElementoTiquet();
            elemento.IsNew = elemento.IsModified = true;
            // The new element takes the template's id and the position returned by
            // GetNuevaPosicion, then joins SourceElementos.
            elemento.IdPlantillaTiquet = CurrentPlantilla.IdPlantillaTiquet;
            elemento.TipoElemento = (short)idTipoElemento;
            elemento.Posicion = CurrentPlantilla.GetNuevaPosicion();
            this.SourceElementos.Add(elemento);
            Current.IsModified = true;
            SendModifiedChanged(true);
            return elemento; 
        }

        public void RemoveElemento(ElementoTiquet elemento)
        {
            // The element is kept in ElementosBorrados so a later save can know what was removed.
            this.CurrentPlantilla.ElementosBorrados.Add(elemento);
            // Closes the gap left by the removed element: with positions 1, 2, 3, 4 and position 2
            // removed, 3 becomes 2 and 4 becomes 3. The removed element itself is not shifted,
            // since its position is not greater than its own.
            int posicionBorrada = elemento.Posicion;
            foreach (ElementoTiquet e in this.CurrentPlantilla.Elementos)
            {
                if (e.Posicion > posicionBorrada)
                    e.Posicion = e.Posicion - 1;
            }
            SourceElementos.Remove(elemento);
            Current.IsModified = true;
            SendModifiedChanged(true);
        }

        public SourceElementosPlantillaTiquet SourceElementos
        {
            get { return sourceElementos; }
        }
        #endregion

        private void current_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of IsModified to true is forwarded; IsModified turning false raises
            // nothing from here.
            if (e.PropertyName == "IsModified" && this.Current.IsModified)
                SendModifiedChanged(true);
        }

        #region IFicha Members
        /// <summary>
        /// Holds the handler chain behind OnModifiedChanged; SendModifiedChanged raises it only
        /// when at least one handler is attached.
        /// </summary>
        private EnabledChangedEventHandler modifiedChanged;
        private void SendModifiedChanged(bool value)
        {
            if (modifiedChanged != null)
                modifiedChanged(this, new EnabledChangedEventArgs(value));
        }
        public event EnabledChangedEventHandler OnModifiedChanged
        {
            add { modifiedChanged = (EnabledChangedEventHandler)Delegate.Combine(modifiedChanged, value); }
            remove { modifiedChanged = (EnabledChangedEventHandler)Delegate.Remove(modifiedChanged, value); }
        }
        #endregion
    }
}
