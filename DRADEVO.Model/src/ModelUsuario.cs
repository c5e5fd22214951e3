/*
 * Provides user lookups through the user data service, which is resolved from the container on
 * each call, plus a user source that is built on first use. Listing users sorts them and can
 * attach each user's image by matching on user id; the parameterless overload leaves images
 * unloaded. Section lookup returns user ids only.
 */
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ModelUsuario : ModelBackground, IModelUsuario
    {
        ISourceUsuario sourceUsuario;
        public ISourceUsuario SourceUsuario
        {
            get
            {
                // Created on first access and reused afterwards.
                if (sourceUsuario == null)
                {
                    sourceUsuario = new SourceUsuario();
                }
                return sourceUsuario;
            }
        }

        /// <summary>
        /// Passes the id straight to the data service; what comes back for an unknown id depends on
        /// that service.
        /// </summary>
        public Usuario GetUsuario(int idUsuario)
        {
            var dataService = Container.Instance.Get<IDataServiceUsuario>();
            return dataService.GetUsuario(idUsuario);
        }

        /// <summary>
        /// Same as calling GetAllUsuarios(false), so no images are loaded.
        /// </summary>
        public IList<Usuario> GetAllUsuarios()
        {
            var result = GetAllUsuarios(false);
            return result;
        }

        public IList<Usuario> GetAllUsuarios(bool cargarImagenUsuario)
        {
            var dataService = Container.Instance.Get<IDataServiceUsuario>();
            // Users are always returned sorted by Nombre.
            var result = dataService.GetAllUsuarios().OrderBy(t => t.Nombre).ToList();
            if (cargarImagenUsuario)
            {
                // Keyed by IdUsuario so each user's image is found with one lookup instead of
                // scanning the image list.
                var imagenesGenericas = new Dictionary<int, UsuarioImagen>();
                // Dictionary.Add throws if two images share an IdUsuario, so at most one image per
                // user is expected.
                foreach (var imagen in dataService.GetUsuariosImagen())
                    imagenesGenericas.Add(imagen.IdUsuario, imagen);
                // Users with no image keep whatever UsuarioImagen they already had.
                foreach (var usuario in result)
                {
                    if (imagenesGenericas.ContainsKey(usuario.IdUsuario))
                        usuario.UsuarioImagen = imagenesGenericas[usuario.IdUsuario];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the ids as the data service gives them, with no sorting or filtering.
        /// </summary>
        public List<int> GetIdUsuariosSeccion(int idSeccion)
        {
            var dataService = Container.Instance.Get<IDataServiceUsuario>();
            var result = dataService.GetIdUsuariosSeccion(idSeccion);
            return result;
        }
    }
}
