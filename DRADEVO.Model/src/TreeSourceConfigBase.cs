using System;
using System.Collections.Generic;
using System.Linq;

using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Links a tree of ItemConfiguracion nodes to a permissions string through PermisosParser.
    /// Subclasses must set root in their constructor before any method here is used.
    /// </summary>
    public class TreeSourceConfigBase : NotifyPropertyClass, ITreeSource
    {
        protected ItemConfiguracion root = null;

        protected bool isModified = false;

        #region 2.1 - Gestión permisos

        public void InitializePermisos()
        {
            //ID del servicio de datos desde el factory de container
            IPermisosService ds = Container.Instance.Get<IPermisosService>();

            //Llamada genérica a la función para evitar código repetido
            InitializePermisos(ds.GetCadenaPermisos());
        }

        //Función genérica de actualización de permisos mediante función recursiva
        public virtual void InitializePermisos(string permisos)
        {
            PermisosParser parser = new PermisosParser(permisos);

            //Establecemos permiso en el root
            root.IsEnabled = parser.GetPermiso(root.Id);

            //Llamamos a la función que se recorrerá los hijos y establecerá los permisos
            //en base a la cadena pasada como parámetro
            InitializePermisosChildren(root, parser);
        }

        private void InitializePermisosChildren(ItemConfiguracion parent, PermisosParser parser)
        {
            foreach (ItemConfiguracion item in parent.Children)
            {
                item.IsEnabled = parser.GetPermiso(item.Id);

                //Recursión en los hijos de hijos...
                InitializePermisosChildren(item, parser);
            }
        }

        /// <summary>
        /// The opposite of InitializePermisos: writes each node's IsEnabled into the given string
        /// and returns the result. Ids not in the tree are left for the parser to handle.
        /// </summary>
        public virtual string UpdatePermisos(string permisos)
        {
            PermisosParser parser = new PermisosParser(permisos);

            //Establecemos permiso en el Root
            parser.SetPermiso(root.Id, root.IsEnabled);

            //Llamamos a la función que se recorrerá los hijos y establecerá los permisos
            //en base a los datos en memoria de la jerarquía de ItemConfiguracion
            UpdatePermisosChildren(root, parser);

            //devolvemos la cadena resultante modificada con los nuevos permisos
            return parser.Permisos;
        }
        private void UpdatePermisosChildren(ItemConfiguracion parent, PermisosParser parser)
        {
            foreach (ItemConfiguracion item in parent.Children)
            {
                parser.SetPermiso(item.Id, item.IsEnabled);

                //Recursión en los hijos de hijos...
                UpdatePermisosChildren(item, parser);
            }
        }

        /// <summary>
        /// Flips one node only; its children are not changed and IsModified is set.
        /// </summary>
        public void ChangeEnabled(ItemConfiguracion item)
        {
            item.IsEnabled = !item.IsEnabled;

            IsModified = true;
        }

        public bool IsModified
        {
            get { return isModified; }
            set
            {
                if (isModified != value)
                {
                    isModified = value;
                    SendPropertyChanged("IsModified");
                }
            }
        }

        #endregion

        /// <summary>
        /// Depth-first search by id that returns the first match, or null if no node has that id.
        /// </summary>
        protected ItemConfiguracion GetItemById(int id)
        {
            if (root.Id == id)
                return root;
            else
                return GetItemInChildren(root, id);
        }

        private ItemConfiguracion GetItemInChildren(ItemConfiguracion parent, int id)
        {            
            foreach(ItemConfiguracion item in parent.Children)
            {
                if (item.Id == id)
                    return item;
                else
                {
                    ItemConfiguracion parentItem = GetItemInChildren(item, id);
                    if (parentItem != null)
                        return parentItem;
                }
            }

            return null;
        }


        #region ITreeSource (Para monstrar las opciones en el arbol Hitech)

        public virtual List<Object> GetRootLevel()
        {
            return new List<Object> { root };
        }

        /// <summary>
        /// Returns null, not an empty list, for a leaf. The node passed in must be an
        /// ItemConfiguracion.
        /// </summary>
        public List<Object> GetNextLevel(Object currentNode)
        {
            ItemConfiguracion config = currentNode as ItemConfiguracion;

            if (config.Children != null && config.Children.Count > 0)
                return config.Children.Cast<Object>().ToList();

            return null;
        }
        #endregion

    }
}
