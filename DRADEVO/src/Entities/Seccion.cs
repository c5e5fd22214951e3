using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Sección (mostrador) de la tienda, con la tarifa y la presentación que usa. Los setters marcan la
    /// entidad como modificada y notifican solo cuando el valor cambia.
    /// </summary>
    public class Seccion : DRADEVO.Base.EntidadSeleccionable
    {
        public int IdSeccion { get; set; }

        private string nombre;
        public string Nombre
        {
            get { return nombre; }
            set
            {
                if (nombre != value)
                {
                    nombre = value;
                    IsModified = true;
                    SendPropertyChanged("Nombre");
                }
            }
        }

        private int idTarifa;
        public int IdTarifa
        {
            get { return idTarifa; }
            set
            {
                if (idTarifa != value)
                {
                    idTarifa = value;
                    IsModified = true;
                    SendPropertyChanged("IdTarifa");
                }
            }
        }

        private int codigo;
        public int Codigo
        {
            get { return codigo; }
            set
            {
                if (codigo != value)
                {
                    codigo = value;
                    IsModified = true;
                    SendPropertyChanged("Codigo");
                }
            }
        }

        private Guid idPresentacion;
        public Guid IdPresentacion
        {
            get { return idPresentacion; }
            set
            {
                if (idPresentacion != value)
                {
                    idPresentacion = value;
                    IsModified = true;
                    SendPropertyChanged("IdPresentacion");
                }
            }
        }

        private string nombreTarifa;
        public string NombreTarifa
        {
            get { return nombreTarifa; }
            set
            {
                if (nombreTarifa != value)
                {
                    nombreTarifa = value;
                    SendPropertyChanged("NombreTarifa");
                }
            }
        }

        private string descripcionPresentacion;
        public string DescripcionPresentacion
        {
            get { return descripcionPresentacion; }
            set
            {
                if (descripcionPresentacion != value)
                {
                    descripcionPresentacion = value;
                    SendPropertyChanged("DescripcionPresentacion");
                }
            }
        }

        /// <summary>
        /// Deja la sección sin presentación propia.
        /// </summary>
        public void QuitarPresentacionSeccion()
        {
            IdPresentacion = Guid.Empty;
            DescripcionPresentacion = null;
        }

        /// <summary>
        /// La descripción de la sección es su nombre.
        /// </summary>
        public string Descripcion
        {
            get { return Nombre; }
            set { Nombre = value; }
        }

        private readonly List<Usuario> usuarios = new List<Usuario>();
        /// <summary>
        /// Vendedores de la sección, con su Posicion; la ficha de la sección los carga al editarla.
        /// </summary>
        public List<Usuario> Usuarios
        {
            get { return usuarios; }
        }

        /// <summary>
        /// Los vendedores ya se han cargado; solo entonces se guardan con la sección.
        /// </summary>
        public bool AreUsuariosLoaded { get; set; }

        public bool IsUsuarioRelacionadoConSeccion(int idUsuario)
        {
            return usuarios.Exists(u => u.IdUsuario == idUsuario);
        }

        public void AddRelacionUsuarioConSeccion(Usuario usuario)
        {
            usuarios.Add(usuario);
            IsModified = true;
        }

        /// <summary>
        /// Quita el vendedor; los que le siguen suben un puesto, para que las posiciones sigan seguidas.
        /// </summary>
        public void RemoveRelacionUsuarioConSeccion(int idUsuario)
        {
            Usuario usuario = usuarios.Find(u => u.IdUsuario == idUsuario);
            if (usuario == null)
                return;
            usuarios.Remove(usuario);
            foreach (Usuario otro in usuarios)
            {
                if (otro.Posicion > usuario.Posicion)
                    otro.Posicion--;
            }
            IsModified = true;
        }
    }
}
