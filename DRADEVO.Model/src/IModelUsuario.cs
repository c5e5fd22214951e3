/*
 * Provides user lookups: a virtual source, one user by id, all users, and the user ids linked to a
 * section.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelUsuario
    {
        ISourceUsuario SourceUsuario { get; }

        Usuario GetUsuario(int idUsuario);
        IList<Usuario> GetAllUsuarios();

        List<int> GetIdUsuariosSeccion(int idSeccion);
    }
}
