/*
 * Customer entity in which each data property keeps a private field. Only when the new value
 * differs does a setter set IsModified and call SendPropertyChanged with the property's name.
 * IsEmpty is not stored; it is computed on each read from the contact fields.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class Cliente: Entidad
    {
        #region Miembros de la entidad

        private string nombre;
        private string nif;
        private string direccion;
        private string codigoPostal;
        private string poblacion;
        private string provincia;
        private string telefono;
        private string email;
        private string codigo;
        private bool isEditable;
        
        #endregion

        #region Propiedades de la entidad

        /// <summary>
        /// Plain auto-property: setting the id neither calls SendPropertyChanged nor sets
        /// IsModified.
        /// </summary>
        public int IdCliente { get; set; }

        public string Nombre
        {
            get { return nombre; }
            // The != test is ordinal string equality, so a change of case alone counts as a
            // change. Assigning the current value again does nothing.
            set { if (nombre != value) { nombre = value; IsModified = true; SendPropertyChanged("Nombre"); } }
        }

        public string Codigo
        {
            get { return codigo; }
            set { if (codigo != value) { codigo = value; IsModified = true; SendPropertyChanged("Codigo"); } }
        }

        public string NIF
        {
            get { return nif; }
            set { if (nif != value) { nif = value; IsModified = true; SendPropertyChanged("NIF"); } }
        }

        public string Direccion
        {
            get { return direccion; }
            set { if (direccion != value) { direccion = value; IsModified = true; SendPropertyChanged("Direccion"); } }
        }

        public string CodigoPostal
        {
            get { return codigoPostal; }
            set { if (codigoPostal != value) { codigoPostal = value; IsModified = true; SendPropertyChanged("CodigoPostal"); } }
        }

        public string Poblacion
        {
            get { return poblacion; }
            set { if (poblacion != value) { poblacion = value; IsModified = true; SendPropertyChanged("Poblacion"); } }
        }

        public string Provincia
        {
            get { return provincia; }
            set { if (provincia != value) { provincia = value; IsModified = true; SendPropertyChanged("Provincia"); } }
        }

        public string Telefono
        {
            get { return telefono; }
            set { if (telefono != value) { telefono = value; IsModified = true; SendPropertyChanged("Telefono"); } }
        }

        public string Email
        {
            get { return email; }
            set { if (email != value) { email = value; IsModified = true; SendPropertyChanged("Email"); } }
        }
        
        /// <summary>
        /// Calls SendPropertyChanged on change but never sets IsModified, so toggling it does not
        /// mark the customer as changed.
        /// </summary>
        public bool IsEditable
        {
            get { return isEditable; }
            set { if (isEditable != value) { isEditable = value; SendPropertyChanged("IsEditable"); } }
        }

        /// <summary>
        /// Null and empty count alike. Codigo is not checked, so a customer with only a code still
        /// reports empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool ret = (String.IsNullOrEmpty(nombre) && String.IsNullOrEmpty(nif) && String.IsNullOrEmpty(direccion) &&
                    String.IsNullOrEmpty(codigoPostal) && String.IsNullOrEmpty(poblacion) && String.IsNullOrEmpty(provincia)
                     && String.IsNullOrEmpty(telefono) && String.IsNullOrEmpty(email));
                return ret;
            }
        }
        #endregion
    }
}
