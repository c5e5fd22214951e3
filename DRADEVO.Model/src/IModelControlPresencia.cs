/*
 * Contract that filters Usuario records in a virtual source by a string, loads RegistroEntrada
 * rows for a user id, and records an exit on one of them with a DateTime.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelControlPresencia
    {
        void Inicializar();
        void Filtrar(string filtro);

        IViewManager ViewManager { get; }

        void LoadRegistrosEntrada(int idUsuario);

        void RegistrarSalida(RegistroEntrada registroEntrada, DateTime fechaSalida);

        GenericVirtualSource<Usuario> SourceUsuarios { get; }
        GenericVirtualSource<RegistroEntrada> SourceRegistrosEntrada { get; }
    }
}
