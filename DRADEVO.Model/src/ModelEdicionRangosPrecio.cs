/*
 * Edits the quantity-based price ranges (Precio items) of one article for one tariff, and exposes
 * them through a CollectionViewSource filtered to that tariff. One of the Inicializar overloads
 * binds an article, either a given one or one built from a virtual source. It then subscribes to
 * each range's property changes and forwards edits through OnRangoPrecioChanged. The value 999999
 * in UnidadesMaximo marks the top, open-ended range. FinalizarEdicionUnidadesMaximo, Nuevo and
 * Remove keep exactly one such range at the end of the tariff's list. Finalizar must run before
 * rebinding; both Inicializar overloads call it first, to unsubscribe and normalise the previous
 * article.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using System.Windows.Data;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// IsAdded and IsRemoved both false means an existing range's limits or price were edited.
    /// </summary>
    public class RangoPrecioChangedEventArgs : EventArgs
    {
        public RangoPrecioChangedEventArgs(Precio precio, bool isAdded, bool isRemoved)
        {
            Precio = precio;
            IsAdded = isAdded;
            IsRemoved = isRemoved;
        }

        public Precio Precio { get; private set; }
        public bool IsAdded { get; private set; }
        public bool IsRemoved { get; private set; }
    }

    public class ModelEdicionRangosPrecio : NotifyPropertyClass, IModelEdicionRangosPrecio
    {
        /// <summary>
        /// Its filter shows only prices of the current idTarifa; while idTarifa is null, every item
        /// is rejected and the view is empty.
        /// </summary>
        private CollectionViewSource precios;
        private Articulo articulo;
        /// <summary>
        /// Null means nothing is being edited; most methods check it before touching articulo.
        /// </summary>
        private int? idTarifa;
        private Moneda monedaDefecto;
        private IDataServiceTarifa dataServiceTarifa;

        public ModelEdicionRangosPrecio()
        {
            this.idTarifa = null;
            this.Precios = new CollectionViewSource();
            this.Precios.Filter += new FilterEventHandler(Precios_Filter);
        }

        #region Propiedades Publicas

        public CollectionViewSource Precios 
        {
            get { return precios; }
            private set
            {
                if (precios != value)
                {
                    precios = value;
                    SendPropertyChanged("Precios");
                }
            }
        }

        private IDataServiceTarifa DataServiceTarifa
        {
            get 
            {
                if (dataServiceTarifa == null)
                    dataServiceTarifa = Container.Instance.Get<IDataServiceTarifa>();
                return dataServiceTarifa;
            }
        }
        #endregion

        #region Metodos Publicos

        /// <summary>
        /// If the article or its price list is null, the method returns after Finalizar, leaving
        /// idTarifa null, so the filtered view shows nothing. Ranges of this tariff stored with
        /// UnidadesMaximo 0 are turned into the open-ended 999999 marker.
        /// </summary>
        public void Inicializar(Articulo articulo, int idTarifa)
        {
            Finalizar();
            CargarInformacionInicial();
            if (articulo == null || articulo.Precios == null)
                return;

            this.articulo = articulo;
            this.idTarifa = idTarifa;
            this.Precios.Source = articulo.Precios;
            this.Precios.View.Refresh();
            SendPropertyChanged("Precios");

            foreach (Precio precio in GetPreciosTarifa())
            {
                if (precio.UnidadesMaximo == 0)
                    precio.UnidadesMaximo = 999999;
                precio.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(precio_PropertyChanged);
            }
        } 

        /// <summary>
        /// Builds the article from its header and the matching entries of the virtual source. If
        /// the header cannot be loaded, an empty Articulo carrying only the id is used and the
        /// exception is reported, so editing can still go on. Only prices of this article and
        /// tariff are copied in; each gets the default currency and the article's sale type.
        /// </summary>
        public void Inicializar(int idArticulo, int idTarifa, GenericVirtualSource<Precio> virtualSourcePrecios)
        {
            Finalizar();
            CargarInformacionInicial();
            if (virtualSourcePrecios == null)
                return;

            this.idTarifa = idTarifa;
            try
            {
                IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                articulo = dataServiceArticulo.GetCabeceraArticulo(idArticulo);
            }
            catch (Exception ex)
            {
                articulo = new Articulo();
                articulo.IdArticulo = idArticulo;
                SendOnException(ex);
            }

            for (int i = 0; i < virtualSourcePrecios.NumeroTotalRegistros; i++)
            {
                Precio precio = virtualSourcePrecios.GetElementAt(i);
                if (precio != null && precio.IdTarifa == idTarifa && precio.IdArticulo == idArticulo)
                {
                    precio.Moneda = monedaDefecto;
                    articulo.Precios.Add(precio);
                    precio.TipoVenta = (int)articulo.TipoVenta;
                    if (precio.UnidadesMaximo == 0)
                        precio.UnidadesMaximo = 999999;
                    precio.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(precio_PropertyChanged);
                }
            }
            
            Precios.Source = articulo.Precios;
            Precios.View.Refresh();
        }

        /// <summary>
        /// The system currency is fetched only once per instance, and later calls reuse it; a
        /// failed fetch leaves it null, so the next call tries again.
        /// </summary>
        private void CargarInformacionInicial()
        {
            try
            {
                if (this.monedaDefecto == null)
                {
                    IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                    monedaDefecto = dataServiceSistema.GetMonedaSistema();
                }
            }
            catch (Exception ex)
            {
                SendOnException(ex);
            }
        }

        private void precio_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "UnidadesMaximo":
                case "UnidadesMinimo":
                case "PrecioDefecto":
                    SendOnRangoPrecioChanged(sender as Precio, false, false);
                    break;
            }
        }

        /// <summary>
        /// Removing the handler works because a delegate built from the same instance method on the
        /// same target compares equal to the one added.
        /// </summary>
        public void Finalizar()
        {
            if (articulo != null)
            {
                articulo.FormatearRangoPrecios();
                if (articulo.Precios != null)
                {
                    foreach (Precio precio in articulo.Precios)
                    {
                        precio.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(precio_PropertyChanged);
                    }
                }
                articulo = null;
            }
            this.idTarifa = null;
        }

        /// <summary>
        /// Finaliza la edicion, actuzalizando las unidades maximo. Retorna True en caso de crear un nuevo rango.
        /// </summary>
        public bool FinalizarEdicionUnidadesMaximo()
        {
            // Example: maxima 10, 20, 15 for the last range; since 20 >= 15, the last becomes
            // 999999 and no range is added. With maxima 10 and 20 and none equal to 999999,
            // CanCreateNuevoRango is true and Nuevo appends a range starting at 20.
            if (articulo == null || idTarifa == null)
                return false;
            List<Precio> precios = GetPreciosTarifa().ToList<Precio>();
            if (precios != null && precios.Count > 0)
            {
                Precio ultimo = precios[precios.Count - 1];
                if (ultimo.UnidadesMaximo != 999999)
                {
                    foreach (Precio precio in precios)
                    {
                        if (precio != ultimo && precio.UnidadesMaximo >= ultimo.UnidadesMaximo)
                        {
                            ultimo.UnidadesMaximo = 999999;
                            break;
                        }
                    }
                }
            }

            bool canCreateNuevo = CanCreateNuevoRango();
            if (canCreateNuevo)
                Nuevo();
            return canCreateNuevo;
        }

        /// <summary>
        /// Returns the first range of the current tariff marked 999999, or null if none is marked.
        /// </summary>
        public Precio GetPrecioUnidadesMaximo()
        {
            Precio pretecido = null;
            foreach (Precio precio in GetPreciosTarifa())
            {
                if (precio.UnidadesMaximo == 999999)
                {
                    pretecido = precio;
                    break;
                }
            }
            return pretecido;
        }

        /// <summary>
        /// Needs articulo and idTarifa set, since idTarifa.Value throws otherwise. The new range
        /// starts at the largest finite maximum, copies the last range's price (0 when there is
        /// none) and is inserted right after the tariff's last entry, so the ranges of each tariff
        /// stay together.
        /// </summary>
        private Precio Nuevo()
        {
            Precio precio = null;
            precio = new Precio();
            precio.IsNew = true;
            precio.IdArticulo = articulo.IdArticulo;
            precio.IdTarifa = idTarifa.Value;
            precio.Moneda = monedaDefecto;
            precio.UnidadesMinimo = GetNextUnidadesMinimas();
            precio.UnidadesMaximo = 999999;
            Precio lastPrecio = GetLastPrecioTarifa();
            precio.PrecioDefecto = (lastPrecio == null) ? 0.0m : lastPrecio.PrecioDefecto;

            int index = (lastPrecio != null) ? articulo.Precios.IndexOf(lastPrecio) + 1 : 0;
            articulo.Precios.Insert(index, precio);
            articulo.FormatearRangoPrecios();
            precio.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(precio_PropertyChanged);
            SendOnRangoPrecioChanged(precio, true, false);

            return precio;
        }

        private bool CanCreateNuevoRango()
        {
            foreach(Precio precio in GetPreciosTarifa())
            {
                if (precio.UnidadesMaximo == 999999)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only a price belonging to the current tariff is removed. It is marked deleted and
        /// deleted through the data service before it leaves the list, so a service failure leaves
        /// it in the list while IsDeleted stays true. The article's IsModified is restored
        /// afterwards, so a removal by itself does not flag the article as changed.
        /// </summary>
        public void Remove(Precio precio)
        {
            if (precio == null || articulo == null || articulo.Precios == null)
                return;

            foreach (Precio rangoPrecio in GetPreciosTarifa())
            {
                if (rangoPrecio == precio)
                {
                    bool isModified = articulo.IsModified;
                    try
                    {
                        precio.IsDeleted = true;
                        this.DataServiceTarifa.DeletePrecio(precio.IdPrecio);

                        articulo.Precios.Remove(precio);

                        Precio last = GetLastPrecioTarifa();
                        if (last != null)
                            last.UnidadesMaximo = 999999;

                        articulo.FormatearRangoPrecios();

                        List<Precio> precios = GetPreciosTarifa().ToList<Precio>();
                        // A lone remaining range is widened to cover everything, from 0 to the
                        // 999999 marker.
                        if (precios.Count == 1)
                        {
                            precios[0].UnidadesMinimo = 0.0m;
                            precios[0].UnidadesMaximo = 999999;
                        }

                        precio.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(precio_PropertyChanged);
                        SendOnRangoPrecioChanged(precio, false, true);
                    }
                    catch (Exception ex)
                    {
                        SendOnException(ex);
                    }
                    articulo.IsModified = isModified;
                    // Leaves the loop before the enumeration over the list just changed goes on.
                    break;
                }
            }
        }

        #endregion

        #region Metodos Privados

        /// <summary>
        /// Example: maxima 10, 20 and 999999 give 20; with no finite maxima the result is 0.
        /// </summary>
        private decimal GetNextUnidadesMinimas()
        {
            decimal unidadesMinimas = 0;
            foreach (Precio precio in GetPreciosTarifa())
            {
                if (precio.UnidadesMaximo > unidadesMinimas && precio.UnidadesMaximo != 999999)
                    unidadesMinimas = precio.UnidadesMaximo;
            }
            return unidadesMinimas;
        }

        /// <summary>
        /// Picks the last matching entry in list order, not the one with the largest quantities.
        /// </summary>
        private Precio GetLastPrecioTarifa()
        {
            Precio precioRet = null;
            if (idTarifa != null)
            {
                foreach (Precio precio in articulo.Precios)
                {
                    if (precio.IdTarifa == idTarifa.Value)
                    {
                        precioRet = precio;
                    }
                }
            }
            return precioRet;
        }

        /// <summary>
        /// A lazy iterator that re-reads articulo.Precios on each enumeration; with idTarifa null
        /// it yields nothing and does not touch articulo.
        /// </summary>
        private IEnumerable<Precio> GetPreciosTarifa()
        {
            if (idTarifa != null && articulo.Precios != null)
            {
                foreach (Precio rangoPrecio in articulo.Precios)
                {
                    if (rangoPrecio.IdTarifa == idTarifa.Value)
                        yield return rangoPrecio;
                }
            }
        }

        /// <summary>
        /// Assumes every item in the source is a Precio.
        /// </summary>
        private void Precios_Filter(object sender, FilterEventArgs e)
        {
            Precio precio = e.Item as Precio;
            if (idTarifa != null)
                e.Accepted = precio.IdTarifa == idTarifa.Value;
            else
                e.Accepted = false;
        }

        #endregion

        #region Miembros de la interfaz IModelEdicionRangosPrecio (IModelEdicionRangosPrecio)

        public event EventHandler<ExceptionEventArgs> OnException;
        /// <summary>
        /// Raised synchronously on the caller's thread, with no second argument.
        /// </summary>
        private void SendOnException(Exception exception)
        {
            if (OnException != null)
                OnException(this, new ExceptionEventArgs(exception, null));
        }

        public event EventHandler<RangoPrecioChangedEventArgs> OnRangoPrecioChanged;
        /// <summary>
        /// Raised synchronously on the thread that changed the price or called the edit method.
        /// </summary>
        public void SendOnRangoPrecioChanged(Precio precio, bool isAdded, bool isRemoved)
        {
            if (OnRangoPrecioChanged != null)
                OnRangoPrecioChanged(this, new RangoPrecioChangedEventArgs(precio, isAdded, isRemoved));
        }

        #endregion
    }
}
