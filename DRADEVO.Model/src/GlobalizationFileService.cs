/*
 * Loads the lists of available languages and countries from files in a DATA folder under the
 * application's base directory. Each file holds a binary-serialized DataSet. GetDataSet reads the
 * file, and the public methods map the rows of one named table into entity objects. A missing file
 * gives an empty list rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class GlobalizationFileService: IGlobalizationFileService
    {
        public static string DIRECTORIO_DATA = AppDomain.CurrentDomain.BaseDirectory + @"DATA\";
        public static string FILENAME_PAISES = "Countries.dat";
        public static string FILENAME_IDIOMAS = "Languages.dat";
        public static string FILENAME_MONEDAS = "Currencies.dat";
        public static string FILENAME_MEDIOSPAGO = "PaymentMeans.dat";
        public static string FILENAME_IMPUESTOS = "Taxes.dat";

        /// <summary>
        /// Returns null when the file does not exist; if the stream's content is not a DataSet, the
        /// cast throws.
        /// </summary>
        private DataSet GetDataSet(string fileName)
        {
            DataSet ds = null;
            string fileDirectory = DIRECTORIO_DATA + "\\" + fileName;
            if (File.Exists(fileDirectory))
            {
                // The using block closes the file as soon as deserialization ends, including when
                // it throws.
                using (Stream stream = new FileStream(fileDirectory, FileMode.Open, FileAccess.Read))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    ds = (DataSet)formatter.Deserialize(stream);
                }
            }
            return ds;
        }

        public List<DRADEVO.Entities.Idioma> GetIdiomasDisponibles()
        {
            List<DRADEVO.Entities.Idioma> lista = new List<DRADEVO.Entities.Idioma>(); ;

            DataSet ds = GetDataSet(FILENAME_IDIOMAS);
            if (ds != null)
            {
                // The table must be named Idioma, and each IdIdioma must hold an int; a null
                // Descripcion or Cultura becomes a null string.
                foreach (DataRow dr in ds.Tables["Idioma"].Rows)
                {
                    DRADEVO.Entities.Idioma idioma = new DRADEVO.Entities.Idioma();
                    idioma.Id = (int)dr["IdIdioma"];
                    idioma.Descripcion = dr["Descripcion"] != DBNull.Value ? (string)dr["Descripcion"] : null;
                    idioma.Cultura = dr["Cultura"] != DBNull.Value ? (string)dr["Cultura"] : null;
                    lista.Add(idioma);
                }
            }
            return lista;
        }

        public List<DRADEVO.Entities.Pais> GetPaisesDisponibles()
        {
            List<DRADEVO.Entities.Pais> lista = new List<DRADEVO.Entities.Pais>(); ;

            DataSet ds = GetDataSet(FILENAME_PAISES);
            if (ds != null)
            {
                // Reads table Pais. Nullable text and image columns become null, and nullable
                // integer columns such as Zona or the official currency and language ids become 0,
                // so a stored 0 and a missing value look the same.
                foreach (DataRow dr in ds.Tables["Pais"].Rows)
                {
                    DRADEVO.Entities.Pais pais = new DRADEVO.Entities.Pais();
                    pais.Id = (int)dr["IdPais"];
                    pais.Nombre = dr["Nombre"] != DBNull.Value ? (string)dr["Nombre"] : null;
                    pais.Imagen = dr["Imagen"] != DBNull.Value ? (byte[])dr["Imagen"] : null;
                    pais.Iniciales = dr["Iniciales"] != DBNull.Value ? (string)dr["Iniciales"]: null;
                    pais.Zona = dr["Zona"] != DBNull.Value ? (int)dr["Zona"]: 0;
                    pais.IdMonedaOficial = dr["IdMonedaOficial"] != DBNull.Value ? (int)dr["IdMonedaOficial"] : 0;
                    pais.IdIdiomaOficial = dr["IdIdiomaOficial"] != DBNull.Value ? (int)dr["IdIdiomaOficial"] : 0;

                    lista.Add(pais);
                }
            }
            return lista;
        }
    }
}
