/*
 * Keeps the stock being counted for each article and ties it to a scale. Stocks are loaded one at
 * a time, by article id or by barcode, into a collection view; the current item is the one that
 * FijarStock and AcumularStock send to the stock data service. Changing the selection switches the
 * scale between weight and unit mode and sends it the article description. Scale refreshes are
 * turned into OnPesoEstableChanged events, using ultimaLecturaEstable as the previous reading.
 * Inicializar must run before the other members, because it creates the description dictionary,
 * the description display and the collection, and Dispose unhooks the scale handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DRADEVO.Base;
using System.Windows.Data;
using DRADEVO.Entities;
using System.Collections.ObjectModel;
using EPELSA;
using DRADEVO.Recursos;
using System.ServiceModel.Configuration;
using DRADEVO.Replicacion;

namespace DRADEVO.Model
{
    /// <summary>
    /// Implementación de la lógica de negocio para el recuento y modificación de inventario
    /// </summary>
    public class ModelEdicionInventario : NotifyPropertyClass, IModelEdicionInventario
    {
        #region Propiedades

        #region IScale Scale

        /// <summary>
        /// Balanza
        /// </summary>
        public IScale Scale
        {
            // Each read asks the container again, so the handler added in Inicializar and removed
            // in Dispose goes to whatever instance the container returns at that moment.
            get { return Container.Instance.Get<IScale>(); }
        }

        #endregion

        #region Stock StockEdicion

        /// <summary>
        /// Stock en edición actual
        /// </summary>
        private Stock StockEdicion
        {
            get
            {
                // Null when there is no collection or no current item, so every edit method does
                // nothing unless an article has been loaded and selected.
                Stock result = null;
                if (Stocks != null)
                    result = Stocks.CurrentItem as Stock;
                return result;
            }
        }

        #endregion

        #region DataService

        /// <summary>
        /// Acceso a información pedida a PlatWin vía servicio WCF
        /// </summary>
        public IDataServiceStock DataService
        {
            get { return Container.Instance.Get<IDataServiceStock>(); }
        }

        #endregion

        #region ViewManager

        /// <summary>
        /// Gestor del interface de usuario
        /// </summary>
        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        #endregion

        #region Stocks

        /// <summary>
        /// Colección de stocks de Platwin
        /// </summary>
        private System.ComponentModel.ICollectionView stocks;
        /// <summary>
        /// Colección de stocks de Platwin
        /// </summary>
        public System.ComponentModel.ICollectionView Stocks
        {
            get
            {
                return stocks;
            }
            set
            {
                // PropertyChanged is raised only when the reference changes, so setting the same
                // view again notifies nothing.
                if (stocks != value)
                {
                    stocks = value;

                    SendPropertyChanged("Stocks");
                }
            }
        }

        #endregion

        #region ultimaLecturaEstable

        /// <summary>
        /// Información de última lectura estable de la balanza
        /// </summary>
        private DisplayInfo ultimaLecturaEstable = null;

        #endregion

        #region descriptionDisplay

        /// <summary>
        /// descripción en display
        /// </summary>
        private IDescriptionDisplay descriptionDisplay;

        #endregion

        #region descripcionesNormalizadas

        /// <summary>
        /// Diccionario que contiene las descripciones normalizadas para cada id de artículo
        /// </summary>
        private Dictionary<string, string> descripcionesNormalizadas;

        #endregion

        #endregion

        #region Inicialización

        /// <summary>
        /// Inicializa el modelo
        /// </summary>
        public void Inicializar()
        {
            // Scale_Refresh and the description methods use these two fields without null checks,
            // so they must exist before the scale handler is attached.
            descripcionesNormalizadas = new Dictionary<string, string>();
            descriptionDisplay = Container.Instance.Get<IDescriptionDisplay>();
            // Scale errors are swallowed here so that the finally block still builds the
            // collection and counting can go on without a working scale.
            try
            {
                Scale.Refresh += Scale_Refresh;
                Scale.ClearDisplay();
            }
            catch { }
            finally
            {
                // This local collection is the view's SourceCollection, which CargarStock casts
                // back to ObservableCollection to add new stocks.
                ObservableCollection<Stock> stocks = new ObservableCollection<Stock>();
                Stocks = CollectionViewSource.GetDefaultView(stocks);
                if (Stocks != null)
                {
                    Stocks.CurrentChanged += Stocks_CurrentChanged;
                    // Starts with no stock selected, so StockEdicion is null until an article is
                    // loaded.
                    Stocks.MoveCurrentTo(null);
                }
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Libera recursos del modelo
        /// </summary>
        public void Dispose()
        {
            try
            {
                // A failure to clear the display is ignored so that the handler and collection are
                // still released in finally.
                Scale.ClearDisplay();
            }
            catch { }
            finally
            {
                if (Scale != null)
                    Scale.Refresh -= Scale_Refresh;

                if (Stocks != null)
                {
                    Stocks.CurrentChanged -= Stocks_CurrentChanged;

                    // Raises PropertyChanged; after this, CargarStock does nothing and
                    // StockEdicion stays null.
                    Stocks = null;
                }

                ultimaLecturaEstable = null;
            }
        }

        #endregion

        #region CargarStock

        /// <summary>
        /// Carga la información de stock para un artículo
        /// </summary>
        /// <param name="idArticulo"></param>
        public void CargarStock(int idArticulo)
        {
            try
            {
                bool encontrado = false;

                if (Stocks != null)
                {
                    // Linear search over the stocks already loaded; the loop does not stop at a
                    // match, so the last matching item becomes current.
                    foreach (Stock stock in Stocks)
                    {
                        if (stock.IdArticulo == idArticulo)
                        {
                            Stocks.MoveCurrentTo(stock);
                            encontrado = true;
                        }
                    }
                }

                if (!encontrado && Stocks != null)
                {
                    // The service is queried only for articles not yet in the list, so loading an
                    // article again shows the units kept locally rather than fresh ones.
                    Stock stock = DataService.GetStock(idArticulo);
                    (Stocks.SourceCollection as ObservableCollection<Stock>).Add(stock);
                    Stocks.MoveCurrentTo(stock);
                }
            }
            catch (Exception ex)
            {
                // Clearing the selection on failure stops later edits from going to the previously
                // selected article.
                if (Stocks != null)
                    Stocks.MoveCurrentTo(null);

                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        #endregion

        #region CargarStock

        /// <summary>
        /// Carga la información de stock para un artículo a partir de su código de barras
        /// </summary>
        /// <param name="codigoBarras"></param>
        public void CargarStock(string codigoBarras)
        {
            try
            {
                // The barcode is decoded into an article id and then handled by the id overload;
                // an unknown code only shows a popup, with 3 passed as its second argument.
                ResultCodigoBarrasDecoder result = new ModelCodigoBarrasDecoder().Decode(codigoBarras);
                if (result.IsFound)
                    CargarStock(result.IdArticulo);
                else
                    ViewManager.ShowMessagePopup(Strings.Get("sCodigoBarrasIncorrecto"), 3);
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        #endregion

        #region FijarStock

        /// <summary>
        /// Fija el Stock
        /// </summary>
        /// <param name="stock"></param>
        public void FijarStock(decimal stock)
        {
            try
            {
                if (StockEdicion != null)
                {
                    Stock unidades = new Stock();
                    unidades.IdArticulo = StockEdicion.IdArticulo;
                    // A set below zero is stored as zero, for example FijarStock(-5) stores 0.
                    unidades.Unidades = Math.Max(0, stock);
                    // The service is updated before the local copy, so if UpdateStock throws, the
                    // shown units stay as they were and the error is displayed.
                    DataService.UpdateStock(unidades);

                    // A direct set is not an accumulation, so the last accumulated amount is
                    // reset.
                    StockEdicion.UltimoAcumulado = 0.0m;
                    StockEdicion.Unidades = unidades.Unidades;
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }

        #endregion

        #region AcumularStock

        /// <summary>
        /// Acumula un valor al stock
        /// </summary>
        /// <param name="stock"></param>
        public void AcumularStock(decimal stock)
        {
            try
            {
                // Adding zero is ignored, which leaves UltimoAcumulado unchanged.
                if (StockEdicion != null && stock != 0.0m)
                {
                    Stock unidades = new Stock();
                    unidades.IdArticulo = StockEdicion.IdArticulo;

                    // A subtraction from a non-negative stock is clamped at zero: 3 units minus 5
                    // gives 0, not -2. If the stock is already negative, for example -2 minus 1,
                    // the result -3 is kept.
                    if (stock < 0 && StockEdicion.Unidades >= 0)
                        unidades.Unidades = Math.Max(0, stock + StockEdicion.Unidades);
                    else
                        unidades.Unidades = stock + StockEdicion.Unidades;

                    DataService.UpdateStock(unidades);

                    // Computed before Unidades is overwritten, so it holds the change actually
                    // applied: in the 3 minus 5 case it is -3, not -5.
                    StockEdicion.UltimoAcumulado = unidades.Unidades - StockEdicion.Unidades;
                    StockEdicion.Unidades = unidades.Unidades;
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.ERROR, ex.Message);
            }
        }
        #endregion

        #region stocks_CurrentChanged

        void Stocks_CurrentChanged(object sender, EventArgs e)
        {
            Stock seleccionado = Stocks.CurrentItem as Stock;

            foreach (Stock stock in Stocks)
            {
                // Compared by reference, so only the current item is marked as selected.
                stock.IsSelected = (object.ReferenceEquals(stock, seleccionado));
            }

            if (Scale != null)
            {
                try
                {
                    string descripcion = "";
                    if (StockEdicion != null)
                        descripcion = StockEdicion.DescripcionArticulo ?? "";

                    // With no selection or a weighed article, ChangeSaleType is called only when
                    // the scale reports the non-weighed product state; articles sold by units put
                    // the scale in unit mode with 1 unit.
                    if (seleccionado == null || seleccionado.IsPorPeso)
                    {
                        if (Scale.State.IsProductoNoPesado)
                            Scale.ChangeSaleType();
                    }
                    else
                    {
                        Scale.SetUnits(1);
                    }

                    // Any scale exception in this block is swallowed, so a selection change never
                    // fails because of the scale.
                    AsignarDescripcionArticuloBalanza(descripcion);
                }
                catch { }
            }
        }

        #endregion

        private void AsignarDescripcionArticuloBalanza(string descripcion)
        {
            // Enviamos la descripción normalizada a platwin. En el display de platwin
            // tiene que apareceer descripcion sin acentos y en otros display tiene que aparecer la descripcion
            // con acentos. Por lo que la primera diferencia entre estas dos descripciones
            // es la que sólo se envía a la balanza
            string descDisplayNormalizada = GetNormalizedString(descripcion, true, 17);
            // The scale receives the text without accents, cut to 17 characters.
            ResultFunction result = Scale.SetAlfanumericLine(descDisplayNormalizada, false);
            // The description display and the dictionary are updated only when the scale accepted
            // the line.
            if (result.Ok)
            {
                if (!string.IsNullOrEmpty(descDisplayNormalizada))
                {
                    string descConAcentos = GetNormalizedString(descripcion, false, 17);

                    // se recupera la descripcion normalizada para el display arquimesa
                    if (!descDisplayNormalizada.Equals(descConAcentos))
                    {
                        // The key is the text the scale shows and the value is the accented text,
                        // for example "Cafe" to "Café", so that Scale_Refresh can show the
                        // accented form again.
                        if (!descripcionesNormalizadas.ContainsKey(descDisplayNormalizada))
                        {
                            descripcionesNormalizadas.Add(descDisplayNormalizada, descConAcentos);
                        }
                        else
                        {
                            // When two descriptions strip to the same text, the latest one
                            // replaces the earlier value.
                            descripcionesNormalizadas[descDisplayNormalizada] = descConAcentos;
                        }
                    }
                    descriptionDisplay.Description = descConAcentos;
                }
                else
                {
                    // An empty description clears the display as well.
                    descriptionDisplay.Description = "";
                }
            }
        }

        #region GetNormalizedString

        /// <summary>
        /// Convierte una cadena a una cadena que tiene unicamente caracteres que están en el diccionario
        /// de caracteres de pixelink y de longitud máxima indicada
        /// </summary>
        /// <param name="value"></param>
        /// <param name="quitarAcentos"></param>
        /// <param name="maxLenght"></param>
        /// <returns></returns>
        protected string GetNormalizedString(string value, bool quitarAcentos, int maxLenght)
        {
            // Null becomes an empty string, so callers never receive null.
            if (value == null)
                return "";

            StringBuilder sb = new StringBuilder();
            if (quitarAcentos)
            {
                // FormD splits an accented letter into its base letter and a combining mark, for
                // example "é" into "e" plus U+0301.
                string formD = value.Normalize(NormalizationForm.FormD);
                for (int i = 0; i < formD.Length; i++)
                {
                    char c = formD[i];

                    // Dropping NonSpacingMark characters removes those combining marks, so "é"
                    // becomes "e" and "ñ" becomes "n".
                    if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    {
                        sb.Append(c);
                    }
                }
            }
            else
            {
                // Without accent removal the text is kept as it is, and only trimming and
                // truncation apply.
                sb.Append(value);
            }

            // Trailing spaces are removed before truncation, for example a 20-character text keeps
            // its first 17 characters.
            string result = sb.ToString().TrimEnd();
            if (!string.IsNullOrEmpty(result) && result.Length > maxLenght)
                result = result.Substring(0, maxLenght);

            return result;
        }

        #endregion

        #region OnPesoEstableChanged

        /// <summary>
        /// Evento para indicar que la balanza tiene una nueva lectura estable
        /// </summary>
        public event EventHandler<PesoEstableChangedEventArgs> OnPesoEstableChanged;

        /// <summary>
        /// Enviar evento OnPesoEstableChanged
        /// </summary>
        /// <param name="peso"></param>
        private void SendOnPesoEstableChanged(decimal peso)
        {
            if (OnPesoEstableChanged != null)
            {
                // The event is raised on the thread that raised Scale.Refresh.
                OnPesoEstableChanged(this, new PesoEstableChangedEventArgs(peso));
            }
        }

        #region scale_Refresh

        void Scale_Refresh(object sender, RefreshEventArgs e)
        {
            // The description display is updated on every refresh, whether or not the reading is
            // stable.
            AsignarDescripcionToDescriptionDisplay(e.DisplayInfo);

            // Weight mode is assumed when there is no collection or the current item is not a
            // Stock.
            bool isPorPeso = (Stocks == null)
                || !(Stocks.CurrentItem is Stock)
                || (Stocks.CurrentItem as Stock).IsPorPeso;

            //Determinar si hay un nuevo peso estable
            if (isPorPeso)
            {
                if (e.DisplayInfo.Flags.HayPesoEstable)
                {
                    decimal peso = e.DisplayInfo.Weight;
                    // With no previous stable reading, the last weight counts as zero.
                    decimal ultimoPeso =
                        (this.ultimaLecturaEstable == null) ?
                        0.0m
                        :
                        ultimaLecturaEstable.Weight;

                    // True for the first weighed reading after no stable reading at all, or after
                    // a reading flagged as a non-weighed product.
                    bool esPrimerPesoEstable =
                        !e.DisplayInfo.Flags.IsProductoNoPesado
                        &&
                        (
                            (this.ultimaLecturaEstable == null)
                            || ultimaLecturaEstable.Flags.IsProductoNoPesado
                        );


                    // A stable weight equal to the last one is ignored; for example, 0.250
                    // followed by 0.250 raises nothing.
                    if (peso != ultimoPeso || esPrimerPesoEstable)
                    {
                        this.ultimaLecturaEstable = e.DisplayInfo;

                        // A zero reading is stored but raises no event unless it is a first stable
                        // weight, so taking the product off and putting it back at 0.250 raises
                        // the event again.
                        if (peso != 0.0m || esPrimerPesoEstable)
                            SendOnPesoEstableChanged(peso);
                    }
                }
            }
            else
            {
                int unidades = e.DisplayInfo.Units;
                // In unit mode the event fires only when the unit count changes, and the count is
                // passed as the weight value.
                int ultimaUnidad = (this.ultimaLecturaEstable == null) ? 0 : ultimaLecturaEstable.Units;


                if (unidades != ultimaUnidad)
                {
                    this.ultimaLecturaEstable = e.DisplayInfo;
                    SendOnPesoEstableChanged(unidades);
                }
            }
        }

        #endregion

        #region AsignarDescripcionToDescriptionDisplay

        /// <summary>
        /// Asigna la descripción del artículo al display de descripción
        /// </summary>
        private void AsignarDescripcionToDescriptionDisplay(DisplayInfo displayInfo)
        {
            //Procesar display
            if (displayInfo.IsEnabled)
            {
                // Trimmed like the keys built by GetNormalizedString, so the scale's text can
                // match a stored accented description. A disabled scale display shows "Disabled".
                string descDisplay = String.IsNullOrEmpty(displayInfo.Description) ?
                    "" : displayInfo.Description.TrimEnd();
                //recuperar la descripcion normalizada con acentos
                if (descripcionesNormalizadas.ContainsKey(descDisplay))
                {
                    descriptionDisplay.Description =
                        descripcionesNormalizadas[descDisplay];
                }
                else
                    descriptionDisplay.Description = descDisplay;
            }
            else
                descriptionDisplay.Description = "Disabled";
        }

        #endregion
        #endregion
    }
}
