/*
 * Abstract report built from an ordered list of bands, one of which may be the header band. When
 * DataContext is assigned it is pushed down to bands already in the list that have no context of
 * their own. Bands added later stay without a context until DataContext is set again. Subclasses
 * fill the bands in Generar, AddPuntoFinalInforme appends a closing band, and SendRefrescar tells
 * the listener to redraw, passing Visualizador as the sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DRADEVO.Base.Informes
{
    public abstract class Informe : IDisposable
    {
        IList<BandaInforme> bandas;
        ISourceInforme dataContext;

        public Informe(double width)
        {
            bandas = new List<BandaInforme>();
            Width = width;
        }

        public event RoutedEventHandler OnRefrescar;
        public IEnumerable<BandaInforme> Bandas { get { return bandas; } }
        public BandaInformeCabecera BandaCabecera { get; private set; }
        public double Width { get; set; }
        public Object Visualizador { get; set; }
        public string Nombre { get; set; }

        public ISourceInforme DataContext
        {
            get { return dataContext; }
            set
            {
                dataContext = value;
                // Assigning null keeps the bands' current contexts, because SetDataContext returns
                // early on a null context.
                SetDataContext(bandas);
            }
        }

        public bool IsPuntoFinalInformeAnadido { get; set; }        
        //
        // private methods
        //
        #region private methods

        private void SetDataContext(System.Collections.IEnumerable lista)
        {
            if (dataContext == null || lista == null) return;
            foreach (BandaInforme banda in lista)
            {
                if( banda.DataContext == null )
                    banda.DataContext = DataContext;
            }
        }

        private void UnsetDataContext(System.Collections.IEnumerable lista)
        {
            if (lista == null) return;
            foreach (BandaInforme banda in lista)
            {
                banda.DataContext = null;
            }
        }

        #endregion

        //
        // public methods
        //
        #region public methods

        public BandaInformeCabecera AddBandaCabecera()
        {
            var banda = new BandaInformeCabecera();
            bandas.Add(banda);
            // Calling this twice adds two header bands; BandaCabecera then refers to the later
            // one.
            BandaCabecera = banda;
            return banda;
        }

        public BandaInforme AddBanda()
        {
            var banda = new BandaInforme();
            bandas.Add(banda);
            return banda;
        }

        public FormatoFila GetFilaDetalle()
        {
            // Bands are searched in the order they were added, so the first band with a detail row
            // wins.
            foreach (BandaInforme b in bandas)
            {
                if (b.FilaDetalle != null)
                    return b.FilaDetalle;
            }
            return null;
        }

        public int GetNumFilas()
        {
            int n = 0;
            foreach (BandaInforme b in bandas)
            {
                n += b.Filas.Count();
            }
            return n;
        }

        public void AddPuntoFinalInforme(int numLineas)
        {
            BandaInforme banda = this.AddBanda();
            // For example, numLineas 2 gives a new band with two blank rows and then the "." row;
            // zero or a negative value gives just the "." row.
            for(int i=0; i<numLineas; i++)
                banda.AddFilaEnBlanco();
            banda.AddFila(".", TextAlignment.Left, enumEstiloCampo.PequenoResaltado);
            IsPuntoFinalInformeAnadido = true;
        }

        public void Clear()
        {
            // Only the bands are removed; BandaCabecera and IsPuntoFinalInformeAnadido keep their
            // values.
            bandas.Clear();
        }

		public void SendRefrescar()
		{
			if (OnRefrescar != null)
				OnRefrescar(Visualizador, new RoutedEventArgs());
        }

        public virtual void Generar() { }
        #endregion

        #region Dispose
        public void Dispose()
        {
        }
        #endregion

    }
}
