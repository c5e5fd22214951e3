using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Threading;

using EPELSA;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{

    [DataContract]
    public class ResultRegistroCliente
    {
        [DataMember]
        public bool IsOk { get; set; }

        [DataMember]
        public bool IsNumeroBalanzaChanged { get; set; }

        [DataMember]
        public int NuevoNumeroBalanza { get; set; }

        [DataMember]
        public string ConexionSQL { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    
    }

    public class RemoteControlService : IRemoteControlService
    {

        public bool IsOnLine()
        {
            return true;
        }


        public Terminal GetInfoTerminal()
        {
            DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

            return service.GetTerminal();
               
        }

        public bool DesconectarBalanzaRed()
        {
            try
            {
                //desconectamos la BD local de la BD en red que estamos enganchados
                DRADEVO.Replicacion.Replication.Instance.Stop();

                RemoteControlServer.Instance.ShowViewControlRemoto();

                ThreadPool.QueueUserWorkItem(DoDesconectarBalanzaRed);

                return true;
            }
            catch
            {

                return false;
            }
        }

        public void DoDesconectarBalanzaRed(object state)
        {
            try
            {
                DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

                //actualizamos las conexiones SQL en los configs
                ModelCreacionBD modelCreacionBDTemp = new Model.ModelCreacionBD();
                modelCreacionBDTemp.SetSharedConnectionAsLocalConnection();


                Terminal terminal = service.GetTerminal();
                terminal.TipoConexion = (short)TipoConexionRed.NoConectado;
                terminal.DireccionIPServidor = null;
                service.UpdateTerminal(terminal);
                service.DeleteBalanzas();
            }
            catch (Exception ex)
            {
                RemoteControlServer.Instance.ShowError(ex.Message);
            }
            finally
            {
                RemoteControlServer.Instance.HideViewControlRemoto();
            }
        }

        
        public bool ChangeServidorBalanza(Balanza nuevoServidor, Guid idOperacion)
        {
            
            try
            {
                RemoteControlServer.Instance.ShowViewControlRemoto();

                nuevoServidor.IdOperacion = idOperacion;

                string nombreArchivo = Environment.CurrentDirectory + "\\" + idOperacion.ToString();

                FileStream file = File.Create(nombreArchivo);

                file.Close();

                ThreadPool.QueueUserWorkItem(DoChangeServidorBalanza, nuevoServidor);

                return true;
            }
            catch
            {

                return false;
            }
        }

        public void DoChangeServidorBalanza(object state)
        {
            Balanza nuevoServidor = null;
            try
            {
                nuevoServidor = state as Balanza;

                //desconectamos la BD local de la BD en red que estamos enganchados
                DRADEVO.Replicacion.Replication.Instance.Stop();

                //guardamos el IP del nuevo servidor y establecemos el tipo conexion a RED
                DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();
                Terminal terminal = service.GetTerminal();
                terminal.TipoConexion = (short)TipoConexionRed.ClienteRed;
                terminal.DireccionIPServidor = nuevoServidor.DireccionIP;
                service.UpdateTerminal(terminal);

                Balanza balanza = service.GetBalanza(terminal.IdBalanza);
                if (balanza != null)
                {
                    balanza.TipoConexion = (short)TipoConexionRed.ClienteRed;
                    balanza.DireccionIPServidor = nuevoServidor.DireccionIP;
                    balanza.ConexionSQL = nuevoServidor.ConexionSQL;
                    service.UpdateBalanza(balanza);

                }

                //Actualizamos el app.config con la conexion SQL del nuevo servidor
                SaveConnectionString("SharedConnection", nuevoServidor.ConexionSQL);


                //configuramos y activamos la replicacion con el nuevo servidor
                DRADEVO.Replicacion.Replication.Instance.Configure();
                DRADEVO.Replicacion.Replication.Instance.Initialize();

                RemoteControlServer.Instance.ReStartReplication();

                RemoteControlServer.Instance.HideViewControlRemoto();
            }
            catch (Exception ex)
            {
                RemoteControlServer.Instance.ShowError(ex.Message);
            }
            finally
            {
                if (nuevoServidor != null)
                {
                    string nombreArchivo = Environment.CurrentDirectory + "\\" + nuevoServidor.IdOperacion.ToString();

                    File.Delete(nombreArchivo);
                }
            }        
        
        }


        /// <summary>
        /// Inicializa los datos del cliente especialmente la actualizacion del
        /// indentity GLOBAl de las tablas creadoras de registros
        /// </summary>
        /// <returns></returns>
        public bool InicializarDatosCliente(Guid idOperacion)
        {
            try
            {
                RemoteControlServer.Instance.ShowViewControlRemoto();

                string nombreArchivo = Environment.CurrentDirectory + "\\" + idOperacion.ToString();

                FileStream file = File.Create(nombreArchivo);

                file.Close();


                ThreadPool.QueueUserWorkItem(DoInicializarDatosCliente, idOperacion);

                return true;
            }
            catch
            {
                return false;
            }
        }

        public void DoInicializarDatosCliente(object state)
        {
            Guid idOperacion = (Guid)state;
            try
            {
                //desactivamos la replicacion
                DRADEVO.Replicacion.Replication.Instance.Stop();

                //actualizamos el IndentyGlobal
                DRADEVO.Replicacion.Replication.Instance.Configure();
                DRADEVO.Replicacion.Replication.Instance.Initialize();


                //activamos la replicacion
                RemoteControlServer.Instance.ReStartReplication();

                RemoteControlServer.Instance.HideViewControlRemoto();
            }
            catch (Exception ex)
            {
                RemoteControlServer.Instance.ShowError(ex.Message);
            }
            finally
            {
                string nombreArchivo = Environment.CurrentDirectory + "\\" + idOperacion.ToString();

                File.Delete(nombreArchivo);
            }
        }

        public void DetenerReplicacionCliente()
        {
            try
            {
                DRADEVO.Replicacion.Replication.Instance.Stop();
            }
            catch
            {

            }
        }

        public bool IsOperacionFinalizada(Guid idOperacion)
        {
            string nombreArchivo = Environment.CurrentDirectory + "\\" + idOperacion.ToString();

            return !File.Exists(nombreArchivo);
        }

        public bool ComprobarSiHayNuevoServidorRed(string ipOldServidor)
        {

            DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

            Terminal terminal = service.GetTerminal();
            if (terminal.TipoConexion == (short)TipoConexionRed.ServidorRed)
            {
                return true;
            }
            else if (terminal.TipoConexion == (short)TipoConexionRed.ClienteRed)
            {
                if (terminal.DireccionIPServidor != ipOldServidor)
                    return true;
            }

            return false;
        }

        public bool IsServidorRed()
        {
            DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

            Entities.Terminal terminal = service.GetTerminal();
            if (terminal == null)
                return false;
            return (terminal.TipoConexion == (short)TipoConexionRed.ServidorRed);
        }


        public ResultRegistroCliente RegistrarCliente(Balanza balanza)
        {
            ResultRegistroCliente resultado = new ResultRegistroCliente();
            resultado.IsNumeroBalanzaChanged = false;
            try
            {
                DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

                //We save incoming IP
                balanza.DireccionIP = this.GetIncomingIP();

                Terminal terminal = service.GetTerminal();
                if (terminal.TipoConexion != (short)TipoConexionRed.ServidorRed)
                {
                    resultado.IsOk = false;
                    resultado.ErrorMessage = Strings.Get("sLaBalanzaNoEsServidorDeRed");
                    return resultado;
                }


                IList<Balanza> balanzasRegistradas = service.GetBalanzasRed();

                //comprobamos si tenemos registrada la misma balanza (misma IP y nombre de terminal)
                //pero en IdBalanza distinto (pq han cambiado la balanza)

                foreach (Balanza balanzaTemp in balanzasRegistradas)
                {
                    if (balanzaTemp.IdBalanza != balanza.IdBalanza 
                        && balanzaTemp.NombreTerminal == balanza.NombreTerminal
                        && balanzaTemp.DireccionIP == balanza.DireccionIP)
                    {
                        //actualizamos el Idbalanza
                        service.ActualizarIdBalanza(balanzaTemp.IdBalanza, balanza.IdBalanza);
                        balanzaTemp.IdBalanza = balanza.IdBalanza;
                        break;
                    }
                }
                {
                    bool isBalanzaRegistrada = false;
                    foreach (Balanza registeredBalanza in balanzasRegistradas)
                    {
                        if (registeredBalanza.IdBalanza == balanza.IdBalanza)
                        {
                            isBalanzaRegistrada = true;
                        }
                        else if (registeredBalanza.Numero == balanza.Numero)
                        {
                            resultado.IsNumeroBalanzaChanged = true;
                        }
                    }

                    if (resultado.IsNumeroBalanzaChanged)
                    {
                        //obtenemos el siguiente numero de balanza disponible
                        balanza.Numero = GetPrimerNumeroBalanzaLibre(balanzasRegistradas);
                        resultado.IsNumeroBalanzaChanged = true;
                        resultado.NuevoNumeroBalanza = balanza.Numero;
                    }


                    if (isBalanzaRegistrada)
                    {
                        service.UpdateBalanza(balanza);
                    }
                    else
                    {
                        service.InsertBalanza(balanza);
                    }

                    resultado.ConexionSQL = GetConexionSQL();
                    resultado.IsOk = true;
                }



            }
            catch (Exception ex)
            {
                resultado.IsOk = false;
                resultado.ErrorMessage = ex.Message;
            }


            return resultado;
        }

        private int GetPrimerNumeroBalanzaLibre(IList<Balanza> balanzasRegistradas)
        {
            int nuevoNumero = 1;
            while (nuevoNumero < 999)
            {
                bool isNumberUsed = false;
                foreach (Balanza balanza in balanzasRegistradas)
                {
                    if (balanza.Numero == nuevoNumero)
                    {
                        isNumberUsed = true;
                        break;
                    }
                }

                if (!isNumberUsed)
                {
                    return nuevoNumero;
                }

                nuevoNumero++;
            }
            return 1;
        }

        public ResultRegistroCliente DeRegistrarCliente(Guid idBalanza)
        {
            ResultRegistroCliente resultado = new ResultRegistroCliente();
            try
            {
               
                DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();
                service.DeleteBalanza(idBalanza);

                resultado.IsOk = true;
            }
            catch (Exception ex)
            { 
                resultado.IsOk = false;
                resultado.ErrorMessage = ex.Message;
            }

            return resultado;        
        }


        public IList<Balanza> GetBalanzasRegistradas()
        {
            DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

            return service.GetBalanzasRed();            
        }


        public bool CambiarNumeroBalanza(Guid idBalanza, int numero)
        {
            DRADEVO.Base.IDataServiceSistema service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceSistema>();

            //comprobamos que el numero no exista ya en otra balanza
            bool existe = service.ExisteOtraBalanzaConMismoNumero(idBalanza, numero);


            if (!existe)
            {
                service.UpdateNumeroBalanza(idBalanza, numero, false);
              
                return true;
            }
            return false;
        }


        /// <summary>
        /// Borra las ventas en el sistema que sean anterior a la fecha
        /// </summary>
        /// <param name="fecha"></param>
        public void BorrarVentas(DateTime fecha)
        {

            try
            {

                RemoteControlServer.Instance.ShowViewControlRemoto();
                ThreadPool.QueueUserWorkItem(DoBorrarVentas, fecha);
            }
            catch
            {

            }
        }

        private void DoBorrarVentas(object state)
        {

            DateTime fecha = (DateTime)state;
            try
            {
                IScale scale = DRADEVO.Base.Container.Instance.Get<IScale>();
                scale.RemoveGrandTotal();

                this.BorrarDocumentosBelreBexDocs(fecha);

                //llamamos al metodo que borra las ventas del sistema
                DRADEVO.Base.IDataServiceVenta service = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IDataServiceVenta>();
                service.BorrarVentas(fecha);

                RemoteControlServer.Instance.HideViewControlRemoto();
            }
            catch (Exception ex)
            {
                RemoteControlServer.Instance.ShowError(ex.Message);
            }

        }




        private void BorrarDocumentosBelreBexDocs(DateTime fecha)
        {

            EPELSA.Configuration config = new EPELSA.Configuration();
            config.Load();

            if (String.IsNullOrEmpty(config.LocalServer))
                return;


            StringBuilder bConnectionString = new StringBuilder();
           

            bConnectionString.AppendFormat("Data Source={0};", config.LocalServer);
            bConnectionString.AppendLine("Initial Catalog=BelreBexDocs; Integrated Security=true; MultipleActiveResultSets=true");


            using (SqlConnection conn=new SqlConnection(bConnectionString.ToString()))
            {
                SqlTransaction transaction = null;
                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();


                    DateTime fechaFinDia = fecha.AddDays(1).AddTicks(-1);
                    
                    bConnectionString = new StringBuilder();
                    bConnectionString.AppendLine("DELETE FROM Transactions");
                    bConnectionString.AppendLine("WHERE IdTransaction IN");
                    bConnectionString.AppendLine("(");
                    bConnectionString.AppendLine("     SELECT DISTINCT ld.IdTransaction");
                    bConnectionString.AppendLine("     FROM DocumentLine ld");
                    bConnectionString.AppendLine("     INNER JOIN Document d ON d.IdDocument =ld.IdDocument");
                    bConnectionString.AppendLine("     WHERE d.IsClosed=1 AND d.Date<=@Date");
                    bConnectionString.AppendLine(")");

                    SqlCommand command = new SqlCommand(bConnectionString.ToString(), conn, transaction);

                    command.Parameters.AddWithValue("@Date", fechaFinDia);

                    command.ExecuteNonQuery();

                    string strDELETE = "DELETE FROM Document WHERE Date <= @Date AND IsClosed=1";

                    command = new SqlCommand(strDELETE, conn, transaction);
                                        
                    command.Parameters.AddWithValue("@Date", fechaFinDia);

                    command.ExecuteNonQuery();

                    transaction.Commit();

                }
                catch
                {
                    if (transaction != null && transaction.Connection != null)
                        transaction.Rollback();
                }
            }
        }




        #region Auxiliary methods


        private string GetIncomingIP()
        {

            try
            {

                OperationContext context = OperationContext.Current;
                MessageProperties prop = context.IncomingMessageProperties;
                RemoteEndpointMessageProperty endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
                return endpoint.Address;
            }
            catch
            {
                return "";
            }



        }



        internal string GetConexionSQL()
        {

            ConnectionStringSettings connSetting = ConfigurationManager.ConnectionStrings["LocalConnection"];
            if (connSetting != null)
            {
                SqlConnection conn = new SqlConnection(connSetting.ConnectionString);
                return conn.DataSource;
            }

            return "";
        }

        internal string GetDireccionIP()
        {

            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                if (nics.Length == 0)
                    return "";

                foreach (NetworkInterface adapter in nics)
                {
                    if (adapter.GetIPProperties().UnicastAddresses.Count > 0)
                    {
                        foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                        {
                            if (ip.Address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork || System.Net.IPAddress.IsLoopback(ip.Address))
                                continue;
                            byte[] bytes = ip.Address.GetAddressBytes();

                            return bytes[0] + "." + bytes[1] + "." + bytes[2] + "." + bytes[3];
                        }


                    }
                }
                return "";

            }
            catch
            {
                return "";
            }


        }




        private bool SaveConnectionString(string connectionName, string serverName)
        {

            try
            {

                System.Configuration.Configuration configFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                StringBuilder bConnectionString = new StringBuilder();
                bConnectionString.Append(string.Format("Data Source={0};", serverName));
                bConnectionString.Append(string.Format("Initial Catalog={0};", "ScalePos"));
                if (connectionName == "SharedConnection")
                    bConnectionString.Append(string.Format("user={0}; Password={1} ; TimeOut=5; MultipleActiveResultSets=True", ModelCreacionBD.DEFAULT_USER, ModelCreacionBD.DEFAULT_PASSWORD));
                else
                    bConnectionString.Append("Integrated Security=True; TimeOut = 5; MultipleActiveResultSets=True");

                if (configFile.ConnectionStrings.ConnectionStrings[connectionName] == null)
                {
                    ConnectionStringSettings sd = new ConnectionStringSettings();
                    sd.ConnectionString = bConnectionString.ToString();
                    sd.Name = connectionName;
                    configFile.ConnectionStrings.ConnectionStrings.Add(sd);
                }
                else
                {
                    configFile.ConnectionStrings.ConnectionStrings[connectionName].ConnectionString = bConnectionString.ToString();
                }

                configFile.Save(ConfigurationSaveMode.Modified);

                ConfigurationManager.RefreshSection("connectionStrings");
                ConfigurationManager.RefreshSection("Connection");

                return true;
            }
            catch
            {
                return false;
            }


        }
        #endregion

    }
}
