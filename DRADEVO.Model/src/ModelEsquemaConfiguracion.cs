/*
 * Holds the data shown in the configuration screen header: the company, the current security
 * profile, the default section name, the terminal number and the version of ScalePos.exe. It also
 * turns these into display labels. Load fills everything, and the Refresh methods reload one part
 * each using the same steps. The labels are computed on every read, so they show the most recent
 * load. A failure in any loading method is caught and shown as an error message box, and the
 * properties not yet reached keep their earlier values.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using System;
using System.Reflection;

namespace DRADEVO.Model
{
	public class ModelEsquemaConfiguracion : IModelEsquemaConfiguracion
	{
        public Empresa Empresa
        {
            get;
            private set;
        }

        public PerfilSeguridad Perfil
        {
            get;
            private set;
        }

        public string NombreSeccionDefecto
        {
            get;
            private set;
        }

        public int NumeroBalanza
        {
            get;
            private set;
        }

        /// <summary>
        /// The view manager is looked up in the container on every access and is not cached.
        /// </summary>
        public IViewManager ViewManager
        {
            get
            {
                return Container.Instance.Get<IViewManager>();
            }
        }

        public string Version { get; private set; }

        public string LabelVersion
        {
            get
            {
                string value = "";
                if (!string.IsNullOrEmpty(Version))
                {
                    value = Recursos.Strings.Get("sVersion") + " :" + Version;
                }
                return value;
            }
        }

        /// <summary>
        /// Shows the terminal number, followed by " - " and the section name when one exists. For
        /// example, 3 and "X" give "3 - X". Before any load the number is 0, so the label is "0".
        /// </summary>
        public string LabelBalanza
        {
            get
            {
                string value = "";
                value = NumeroBalanza.ToString();
                if (!string.IsNullOrEmpty(NombreSeccionDefecto))
                {
                    value = value + " - " + NombreSeccionDefecto;
                }
                return value;
            }
        }

        /// <summary>
        /// Builds up to two lines: the street address and a newline, then the postcode and a space,
        /// then "town - province", or just whichever of the two is set. For example, an address,
        /// postcode "28001" and a town only give "address\n28001 town".
        /// </summary>
        public string LabelDireccion
        {
            get
            {
                string value = "";
                if (Empresa != null)
                {
                    if (!string.IsNullOrEmpty(Empresa.Direccion))
                    {
                        value = Empresa.Direccion + "\n";
                    }
                    if (!string.IsNullOrEmpty(Empresa.CodigoPostal))
                    {
                        value = value + Empresa.CodigoPostal + " ";
                    }
                    if (!string.IsNullOrEmpty(Empresa.Poblacion) && !string.IsNullOrEmpty(Empresa.Provincia))
                    {
                        value = value + Empresa.Poblacion + " - " + Empresa.Provincia;
                    }
                    else if (!string.IsNullOrEmpty(Empresa.Poblacion))
                    {
                        value += Empresa.Poblacion;
                    }
                    else if (!string.IsNullOrEmpty(Empresa.Provincia))
                    {
                        value += Empresa.Provincia;
                    }
                }
                return value;
            }
        }

        public string LabelNombreEmpresa
        {
            get
            {
                string value = "";
                if (Empresa != null)
                {
                    value = !string.IsNullOrEmpty(Empresa.Nombre) ? Empresa.Nombre : "";
                }
                return value;
            }
        }

        public string LabelPerfilUsuario
        {
            get
            {
                // Empty when there is no profile or when its description is null.
                string value = Perfil != null && Perfil.Descripcion != null ? Perfil.Descripcion : "";
                return value;
            }
        }

        public void Load()
        {
            try
            {
                // The steps run in order inside one try block, so an exception in any step skips
                // every later step.
                IDataServiceEmpresa dataServiceEmpresa = Container.Instance.Get<IDataServiceEmpresa>();
                Empresa = dataServiceEmpresa.GetEmpresa();

                IDataServiceArticulo dataServiceSeccion = Container.Instance.Get<IDataServiceArticulo>();
                Seccion seccionDefecto = dataServiceSeccion.GetSeccionDefecto();
                NombreSeccionDefecto = seccionDefecto != null ? seccionDefecto.Nombre : null;

                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = dataServiceSistema.GetTerminal();
                // With no terminal, NumeroBalanza keeps its previous value, which is 0 before the
                // first load.
                if (terminal != null)
                    NumeroBalanza = terminal.Numero;

                Version = GetVersion();

                IPermisosService permisosService = Container.Instance.Get<IPermisosService>();
                // Guid.Empty is passed when no profile is current.
                Guid idCurrentPerfil = permisosService.CurrentPerfil != null ? permisosService.CurrentPerfil.IdPerfilSeguridad : Guid.Empty;
                IDataServiceSeguridad dataServiceSeguridad = Container.Instance.Get<IDataServiceSeguridad>();
                Perfil = dataServiceSeguridad.GetPerfilSeguridad(idCurrentPerfil);
                if (Perfil == null)
                {
                    // Falls back to the permission service's own current profile when the lookup
                    // finds nothing. That profile may itself be null.
                    Perfil = permisosService.CurrentPerfil;
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        /// <summary>
        /// Recover the POS Version of the ScalePos.exe file
        /// </summary>
        /// <returns>A string whith the version</returns>
        private string GetVersion()
        {
            string value = "";
            try
            {
                Assembly assembly = Assembly.LoadFile(AppDomain.CurrentDomain.BaseDirectory + @"\ScalePos.exe");
                if (assembly != null)
                {
                    for (int i = assembly.FullName.IndexOf("Version=") + "Version=".Length; (i < assembly.FullName.Length) && (assembly.FullName[i] != ','); i++)
                    {
                        value += assembly.FullName[i];
                    }
                }
            }
            catch
            {
                value = "";
            }
            return value;
        }

        public void RefreshEmpresa()
        {
            // Reloads only the company, so LabelNombreEmpresa and LabelDireccion pick up the
            // change.
            try
            {
                IDataServiceEmpresa dataServiceEmpresa = Container.Instance.Get<IDataServiceEmpresa>();
                Empresa = dataServiceEmpresa.GetEmpresa();
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void RefreshSeccionDefecto()
        {
            // Repeats the section and terminal steps of Load, which feed LabelBalanza. If the
            // section lookup throws, the terminal number is not refreshed.
            try
            {
                IDataServiceArticulo dataServiceSeccion = Container.Instance.Get<IDataServiceArticulo>();
                Seccion seccionDefecto = dataServiceSeccion.GetSeccionDefecto();
                NombreSeccionDefecto = seccionDefecto != null ? seccionDefecto.Nombre : null;

                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = dataServiceSistema.GetTerminal();
                if (terminal != null)
                    NumeroBalanza = terminal.Numero;
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void RefreshPerfilUsuario()
        {
            // Repeats the profile step of Load, including the fallback to the service's current
            // profile.
            try
            {
                IPermisosService permisosService = Container.Instance.Get<IPermisosService>();
                Guid idCurrentPerfil = permisosService.CurrentPerfil != null ? permisosService.CurrentPerfil.IdPerfilSeguridad : Guid.Empty;
                IDataServiceSeguridad dataServiceSeguridad = Container.Instance.Get<IDataServiceSeguridad>();
                Perfil = dataServiceSeguridad.GetPerfilSeguridad(idCurrentPerfil);
                if (Perfil == null)
                {
                    Perfil = permisosService.CurrentPerfil;
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

    }
}
