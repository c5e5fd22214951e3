/*
 * Data access contract for the catalogue: sections, families inside sections, and articles inside
 * families, plus favourites per section and a self-service list. Besides reads and saves, it moves
 * items between parents, changes positions, stores style ids, runs code and barcode checks for
 * edit forms, and returns prices per tariff. For change detection, GetNewAnchor returns a long,
 * and the Is...Dirty methods take a long of that kind as oldAnchor.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    #region DataServiceArticulo

    public interface IDataServiceArticulo
    {
        #region Métodos de Secciones

        /// <summary>
        /// GetIdSeccionesUsuario lists the section ids linked to one user.
        /// </summary>
        IList<Seccion> GetSecciones(FiltroSeccion filtro);
        Seccion GetSeccionDefecto();
        int GetIdPrimeraSeccion();
        List<int> GetIdSeccionesUsuario(int idUsuario);
        void SaveSeccion(Seccion seccion);
        void DeleteSeccion(Seccion seccion);

        /// <summary>
        /// Sections and families are linked by id in both directions. IsSeccionConFamilias reports
        /// whether a section still has any family.
        /// </summary>
        void AddFamiliaToSeccion(int idSeccion, int idFamilia);
        void RemoveFamiliaFromSeccion(int idSeccion, int idFamilia);
        bool IsSeccionConFamilias(int idSeccion);
        List<Seccion> GetSeccionesContainsFamilia(int idFamilia);

        /// <summary>
        /// Reading returns a list of strings for each int key, while saving takes a single string
        /// for each key.
        /// </summary>
        Dictionary<int, List<string>> GetReferenciasSeccion(int idSeccion);
        void SaveReferenciasSeccion(int idSeccion, Dictionary<int, string> articuloReferencia);

        #region Métodos para validar los datos

        /// <summary>
        /// Section codes are ints, while family and article codes are strings.
        /// </summary>
        bool ExisteCodigoSeccion(int idSeccion, int codigo);
        int GetNextCodigoSeccion();

        #endregion

        #endregion

        #region Métodos de Secciones-Familias

        #region Métodos de Familias

        IList<Familia> GetFamilias(FiltroFamilia filtro);
        Familia GetFamiliaById(int idFamilia);
        IList<Familia> GetFamiliasPorDescripcion(string textoABuscar);
        IList<Familia> GetFamiliasSinSeccion();
        /// <summary>
        /// A null idSeccion is accepted here, just as a null idFamilia is accepted by
        /// GetIdArticulos and GetPreciosFamilia.
        /// </summary>
        int GetIdPrimeraFamilia(int? idSeccion);
        Familia GetFamiliaContainsArticulo(int idArticulo);
        void SaveFamilia(Familia familia);
        void DeleteFamilia(int idFamilia);
        /// <summary>
        /// A family is moved from one position to another within a single section.
        /// </summary>
        void ChangePosicionFamilia(int idSeccion, int idFamilia, int posicionInicial, int posicionFinal);
        void MoveFamiliaToSeccion(int idFamilia, int idOldSeccion, int idNewSeccion);
        bool IsFamiliaConArticulos(int idFamilia);
        /// <summary>
        /// The style is stored for each section and family pair and is read back with
        /// GetEstiloFamilia.
        /// </summary>
        void SaveEstiloFamilia(int idSeccion, int idFamilia, short idEstiloFamilia);
        List<int> GetIdSeccionesFamilia(int idFamilia);

        #region Métodos para validar los datos

        string GetNextCodigoFamilia();
        /// <summary>
        /// The family id may be null, as the article id may be in ExisteCodigoArticulo and
        /// ExisteCodigoBarra.
        /// </summary>
        bool ExisteCodigoFamilia(int? idFamilia, string codigo);

        #endregion

        #endregion

        #region Otros Métodos

        int GetIdPlantillaEtiquetaFamilia(int idArticulo);
        int GetNumeroArticulosFamilia(int idFamilia);
        /// <summary>
        /// ordenarPorPosicion chooses whether the ids come back sorted by position.
        /// </summary>
        List<int> GetIdsArticulosFamilia(int idFamilia, bool ordenarPorPosicion);
        short GetEstiloFamilia(int idSeccion, int idFamilia);

        #endregion

        #endregion

        #region Métodos de Articulos

        IList<Articulo> GetArticulos(FiltroArticulo filtro);
        IList<Articulo> GetArticulosVenta(FiltroArticuloVenta filtro);
        IList<ArticuloImagen> GetImagenesArticulos(FiltroArticulo filtro);
        ArticuloImagen GetImagenArticulo(int idArticulo);
        /// <summary>
        /// The two overloads fetch the article header either by numeric id or by code string.
        /// </summary>
        Articulo GetCabeceraArticulo(int idArticulo);
        Articulo GetCabeceraArticulo(string codigoArticulo);
        Articulo GetArticulo(int idArticulo);
        /// <summary>
        /// This search uses a TipoBusquedaArticulo within one section. The description search
        /// limits its results to maxNumeroResultados.
        /// </summary>
        ResultBusquedaArticulo BuscarArticulo(TipoBusquedaArticulo tipoBusqueda, string textoABuscar, int idSeccion);
        ResultBusquedaDescripcionArticulo BuscarArticuloPorDescripcion(string textoABuscar, int maxNumeroResultados);
        List<int> GetIdArticulos(int? idFamilia);
        /// <summary>
        /// An article is saved together with its Familia.
        /// </summary>
        void SaveArticulo(Articulo articulo, Familia familia);
        void DeleteArticulo(int idArticulo);
        /// <summary>
        /// There are two ways to reorder: move one position to another inside a Familia, or pass a
        /// family id together with a list of articles.
        /// </summary>
        void ChangePosicionArticulo(Familia familia, int posicionInicial, int posicionFinal);
        void ChangePosicionArticulo(int idFamilia, List<Articulo> articulos);
        void MoveArticuloToFamilia(int idNewFamilia, int idOldFamilia, int idArticulo);

        #region Métodos de validación

        string GetNextCodigoArticulo();
        int GetNextPosicionArticulo(int idFamilia);
        Articulo GetLastArticuloFamilia(int idFamilia);
        bool ExisteCodigoArticulo(int? idArticulo, string codigo);
        bool ExisteCodigoBarra(int? idArticulo, string codigoBarra);
        bool ExisteIdArticulo(int idArticulo);
        /// <summary>
        /// Reference checks are limited to one section and also take the article id.
        /// </summary>
        bool ExisteReferenciaArticulo(int idSeccion, string referencia, int idArticulo);

        #endregion

        void LoadInfoEdicion(Articulo articulo);
        void AsignarColorArticulo(int idArticulo, string color);
        void SaveArticuloImagen(ArticuloImagen articuloImagen);
        List<ArticuloDescripcion> GetArticuloDescripcion(int idArticulo);

        #endregion

        #region Métodos de Autoservicio

        /// <summary>
        /// Self-service entries carry a short style id. It is set on import or add, and
        /// UpdateEstiloArticulosAutoservicio, which takes only the style id, changes it.
        /// </summary>
        void ImportarArticulosAutoservicio(List<int> idArticulos, short idEstilo);
        List<Articulo> GetArticulosAutoservicio(int idSeccion);
        Articulo GetArticuloAutoservicio(int idArticulo, int idSeccion);
        void AddArticuloAutoservicio(int idArticulo, int posicion, short idEstilo);
        /// <summary>
        /// The batch overload takes an int-to-int map and one style for all of its entries.
        /// </summary>
        void AddArticuloAutoservicio(Dictionary<int, int> articulos, short idEstilo);
        void RemoveArticuloAutoservicio(Articulo articulo);
        void RemoveAllArticulosAutoservicio();
        void UpdateEstiloArticulosAutoservicio(short idEstilo);
        void UpdatePosicionArticuloAutoservicio(Dictionary<int, int> posiciones);

        #endregion

        #region Métodos de Favoritos

        /// <summary>
        /// Favourites mirror the self-service calls, but each call is limited to one section.
        /// </summary>
        List<Articulo> GetFavoritos(int idSeccion);
        Articulo GetFavorito(int idArticulo, int idSeccion);
        void RemoveFavorito(int idSeccion, Articulo articulo);
        void AddFavorito(int idSeccion, int idArticulo, int posicion, short idEstilo);
        void UpdateEstiloFavoritos(short idEstilo, int idSeccion);
        void UpdatePosicionFavoritos(int idSeccion, Dictionary<int, int> posiciones);
        /// <summary>
        /// Unlike the other dirty checks, the anchor comes first here and idSeccion is a long.
        /// </summary>
        bool IsFavoritosDirty(long oldAnchor, long idSeccion);
        bool ExistenFavoritos(int idSeccion);

        #endregion

        #region Otros Métodos

        /// <summary>
        /// Obtiene el precio de un artículo en una tarifa determinada. 
        /// </summary>
        /// <param name="idArticulo"></param>
        /// <param name="idTarifa"></param>
        /// <returns>Retorna el objeto PrecioArticulo completo</returns>
        PrecioArticulo GetPrecioArticulo(int idArticulo, int idTarifa);
        List<Precio> GetPreciosFamilia(int? idFamilia, int idTarifa);

        /// <summary>
        /// This one takes the article id as a long, unlike the int ids used elsewhere.
        /// </summary>
        short GetTipoEtiquetaArticulo(long idArticulo);

        long GetNewAnchor();
        /// <summary>
        /// Each dirty check covers one scope: a family, a section's family list, the self-service
        /// list or a section's articles.
        /// </summary>
        bool IsCacheFamiliaDirty(int idFamilia, long oldAnchor);
        bool IsListaFamiliasDirty(int idSeccion, long oldAnchor);
        bool IsArticulosAutoservicioDirty(long oldAnchor);
        bool IsArticulosSeccionDirty(int idSeccion, long oldAnchor);

        #endregion
    }

    #endregion
}
