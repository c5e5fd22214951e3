/*
 * Models a slide presentation and its display settings, with its Diapositiva items kept in an
 * observable collection. Every setter except the auto-property IdPresentacion changes its field
 * only when the value differs, then sets IsModified and raises a notification. The collection
 * handler subscribes to each added slide and copies ProporcionPantalla onto it, so both list edits
 * and slide edits reach IsModified. Dispose detaches those handlers and drops the list.
 */
using System;
using System.Collections.ObjectModel; 
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.Specialized;
using DRADEVO.Base;
using System.Windows;

namespace DRADEVO.Entities
{
    public class Presentacion : Entidad
    {
        /// <summary>
        /// The handler is attached before any slide exists, so every slide added later is
        /// subscribed and given the current proportion.
        /// </summary>
        public Presentacion()
        {
            diapositivas = new ObservableCollection<Diapositiva>();

            diapositivas.CollectionChanged += new NotifyCollectionChangedEventHandler(diapositivas_CollectionChanged);
        }

        public Presentacion(bool isNew)
            : this()
        {
            // The interval field starts at 0, so assigning the minimum runs the setter's full path
            // and sets IsModified; IsNew is set afterwards. With isNew false, IdPresentacion stays
            // Guid.Empty and the interval stays 0.
            if (isNew == true)
            {
                IdPresentacion = Guid.NewGuid();
                IntervaloEntreDiapositivas = MIN_INTERVALO_DIAPOSITIVA;

                IsNew = isNew;
            }
        }

        public void Dispose()
        {
            if (diapositivas != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method. Once the list is null, the ProporcionPantalla setter and IsEmpty throw
                // when they reach it, while GetDiapositiva and ClearState check for null.
                diapositivas.CollectionChanged -= new NotifyCollectionChangedEventHandler(diapositivas_CollectionChanged);
                
                foreach (Diapositiva diapositiva in diapositivas)
	            {
                    diapositiva.PropertyChanged -= new PropertyChangedEventHandler(diapositiva_PropertyChanged);
	            }
                diapositivas = null;
            }
        }

        public Guid IdPresentacion { get; set; }

        public string Descripcion
        {
            get
            {
                return descripcion;
            }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;

                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }

        public bool MostrarVentaEnSubTotal
        {
            get
            {
                return mostrarVentaEnSubTotal;
            }
            set
            {
                if (mostrarVentaEnSubTotal != value)
                {
                    mostrarVentaEnSubTotal = value;

                    IsModified = true;
                    SendPropertyChanged("MostrarVentaEnSubTotal");
                }
            }
        }

        public bool MostrarVentaEnModoTPV 
        {
            get
            {
                return mostrarVentaEnModoTPV;
            }
            set
            {
                if (mostrarVentaEnModoTPV != value)
                {
                    mostrarVentaEnModoTPV = value;

                    IsModified = true;
                    SendPropertyChanged("MostrarVentaEnModoTPV");
                }
            }
        }

        /// <summary>
        /// This is the lower bound for the interval setter and the threshold that IsEmpty tests
        /// against.
        /// </summary>
        public const int MIN_INTERVALO_DIAPOSITIVA = 5;
        public int IntervaloEntreDiapositivas
        {
            get
            {
                return intervaloEntreDiapositivas;
            }
            set
            {
                // The comparison uses the raw value before clamping: with the interval at 5,
                // assigning 3 passes the check, stores 5 again, and still sets IsModified and
                // notifies.
                if (intervaloEntreDiapositivas != value)
                {
                    intervaloEntreDiapositivas = Math.Max(MIN_INTERVALO_DIAPOSITIVA, value);

                    IsModified = true;
                    SendPropertyChanged("IntervaloEntreDiapositivas");
                }
            }
        } 

        public VerticalAlignment PosicionDisplay 
        {
            get
            {
                return posicionDisplay;
            }
            set
            {
                if (posicionDisplay != value)
                {
                    posicionDisplay = value;

                    IsModified = true;
                    SendPropertyChanged("PosicionDisplay");
                }
            }
        }

        /// <summary>
        /// Defaults to true, which is the value IsEmpty expects for an untouched presentation.
        /// </summary>
        private bool transicionEntreDiapositivas = true;
        public bool TransicionEntreDiapositivas
        {
            get
            {
                return transicionEntreDiapositivas;
            }
            set
            {
                if (transicionEntreDiapositivas != value)
                {
                    transicionEntreDiapositivas = value;

                    IsModified = true;
                    SendPropertyChanged("TransicionEntreDiapositivas");
                }
            }
        }

