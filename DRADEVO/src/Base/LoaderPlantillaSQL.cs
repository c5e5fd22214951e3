using System.Data.SqlClient;
using System.Windows;

using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// Esta clase se emplea para guardar y cargar una plantilla de etiqueta
    /// en una tabla dentro de la base de datos.
    /// </summary>
    public class LoaderPlantillaSQL : ILoaderEtiqueta
    {
        #region Members

        /// <summary>
        /// Metodo que se encarga de guardar los datos de la plantilla dentro de la base de datos        
        /// </summary>
        /// <param name="plantilla">Plantilla que se guardará en la base de datos</param>
        public void Guardar(IPlantillaEtiqueta plantilla, bool isOnline)
        {
            // Resolves the data service from the container on every call and passes isOnline
            // through unchanged.
            Container.Instance.Get<IDataServiceEtiqueta>().Guardar(plantilla, isOnline);
        }

        /// <summary>
        /// Metodo que carga los datos de una plantilla almacenada en la base de datos
        /// </summary>
        /// <param name="plantilla"></param>
        public void Cargar(IPlantillaEtiqueta plantilla, bool isOnline)
        {
            // The service fills the given plantilla in place; nothing is returned.
            Container.Instance.Get<IDataServiceEtiqueta>().Cargar(plantilla, isOnline);
        }
        #endregion
    }
}
