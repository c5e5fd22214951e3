/*
 * Loads the currency library for the current culture and marks each currency from stored
 * identifiers. It shows them in a virtual source that Filtrar narrows by an accent- and
 * case-insensitive match on the description. Inicializar must run before Filtrar, because Filtrar
 * reads the list and the source it creates. GetMonedasSeleccionadas returns the currencies marked
 * as selected.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DRADEVO.Model
{
    public class ModelSeleccionMonedaLibreria : IModelSeleccionMonedaLibreria
    {
        #region Atributos

        private List<Moneda> monedasLibreria;

        #endregion

        #region Propiedades

        public IViewManager ViewManager { get { return Container.Instance.Get<IViewManager>(); } }
        public IGestorData GestorData { get; private set; }
        public GenericVirtualSource<Moneda> SourceMonedas { get; private set; }

        #endregion

        #region Acciones propiedades del modelo

        public void Inicializar()
        {
            try
            {
                GestorData = new GestorData();

                IDataServiceMoneda dataServiceMoneda = Container.Instance.Get<IDataServiceMoneda>();
                // Maps stored currency ids to a flag; currencies absent from the map are set to
                // enabled and not discontinued.
                Dictionary<int, bool> identificadores = dataServiceMoneda.GetIdentificadoresMoneda();

                monedasLibreria = GestorData.LoadMonedas(Recursos.Strings.InicialesCultura);
                foreach (Moneda moneda in monedasLibreria)
                {
                    if (identificadores.ContainsKey(moneda.IdMoneda))
                    {
                        moneda.IsEnabled = identificadores[moneda.IdMoneda];
                        moneda.IsDescatalogada = identificadores[moneda.IdMoneda];
                    }
                    else
                    {
                        moneda.IsEnabled = true;
                        moneda.IsDescatalogada = false;
                    }
                }

                SourceMonedas = new GenericVirtualSource<Moneda>();
                // A null filter fills the source with every loaded currency.
                Filtrar(null);
            }

            catch(Exception ex)
            {
                // An empty list and source let later Filtrar and GetMonedasSeleccionadas calls
                // work on nothing. A missing file gets its own message.
                monedasLibreria = new List<Moneda>();
                SourceMonedas = new GenericVirtualSource<Moneda>();
                SourceMonedas.SetValues(monedasLibreria);

                string msg = ex.Message;
                if (ex is System.IO.FileNotFoundException)
                    msg = Recursos.Strings.Get("sFicheroMonedasNoEncontrado");
                ViewManager.ShowMessageBox(MessageType.Error, msg);
            }
        }

        public void Dispose()
        {
            try
            {
                GestorData = null;
                monedasLibreria = null;
                SourceMonedas = null;
            }
            catch { }
        }

        public void Filtrar(string filtro)
        {
            List<Moneda> monedasFiltradas = new List<Moneda>();

            // The filter is normalized once and each description per item, e.g. filter "  Café "
            // becomes "cafe" and matches "CAFÉ". A null or empty filter keeps all currencies.
            string parteAFiltrar = Normalizar(filtro);
            foreach (Moneda moneda in monedasLibreria)
            {
                if (string.IsNullOrEmpty(filtro) || Normalizar(moneda.Descripcion).Contains(parteAFiltrar))
                    monedasFiltradas.Add(moneda);
            }
            SourceMonedas.SetValues(monedasFiltradas);
        }

        private string Normalizar(string texto)
        {
            string normalize = texto;
            if (!string.IsNullOrEmpty(texto))
            {
                // FormD splits accented letters into a base letter plus combining marks, which the
                // loop drops, e.g. "é" becomes "e".
                string normalizedString = texto.Normalize(System.Text.NormalizationForm.FormD);
                normalize = string.Empty;
                for (int i = 0; i < normalizedString.Length; i++)
                {
                    char c = normalizedString[i];
                    if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                        normalize += c.ToString();
                }
                normalize = normalize.TrimEnd().TrimStart().ToLower();
            }
            return normalize;
        }

        /// <summary>
        /// Returns an empty list before Inicializar or after Dispose, when the library is null.
        /// </summary>
        public List<Moneda> GetMonedasSeleccionadas()
        {
            List<Moneda> result = new List<Moneda>();
            if (monedasLibreria != null)
            {
                foreach (Moneda moneda in monedasLibreria)
                    if (moneda.IsSelectedInLibrary)
                        result.Add(moneda);
            }

            return result;
        }

        #endregion
    }
}
