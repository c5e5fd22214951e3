using System.Collections.Generic;
using System.ServiceModel;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    /// <summary>
    /// User and seller data service, exposed as a WCF contract.
    /// </summary>
    [ServiceContract]
    public interface IDataServiceUsuario
    {
        /// <summary>
        /// Anchor to hand later to IsListaVendedoresDirty or IsUsuariosSeccionDirty.
        /// </summary>
        [OperationContract]
        long GetNewAnchor();

        [OperationContract]
        IList<Usuario> GetUsuarios(FiltroUsuario filtro);
        
        [OperationContract]
        Usuario GetUsuario(int idUsuario);

        /// <summary>
        /// Returns every user with no filter applied.
        /// </summary>
        [OperationContract]
        IList<Usuario> GetAllUsuarios();

        /// <summary>
        /// Saves the user; Save is used for both new and changed users.
        /// </summary>
        [OperationContract]
        void Save(Usuario usuario); 
           
        /// <summary>
        /// Check before DeleteUsuario; the user may still have documents.
        /// </summary>
        [OperationContract]
        bool ExistenDocumentosAsociadosUsuario(int idUsuario);

        /// <summary>
        /// Next free user code; IsCodigoUsuarioAsignado tests a code against users other than
        /// idUsuario.
        /// </summary>
        [OperationContract]
        int GetNextCodigoUsuario();

        [OperationContract]
        bool IsCodigoUsuarioAsignado(int idUsuario, int codigo);

        [OperationContract]
        void DeleteUsuario(int idUsuario);

        /// <summary>
        /// A user's picture is kept apart from the user record and loaded on its own.
        /// </summary>
        [OperationContract]
        UsuarioImagen GetUsuarioImagen(int idUsuario);

        [OperationContract]
        IList<UsuarioImagen> GetUsuariosImagen();

        [OperationContract]
        void DeleteUsuarioImagen(int idUsuario);

        /// <summary>
        /// Comprueba si se ha modificado la tabla de usuarios vendedores en el servidor.
        /// </summary>
        [OperationContract]
        bool IsListaVendedoresDirty(long oldAnchor);

        /// <summary>
        /// Comprueba si un usuario tiene documentos no finalizados.
        /// </summary>
        [OperationContract]
        bool HasUsuarioDocumentosNoFinalizados(int idUsuario);


        /// <summary>
        /// Carga los identificadores de los vendedores que pueden trabajar en un mostrador determinado.
        /// </summary>
        /// <param name="idSeccion">Identificador del mostrador.</param>
        /// <returns>Identificadores de los vendedores que pueden trabajar en un mostrador determinado.</returns>
        [OperationContract]
        List<int> GetIdUsuariosSeccion(int idSeccion);

        /// <summary>
        /// Comprueba si un vendedor trabaja en un mostrador determinado.
        /// </summary>
        /// <param name="idUsuario">Identificador del vendedor que intenta entrar en el mostrador.</param>
        /// <param name="idSeccion">Identificador de la sección en la que intenta entrar el vendedor.</param>
        /// <returns>True si se puede trabajar en el mostrador indicado.</returns>
        [OperationContract]
        bool IsUsuarioAsignadoSeccion(int idUsuario, int idSeccion);

		/// <summary>
		/// Obtiene el IdUsuario a partir de los datos de identificación de un usuario para un registro.
		/// </summary>
		/// <returns>Id Usuario o -1 si no se ha encontrado.</returns>
		[OperationContract]
		int GetIdUsuarioFromPasswordRegistro(string password);

        /// <summary>
        /// Comprueba si el la tabla de usuarios por sección ha sido modificada en el servidor.
        /// </summary>
        /// <param name="oldAnchor">Ancla a comparar.</param>
        [OperationContract]
        bool IsUsuariosSeccionDirty(long oldAnchor);
    }
}
