/*
 * Node of the configuration tree, each with a numeric Id, a title, a value, an enabled flag and an
 * optional icon. The icon is looked up by key in the application's resources. Parent and Children
 * link the nodes, and ParentNode exposes Parent through the ITreeNode interface. Changes to
 * IsEnabled raise a property-change notification so bound controls update.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class ItemConfiguracion
        : NotifyPropertyClass, ITreeNode
    {
        private bool isEnabled;
        public ItemConfiguracion(int id, string titulo, string value, bool isEnabled)
        {
            Id = id;
            Titulo = titulo;
            Value = value;
            IsEnabled = isEnabled;
        }

        public ItemConfiguracion(int id, string titulo, string value, string imagen, bool isEnabled)
        {
            Id = id;
            Titulo = titulo;
            Value = value;
            IsEnabled = isEnabled;
            // The resource is cast to BitmapImage, so a resource of any other type throws
            // InvalidCastException here.
            Imagen = (BitmapImage)Application.Current.Resources[imagen];
        }
        public int Id { get; set; }
        public string Titulo { get; set; }
        public string Value { get; set; }
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                // Notification is raised only on a real change, so setting the same value causes
                // no rebinding.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    SendPropertyChanged("IsEnabled");
                }
            }
        }
        public BitmapImage Imagen { get; set; }

        public ItemConfiguracion Parent { get; set; }
        private List<ItemConfiguracion> children;
        /// <summary>
        /// Created on first access, so callers can add to it without a null check. Adding a child
        /// does not set that child's Parent.
        /// </summary>
        public List<ItemConfiguracion> Children
        {
            get 
            {
                if (children == null)
                {
                    children = new List<ItemConfiguracion>();
                }
                return children;
            }
        }


        public ITreeNode ParentNode
        {
            get
            {
                return Parent;
            }
            set
            {
                // A node that is not an ItemConfiguracion sets Parent to null.
                Parent = value as ItemConfiguracion;
            }
        }
    }
}
