/*
 * Records a worker's entry and exit from a registration password. Each operation resolves the
 * password to a user id, writes the record locally first and, only when that succeeds and the
 * terminal is a network client that is online, writes it a second time with the flag set to true.
 * The returned ResultRegistroEntrada holds IsOk and the error of the last write attempted, so a
 * local success followed by an online failure comes back as not OK with the online error.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// IsOk is true only when every write attempted returned noError; TipoError holds the last
    /// error code set.
    /// </summary>
    public class ResultRegistroEntrada
    {
        public bool IsOk
        {
            get;
            set;
        }

        public TipoErrorRegistro TipoError
        {
            get;
            set;
        }
    }
    public class ModelRegistroEntradaSalida
    {
        /// <summary>
        /// Registra un entrada, en caso de que el terminal pertenezca a una fruteria y hubiera internet, registrar también en los datos online
        /// del usuario
        /// </summary>
        /// <param name="password">Password del rgistro.</param>
        /// <param name="isOnLine">True si hay conexión a intenert, fals si no.</param>         
        public ResultRegistroEntrada RegistrarEntrada(string password, bool isOnLine)
        {
            ResultRegistroEntrada resultado = new ResultRegistroEntrada();            
            resultado.IsOk = false;            
            IDataServiceUsuario dataServiceUsuarios = Container.Instance.Get<IDataServiceUsuario>();
            // A return of -1 means no user matches the password, and the method stops with
            // passwordIncorrecto before touching anything else.
            int idUsuario = dataServiceUsuarios.GetIdUsuarioFromPasswordRegistro(password);
            if (idUsuario == -1)
            {
                resultado.TipoError = TipoErrorRegistro.passwordIncorrecto;
                return resultado;
            }
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            // The section comes from this terminal's configuration; entry is only recorded if the
            // user is assigned to that section.
            int idSeccion = dataServiceSistema.GetTerminal().IdSeccion;
            if (dataServiceUsuarios.IsUsuarioAsignadoSeccion(idUsuario, idSeccion))
            {
                IDataServiceRegistroEntrada dataRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
                // The first write passes false; the same call with true is made only in the online
                // step below.
                resultado.TipoError = dataRegistroEntrada.RegistrarEntrada(idUsuario, idSeccion, false);                
                if (resultado.TipoError == TipoErrorRegistro.noError)
                {
                    resultado.IsOk = true;
                }
                if (resultado.IsOk)
                {
                    // Example: local write returns noError, terminal is an online network client,
                    // online write returns an error: IsOk ends false and TipoError holds that
                    // error, while the local record remains written.
                    if (ControlConexion.Instance.IsClienteRed && ControlConexion.Instance.IsOnLine)
                    {                        
                        resultado.TipoError = dataRegistroEntrada.RegistrarEntrada(idUsuario, idSeccion, true);
                        if (resultado.TipoError != TipoErrorRegistro.noError)
                        {
                            resultado.IsOk = false;
                        }
                    }
                }                
            }            
            else
            {
                // The password matched but the user has no assignment to this terminal's section,
                // so nothing is written.
                resultado.TipoError = TipoErrorRegistro.usuarioSinSeccion;                                
            }
            return resultado;
        }

        /// <summary>
        /// Registra una salida, en caso de que el terminal pertenezca a una fruteria y hubiera internet, registrar también en los datos online
        /// del usuario
        /// </summary>
        /// <param name="password">Password del rgistro.</param>
        /// <param name="isOnLine">True si hay conexión a intenert, fals si no.</param> 
        public ResultRegistroEntrada RegistrarSalida(string password, bool isOnLine)
        {
            ResultRegistroEntrada resultado = new ResultRegistroEntrada();           
            resultado.IsOk = false;
            IDataServiceUsuario dataServiceUsuarios = Container.Instance.Get<IDataServiceUsuario>();
            int idUsuario = dataServiceUsuarios.GetIdUsuarioFromPasswordRegistro(password);
            if (idUsuario == -1)
            {
                resultado.TipoError = TipoErrorRegistro.passwordIncorrecto;
                return resultado;
            }
            // Unlike entry, exit checks no section assignment and passes no section id.
            IDataServiceRegistroEntrada dataRegistroEntrada = Container.Instance.Get<IDataServiceRegistroEntrada>();
            resultado.TipoError = dataRegistroEntrada.RegistrarSalida(idUsuario, false);
            if (resultado.TipoError == TipoErrorRegistro.noError)
            {
                resultado.IsOk = true;
            }
            if (resultado.IsOk)
            {
                // Same two-step rule as entry: the second write runs only after a local success on
                // an online network client, and its failure turns IsOk back to false.
                if (ControlConexion.Instance.IsClienteRed && ControlConexion.Instance.IsOnLine)
                {                    
                    resultado.TipoError = dataRegistroEntrada.RegistrarSalida(idUsuario, true);
                    if (resultado.TipoError != TipoErrorRegistro.noError)
                    {
                        resultado.IsOk = false;
                    }
                }
            }          
            return resultado;
        }
    }
}