        public ProporcionPantalla ProporcionPantalla
        {
            get
            {
                return proporcionPantalla;
            }
            set
            {
                if (proporcionPantalla != value)
                {
                    proporcionPantalla = value;

                    // The proportion is pushed to every existing slide; new slides get it in
                    // diapositivas_CollectionChanged.
                    foreach (Diapositiva diapositiva in diapositivas)
                    {
                        diapositiva.ProporcionPantalla = this.ProporcionPantalla;
                    }

                    IsModified = true;
                    SendPropertyChanged("ProporcionPantalla");
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only when every checked setting is at its default and there are no slides;
                // PosicionDisplay and ProporcionPantalla are not considered. The interval of 0
                // left by the parameterless constructor also counts as empty.
                bool isEmpty = string.IsNullOrEmpty(descripcion) && intervaloEntreDiapositivas <= MIN_INTERVALO_DIAPOSITIVA
                                && !mostrarVentaEnModoTPV && !mostrarVentaEnSubTotal && transicionEntreDiapositivas 
                                && diapositivas.Count == 0;

                return isEmpty;
            }
        }

        public ObservableCollection<Diapositiva> Diapositivas
        {
            get
            {
                return diapositivas;
            }
        }

        /// <summary>
        /// Returns the first slide whose IdDiapositiva matches, or null when none does or when the
        /// list is null or empty.
        /// </summary>
        public Diapositiva GetDiapositiva(Guid idDiapositiva)
        {
            if(Diapositivas != null && Diapositivas.Count > 0)
            {
                foreach (Diapositiva diapositiva in Diapositivas)
                {
                    if (idDiapositiva == diapositiva.IdDiapositiva)
                    {
                        return diapositiva;
                    }
                }
            }

            return null;                
        }




        private void diapositivas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (Diapositiva item in e.NewItems)
                {
                    // The proportion is assigned before subscribing, so any notification that
                    // assignment raises does not reach this presentation.
                    item.ProporcionPantalla = this.ProporcionPantalla;
                    item.PropertyChanged += new PropertyChangedEventHandler(diapositiva_PropertyChanged);
                }
            }
            // A Clear raises Reset with OldItems null, so slides removed that way are not
            // unsubscribed here.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                foreach (Diapositiva item in e.OldItems)
                {
                    item.PropertyChanged -= new PropertyChangedEventHandler(diapositiva_PropertyChanged);
                }
            }

            // Any change, including a move, marks the presentation as modified.
            IsModified = true;
        }

        private void diapositiva_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The slide's flag is copied rather than combined, so IsModified follows whichever
            // slide raised the last change, true or false.
            IsModified = (sender as Diapositiva).IsModified;
        }


        private string descripcion;
        private bool mostrarVentaEnSubTotal;
        private bool mostrarVentaEnModoTPV;
        private int intervaloEntreDiapositivas;
        private ProporcionPantalla proporcionPantalla;
        private VerticalAlignment posicionDisplay;
        private ObservableCollection<Diapositiva> diapositivas;

        public Point GetPosicionDisplay()
        {
            Point point = GetPosicionDisplay(ProporcionPantalla, PosicionDisplay);

            return point;
        }

        public static Point GetPosicionDisplay(ProporcionPantalla proporcionPantalla, VerticalAlignment posicionVertical)
        {
            Point point = new Point();

            // X is always 0. Y is 0 for Top and, for any other alignment, 626 on Rectangular4x3 or
            // 430 on Panoramica16x9; any other proportion gives (0, 0).
            switch (proporcionPantalla)
            {
                case ProporcionPantalla.Rectangular4x3:                    
                    point.X = 0;
                    point.Y = posicionVertical == VerticalAlignment.Top ? 0 : 626;
                    break;
                case ProporcionPantalla.Panoramica16x9:
                    point.X = 0;
                    point.Y = posicionVertical == VerticalAlignment.Top ? 0 : 430;
                    break;
                default:
                    break;
            }

            return point;
        }

        
        public override void ClearState()
        {
            // The base state is cleared first, then each slide; after Dispose only the base part
            // runs.
            base.ClearState();

            if (diapositivas != null)
            {
                foreach (Diapositiva diapositiva in diapositivas)
                {
                    diapositiva.ClearState();
                }
            }
        }

        public void RefreshIntervaloEntreDiapositivas()
        {
            // Raises the interval notification without touching the value, so bindings reread the
            // stored, possibly clamped, value.
            this.SendPropertyChanged("IntervaloEntreDiapositivas");
            
        }
    }
}
