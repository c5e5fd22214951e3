using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Traceability data service: record types, their fields, records, and lookup tables of values.
    /// </summary>
    public interface IDataServiceTrazabilidad
    {
        IList<TipoFichaTrazabilidad> GetTiposFicha();

        IList<TipoFichaTrazabilidad> GetTiposFichaByDescripcion(string texto);

        /// <summary>
        /// Obtiene los datos de un tipo de ficha de trazabilidad.
        /// </summary>
        /// <param name="idTipoFicha">Identificador del tipo de ficha a recuperar.</param>
        /// <returns>Tipo de ficha recuperada o null si no se ha encontrado.</returns>
        TipoFichaTrazabilidad GetTipoFicha(int idTipoFicha);

        /// <summary>
        /// Obtiene los datos de un tipo de ficha de trazabilidad a partir del identificador del artículo.
        /// </summary>
        /// <param name="idArticulo">Identificador del artículo del cuál recuperar los datos de la ficha.</param>
        /// <returns>Tipo de ficha recuperada o null si no se ha encontrado.</returns>
        TipoFichaTrazabilidad GetTipoFichabyArticulo(int idArticulo);

        /// <summary>
        /// Verifica si existen fichas de trazabilidad generadas asociadas a un tipo de ficha concreto.
        /// </summary>
        bool ExistenFichasTrazabilidad(int idTipoFicha);

        /// <summary>
        /// Saves a record type along with its fields.
        /// </summary>
        void SaveTipoFicha(TipoFichaTrazabilidad tipoFicha);

        /// <summary>
        /// Check ExistenFichasTrazabilidad first; records of this type may already exist.
        /// </summary>
        void DeleteTipoFicha(int idTipoFicha);

        /// <summary>
        /// Removes one field from a record type.
        /// </summary>
        void DeleteCampoTipoFicha(int idCampoTipoFicha);


        /// <summary>
        /// Obtiene los datos de una ficha de trazabilidad.
        /// </summary>
        /// <param name="idFicha">Identificador de la ficha a recuperar.</param>
        /// <returns>La ficha recuperada o null si no se ha encontrado.</returns>
        FichaTrazabilidad GetFicha(int idFicha);
        
        /// <summary>
        /// Obtiene los valores de cada campo de la ficha.
        /// </summary>
        /// <param name="idFicha">Identificador de la ficha.</param>
        /// <returns>Lista con los valores de cada campo de la ficha.</returns>
        IList<CampoFichaTrazabilidad> GetCamposFicha(int idFicha);

        /// <summary>
        /// Saves a record together with its field values.
        /// </summary>
        void SaveFicha(FichaTrazabilidad ficha);

        /// <summary>
        /// Obtiene las fichas que empiezan con el texto indicado y pertenecen al tipo de ficha dado.
        /// </summary>
        /// <param name="texto">Texto de búsqueda.</param>
        /// <param name="idTipoFicha">Identificador del tipo de ficha al cuál deben pertenecer las fichas recuperadas.</param>
        /// <returns>Lista de fichas recuperadas.</returns>
        IList<FichaTrazabilidad> GetFichasByNumeroYAlias(string texto, int idTipoFicha);

        /// <summary>
        /// Obtiene el siguiente número posible de ficha que se puede generar para el tipo de ficha indicado.
        /// </summary>
        /// <param name="idTipoFicha">Identificador del tipo de ficha donde buscar el siguiente número posible.</param>
        /// <returns>Siguiente número posible para la ficha.</returns>
        int GetNextNumeroFicha(int idTipoFicha);

        /// <summary>
        /// Obtiene el último número de ficha introducido, para el tipo indicado.
        /// </summary>
        /// <param name="idTipoFicha">Identificador del tipo de ficha donde buscar el número de ficha.</param>
        /// <returns>Número de ficha, 0 si no se ha encontrado.</returns>
        int GetUltimaFichaModificada(int idTipoFicha);

        /// <summary>
        /// Deletes one record by its id.
        /// </summary>
        void DeleteFicha(int idFicha);


        /// <summary>
        /// Lookup tables supply the allowed values for list-type fields.
        /// </summary>
        IList<TablaValoresTrazabilidad> GetTablasValores();
        
        /// <summary>
        /// Gets a single lookup table by its id.
        /// </summary>
        TablaValoresTrazabilidad GetTablaValores(int idLookUp);

        /// <summary>
        /// Values of one lookup table.
        /// </summary>
        IList<ValorTablaValoresTrazabilidad> GetValoresTablaValor(int idTablaValores);


        /// <summary>
        /// Saves a lookup table together with its values.
        /// </summary>
        void SaveTablaValores(TablaValoresTrazabilidad tablaValores);

        /// <summary>
        /// Check ExisteCampoAsociadoTablaValores first, since fields may still refer to the table.
        /// </summary>
        void DeleteTablaValores(int idTablaValores);

        /// <summary>
        /// Deletes a single value from a lookup table.
        /// </summary>
        void DeleteValorTablaValores(int idValorTablaValores);

        /// <summary>
        /// Verifica si existe un campo asociado a un tipo de campo de lista como es TablaValores, y en este caso su Identificador.
        /// </summary>
        bool ExisteCampoAsociadoTablaValores(int idTablaValores);

        /// <summary>
        /// Verifica si existe al menos un campo asociado a un tipo de campo concreto.
        /// </summary>
        /// <param name="idTipoCampo">Identificador del tipo de campo.</param>
        /// <returns>True si existe al menos un campo asociado a un tipo de campo concreto.</returns>
        bool ExisteTipoCampoAsociadoFicha(int idTipoCampo);
    }
}
