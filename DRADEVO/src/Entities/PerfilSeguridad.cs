/*
 * Security profile holding a description, a password and a permission string of 255 characters.
 * Null or shorter permission values go through HelperString.FillTextWithCharacterRight with "0"
 * and a length of 255, while longer values are stored whole. Assign copies another profile through
 * the setters, so the target becomes modified whenever a value differs.
 */
namespace DRADEVO.Entities
{
    using System;
    using DRADEVO.Recursos;
    using DRADEVO.Base;

    public class PerfilSeguridad : Entidad
    {
        /// <summary>
        /// Writes the field directly, so the new profile starts unmodified with no notification.
        /// </summary>
        public PerfilSeguridad()
        {
            IdPerfilSeguridad = Guid.NewGuid();
            permisos = HelperString.FillTextWithCharacter("", "0", 255);
        }
        /// <summary>
        /// Goes through the setters, so this profile starts marked modified, with a localized
        /// description and a string built from "1".
        /// </summary>
        public PerfilSeguridad(bool isPerfilAdministrador)
        {
            Descripcion = Strings.Get("sAdministrador");
            Permisos = HelperString.FillTextWithCharacter("", "1", 255);
        }

        public Guid IdPerfilSeguridad { get; set; }
        private string descripcion;
        public string Descripcion
        {
            get
            {
                return descripcion;
            }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }

        private string password;
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (password != value)
                {
                    password = value;
                    IsModified = true;
                    SendPropertyChanged("Password");
                }
            }
        }

        private string permisos;
        public string Permisos
        {
            get
            {
                return permisos;
            }
            set
            {
                if (permisos != value)
                {
                    if (value == null || value.Length < 255)
                    {
                        permisos = HelperString.FillTextWithCharacterRight(value, "0", 255);
                    }
                    else
                    {
                        permisos = value;
                    }
                    IsModified = true;
                    SendPropertyChanged("Permisos");
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // Permissions are not considered.
                return string.IsNullOrEmpty(Descripcion) && string.IsNullOrEmpty(Password);
            }
        }

        public void Assign(PerfilSeguridad other)
        {
            IdPerfilSeguridad = other.IdPerfilSeguridad;
            Descripcion = other.Descripcion;
            Password = other.Password;
            Permisos = other.Permisos;
        }
    }
}
