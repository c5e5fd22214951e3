/*
 * Reads and writes ticket templates and their elements in the database, building the SQL through
 * SqlHelperPlantillasTiquet and SqlHelperElementoTiquet and opening a new connection from
 * GetConnection for each public call. Every loaded object has IsModified and IsNew cleared, so a
 * later UpdatePlantilla writes only what the caller changed after loading. InsertPlantilla writes
 * the header first, takes its new id from ExecuteScalar and stamps it on each element before
 * inserting them on the same connection. UpdatePlantilla writes the header only when it is
 * modified, then inserts new elements, updates modified ones and deletes those in
 * ElementosBorrados. The list query leaves elements unloaded, while the by-id and default queries
 * fill them through GetElementosPlantilla.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.DataService
{
    public class DataServicePlantillasTiquet : DataServiceLocal, IDataServicePlantillasTiquet
    {
        /// <summary>
        /// Obtiene un listado de plantillas de tiquet
        /// </summary>
        /// <param name="texto">Filtro a aplicar</param>
        /// <returns>lista de plantillas</returns>
        public IList<PlantillaTiquet> GetPlantillasTiquet(string texto)
        {
            // Starts empty, so a filter that matches no rows returns an empty list rather than
            // null.
            IList<PlantillaTiquet> lista = new List<PlantillaTiquet>();  
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // The same filter text shapes both the SQL and its parameters, so the parameter
                // names the select uses must match those SetParametrosSelect adds.
                string strSelect = SqlHelperPlantillasTiquet.GetSelect(texto);
                var command = new SqlCommand(strSelect, connection);
                SqlHelperPlantillasTiquet.SetParametrosSelect(command, texto);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Elements are not loaded for list entries; a caller needing them must use
                        // GetPlantillaById or GetElementosPlantilla.
                        PlantillaTiquet plantilla =SqlHelperPlantillasTiquet.BuildPlantilla(reader);
                        plantilla.IsModified = false;
                        plantilla.IsNew = false;
                        lista.Add(plantilla);
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Obtiene la plantilla de tiquet por defecto
        /// </summary>
        public PlantillaTiquet GetPlantillaPorDefecto()
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string strSelect = SqlHelperPlantillasTiquet.GetSelectPorDefecto();
                var command = new SqlCommand(strSelect, connection);

                using (IDataReader reader = command.ExecuteReader())
                {
                    // Only the first row is used; with no row the method falls through to return
                    // null.
                    if (reader.Read())
                    {
                        PlantillaTiquet plantilla = SqlHelperPlantillasTiquet.BuildPlantilla(reader);
                        // GetElementosPlantilla opens its own second connection, so it can run
                        // while this reader is still open on the first one.
                        plantilla.Elementos = GetElementosPlantilla(plantilla.IdPlantillaTiquet);
                        plantilla.IsModified = false;
                        plantilla.IsNew = false;
                        return plantilla;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Retorna la Plantilla correspondiente al id disponible
        /// </summary>
        public PlantillaTiquet GetPlantillaById(int idPlantillaTiquet)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string strSelect = SqlHelperPlantillasTiquet.GetSelectById();
                var command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdPlantillaTiquet",idPlantillaTiquet );
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        PlantillaTiquet plantilla = SqlHelperPlantillasTiquet.BuildPlantilla(reader);
                        // Elements are fetched with the requested id rather than the id read from
                        // the row; both are the same because the query filters on it.
                        plantilla.Elementos = GetElementosPlantilla(idPlantillaTiquet);
                        plantilla.IsModified = false;
                        plantilla.IsNew = false;
                        return plantilla;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Dado un id de plantilla se retorna la descripcion correspondiente
        /// </summary>
        public string GetDescripcionPlantilla(int idPlantillaTiquet)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                // Reuses the full by-id query and builds the whole template only to read its
                // description; an id with no row yields an empty string, not null.
                string strSelect = SqlHelperPlantillasTiquet.GetSelectById();
                var command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdPlantillaTiquet", idPlantillaTiquet);
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        PlantillaTiquet plantilla = SqlHelperPlantillasTiquet.BuildPlantilla(reader);
                        return plantilla.Descripcion;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Guarda una plantilla tiquet en la BD
        /// </summary>
        /// <param name="plantilla">plantilla</param>
        public void InsertPlantilla(PlantillaTiquet plantilla)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string strInsert = SqlHelperPlantillasTiquet.GetInsert();
                using (SqlCommand cmd = new SqlCommand(strInsert, connection))
                {
                    // Only the description is bound; the insert SQL must return the new id as its
                    // first value, which is cast to int and fails if that value is null or not an
                    // int.
                    cmd.Parameters.AddWithValue("@Descripcion", ParamsHelper.GetStringOrDBNull(plantilla.Descripcion));
                    plantilla.IdPlantillaTiquet=(int)cmd.ExecuteScalar() ;
                    plantilla.IsModified = false;
                    plantilla.IsNew = false;
                }
                // Elements are inserted after the header because each one needs the id the header
                // insert just returned.
                foreach ( ElementoTiquet elemento in plantilla.Elementos)
                {
                    elemento.IdPlantillaTiquet = plantilla.IdPlantillaTiquet;
                    this.InsertElementoTiquet(elemento, connection);
                }
            }
        }
        /// <summary>
        /// Actualiza una plantilla tiquet
        /// </summary>
        /// <param name="plantilla">plantilla</param>
        public void UpdatePlantilla(PlantillaTiquet plantilla)
        {
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();

                // When the header is unmodified no update is sent, but the elements below are
                // still processed.
                if (plantilla.IsModified)
                {
                    string strUpdate = SqlHelperPlantillasTiquet.GetUpdate();
                    using (SqlCommand cmd = new SqlCommand(strUpdate, connection))
                    {
                        SqlHelperPlantillasTiquet.SetParametrosUpdateInsert(cmd, plantilla);

                        cmd.ExecuteNonQuery();
                        plantilla.IsModified = false;
                    }
                }

                // IsNew is checked before IsModified, so a new element that is also marked
                // modified is inserted, not updated. New elements are inserted as they are, so
                // here they must already carry the template id.
                foreach (ElementoTiquet elemento in plantilla.Elementos)
                {
                    if (elemento.IsNew)
                    {
                       this.InsertElementoTiquet(elemento, connection); 
                    }
                    else if (elemento.IsModified)
                    {
                       this.UpdateElementoTiquet(elemento, connection); 
                    }
                }
                // Deletions run after inserts and updates; the ElementosBorrados list is not
                // cleared here, so calling UpdatePlantilla again sends the same deletes.
                foreach (ElementoTiquet elemento in plantilla.ElementosBorrados)
                {
                    this.DeleteElementoTiquet(elemento, connection); 
                }
            }
        }

        /// <summary>
        /// Runs on the caller's already open connection; the insert SQL must return the new element
        /// id as an int, which is written back to the element.
        /// </summary>
        private void InsertElementoTiquet(ElementoTiquet elemento, SqlConnection connection)
        {
            string strInsert = SqlHelperElementoTiquet.GetInsert();
            using (SqlCommand cmd = new SqlCommand(strInsert, connection))
            {
                SqlHelperElementoTiquet.SetParametrosUpdateInsert(cmd, elemento, true);
                object obj = cmd.ExecuteScalar();
                elemento.IdElemento = (int)obj;
                elemento.IsModified = false;
                elemento.IsNew = false;
            }
        }

        private void UpdateElementoTiquet(ElementoTiquet elemento, SqlConnection connection)
        {
                string strUpdate = SqlHelperElementoTiquet.GetUpdate();
                using (SqlCommand cmd = new SqlCommand(strUpdate, connection))
                {
                    // The false flag selects update parameters where the insert path passes true.
                    SqlHelperElementoTiquet.SetParametrosUpdateInsert(cmd, elemento, false);
                    cmd.ExecuteNonQuery();
                    elemento.IsModified = false;
                }
        }
        /// <summary>
        /// Deletes by IdElemento alone, so the element must have been saved before and hold its
        /// database id.
        /// </summary>
        private void DeleteElementoTiquet(ElementoTiquet elemento, SqlConnection connection)
        {
                string strDelete = SqlHelperElementoTiquet.GetDelete();
                using (SqlCommand cmd = new SqlCommand(strDelete, connection))
                {
                    cmd.Parameters.AddWithValue("@IdElemento", elemento.IdElemento);
                    cmd.ExecuteNonQuery();
                }
        }

        /// <summary>
        /// Borra una plantilla tiquet de la BD
        /// </summary>
        /// <param name="plantilla">plantilla</param>
        public void DeletePlantilla(PlantillaTiquet plantilla)
        {
            using (SqlConnection connection = this.GetConnection())
            {
                connection.Open();
                string strDelete = SqlHelperPlantillasTiquet.GetDelete();
                using (SqlCommand cmd = new SqlCommand(strDelete, connection))
                {
                    // Only the header row is deleted by its id; nothing here deletes the
                    // template's elements.
                    cmd.Parameters.AddWithValue("@IdPlantillaTiquet", plantilla.IdPlantillaTiquet);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens its own connection and returns an empty list when the template has no elements;
        /// each element comes back marked neither new nor modified.
        /// </summary>
        public IList<ElementoTiquet> GetElementosPlantilla(int idPlantillaTiquet)
        {
            IList<ElementoTiquet>  lista = new List<ElementoTiquet>();
            using (SqlConnection connection = GetConnection())
            {
                connection.Open();
                string strSelect = SqlHelperElementoTiquet.GetSelect();
                SqlCommand command = new SqlCommand(strSelect, connection);
                command.Parameters.AddWithValue("@IdPlantillaTiquet", idPlantillaTiquet);
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ElementoTiquet elemento = SqlHelperElementoTiquet.BuildElemento(reader);
                        elemento.IsModified = false;
                        elemento.IsNew = false;
                        lista.Add(elemento);
                    }
                }
            }
            return lista;
        }

    }
}
