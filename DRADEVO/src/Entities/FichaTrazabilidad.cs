/*
 * Represents a record made of an alias and a collection of CampoFichaTrazabilidad fields, and
 * keeps its own IsModified flag in step with them. The constructor creates Campos and hooks its
 * CollectionChanged event, which subscribes to the PropertyChanged event of each added field and
 * unsubscribes removed ones. Any change to the collection, or a notification from a field that
 * reports itself modified, marks the record modified. ClearState resets the record first and then
 * each of its fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DRADEVO.Entities
{
    public class FichaTrazabilidad : DRADEVO.Base.Entidad
    {
        string alias;
        
        public FichaTrazabilidad()
        {
            // Campos has a private setter, so the collection created here stays the one whose
            // CollectionChanged is hooked.
            this.Campos = new ObservableCollection<CampoFichaTrazabilidad>();
            this.Campos.CollectionChanged += new NotifyCollectionChangedEventHandler(Campos_CollectionChanged);
        }

        public int IdFicha
        {
            get;
            set;
        }

        public int IdTipoFicha
        {
            get;
            set;
        }

        public int NumeroFicha
        {
            get;
            set;
        }

        public DateTime FechaModificado
        {
            get;
            set;
        }

        public string Alias
        {
            get
            {
                return this.alias;
            }
            set
            {
                if (this.alias != value)
                {
                    this.alias = value;

                    this.IsModified = true;

                    SendPropertyChanged("Alias");
                }
            }
        }

        public string GlowColor
        {
            get
            {
                // TimeSpan.Days truncates, so 7 days and some hours still gives GREEN and 8 whole
                // days gives RED. An unset FechaModificado (DateTime.MinValue) gives RED.
                return DateTime.Now.Subtract(this.FechaModificado).Days > 7 ? "RED" : "GREEN";
            }
        }

        public ObservableCollection<CampoFichaTrazabilidad> Campos
        {
            get;
            private set;
        }

        void Campos_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (CampoFichaTrazabilidad campo in e.NewItems)
                {
                    campo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(campo_PropertyChanged);
                }
            }

            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (CampoFichaTrazabilidad campo in e.OldItems)
                {
                    // Removal works with a fresh delegate because delegates compare equal by
                    // target and method.
                    campo.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(campo_PropertyChanged);
                }
            }

            // Runs on any collection change, including replace, move and reset, even when no items
            // are listed.
            this.IsModified = true;
        }

        void campo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CampoFichaTrazabilidad campo = sender as CampoFichaTrazabilidad;

            if (campo != null)
            {
                // Notifications from an unmodified field, such as a selection or lookup filter
                // change, do not mark the record.
                if (campo.IsModified)
                {
                    this.IsModified = true;
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only when the alias is null or empty and every field has an empty Valor, a
                // MinValue date and a zero number. With no alias and no fields, the result is
                // true.
                bool result = string.IsNullOrEmpty(this.Alias);

                if (result)
                {
                    foreach (CampoFichaTrazabilidad campo in this.Campos)
                    {
                        if (!string.IsNullOrEmpty(campo.Valor) || campo.ValorFecha != DateTime.MinValue || campo.ValorNumerico != 0.0M)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else
                {
                    result = false;
                }

                return result;
            }
        }

        public override void ClearState()
        {
            base.ClearState();

            foreach (CampoFichaTrazabilidad campo in this.Campos)
            {
                campo.ClearState();
            }
        }


        /// <summary>
        /// Linear scan that stops at the first field with a matching IdCampoTipoFicha; an empty
        /// collection gives false.
        /// </summary>
        public bool ExisteTipoCampoFicha(int idCampoTipoFicha)
        {
            bool result = false;

            if (this.Campos != null && this.Campos.Count > 0)
            {
                foreach (CampoFichaTrazabilidad campo in this.Campos)
                {
                    if (campo.IdCampoTipoFicha == idCampoTipoFicha)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }
    }
}
