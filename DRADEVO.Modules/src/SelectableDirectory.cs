using System;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Directorio (o unidad) seleccionable por su nombre
    /// </summary>
    public class SelectableDirectory : NotifyPropertyClass
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">Ruta del directorio</param>
        public SelectableDirectory(string path)
            : this(new DirectoryInfo(path))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="directoryInfo">Información del directorio</param>
        public SelectableDirectory(DirectoryInfo directoryInfo)
        {
            // Only the DriveInfo constructor sets IsDrive; an instance built from a path or a
            // DirectoryInfo is never marked as a drive, even for a root.
            DirectoryInfo = directoryInfo;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="driveInfo">Información de la unidad</param>
        public SelectableDirectory(DriveInfo driveInfo)
        {
            // A drive is kept as its root directory and marked so that Name can trim the trailing
            // separator.
            DirectoryInfo = driveInfo.RootDirectory;
            IsDrive = true;
        }


        /// <summary>
        /// Directorio de este elemento
        /// </summary>
        public DirectoryInfo DirectoryInfo
        {
            get;
            private set;
        }

        private Collection<SelectableDirectory> directories;
        private ReadOnlyCollection<SelectableDirectory> directoriesCache;

        /// <summary>
        /// subdirectorios
        /// </summary>
        public ReadOnlyCollection<SelectableDirectory> SubDirectories
        {
            get
            {
                // Evitamos la inicialización de la lista cuando no sea necesaria
                if (directories == null)
                {
                    // The child list is built once, on first access, and is never refreshed;
                    // folders created or deleted later are not shown.
                    directories = new Collection<SelectableDirectory>();

                    // Los directorios pueden no recorrerse por falta de permisos o porque no exista ningún directorio
                    try
                    {
                        // Inicializamos los subdirectorios
                        foreach (DirectoryInfo info in DirectoryInfo.GetDirectories())
                        {
                            // Children are built through the DirectoryInfo constructor, so they
                            // are never drives.
                            SelectableDirectory directory = new SelectableDirectory(info);

                            // Nos suscribimos para actualizar las selecciones de los subdirectorios.
                            directory.PropertyChanged += new PropertyChangedEventHandler(Directory_PropertyChanged);
                            // If an error stops the loop partway, the children already added stay,
                            // and the list is not built again.
                            directories.Add(directory);
                        }
                    }
                    catch { }
                }

                // Para evitar que se puedan modificar los directorios añadimos la caché de sólo lectura.
                // Lo regeneramos cuanto sea necesario.
                if (directoriesCache == null)
                {
                    // The read-only wrapper is a view over the same collection, not a copy.
                    directoriesCache = new ReadOnlyCollection<SelectableDirectory>(directories);
                }
                return directoriesCache; 
            }
        }

        /// <summary>
        /// Nombre del directorio
        /// </summary>
        public string Name
        {
            get
            {
                // For example, a drive root named "C:\" shows as "C:"; other names are used as
                // they are.
                return IsDrive
                    ? (DirectoryInfo.Name.EndsWith("\\") ? DirectoryInfo.Name.Substring(0, DirectoryInfo.Name.Length - 1) : DirectoryInfo.Name)
                    : DirectoryInfo.Name;
            }
        }

        /// <summary>
        /// Path del directorio
        /// </summary>
        public string Path
        {
            get
            {
                return DirectoryInfo.FullName;
            }
        }

        private bool isSelected;

        /// <summary>
        /// Si este directorio está seleccionado
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    SendPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// int.MinValue means "not computed"; the two caches are always set and cleared together.
        /// </summary>
        private int subCountCache = int.MinValue;
        private int subSelectionCountCache = int.MinValue;

        /// <summary>
        /// Estado de selección de los subdirectorios
        /// </summary>
        public ChildSelection ChildSelection
        {
            get
            {
                int subCount;
                int subSelectionCount;

                // The cache is cleared when the IsSelected or ChildSelection of a direct child
                // changes, so a change deeper down also invalidates it.
                if (subCountCache != int.MinValue && subSelectionCountCache != int.MinValue)
                {
                    subCount = subCountCache;
                    subSelectionCount = subSelectionCountCache;
                }
                else
                {
                    GetChildSelectionCount(out subCount, out subSelectionCount);
                    subSelectionCountCache = subSelectionCount;
                    subCountCache = subCount;
                }

                // No children, or no selected descendants, gives None.
                if (subSelectionCount == 0)
                {
                    return ChildSelection.None;
                }

                // All is returned only when every descendant at every depth is selected.
                if (subCount == subSelectionCount)
                {
                    return ChildSelection.All;
                }

                return ChildSelection.Some;

            }
        }

        /// <summary>
        /// Si esta es una unidad
        /// </summary>
        public bool IsDrive
        {
            get;
            private set;
        }


        /// <summary>
        /// Evento que escucha si cambia alguno de los subdirectorios
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Directory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsSelected":
                case "ChildSelection":
                    // Clears the cached counts and notifies, so bindings read ChildSelection again
                    // and recompute it.
                    subSelectionCountCache = int.MinValue;
                    subCountCache = int.MinValue;
                    SendPropertyChanged("ChildSelection");
                    break;
            }
        }

        /// <summary>
        /// Obtienes las selecciones de los subdirectorios
        /// </summary>
        /// <param name="childCount">cuenta de subdirectorios</param>
        /// <param name="selectionCount">cuenta de subdirectorios seleccionados</param>
        private void GetChildSelectionCount(out int childCount, out int selectionCount)
        {
            childCount = 0;
            selectionCount = 0;

            // Counts only children already loaded through SubDirectories; a folder never expanded
            // counts as having no children, so selections below it are not seen.
            if (directories != null)
            {
                foreach (SelectableDirectory directory in directories)
                {
                    // Contabilizamos el hijo
                    childCount++;

                    // Si ese hijo está seleccionado, contabilizamos
                    if (directory.IsSelected)
                    {
                        selectionCount++;
                    }

                    // Calculamos de forma recursiva las selecciones de los subdirectorios de cada subdirectorio.
                    int recursiveChildCount = 0;
                    int recursiveSelectionCount = 0;
                    // Each descendant is counted once at its own level, so both totals cover the
                    // whole loaded subtree, for example 2 children with 3 grandchildren gives
                    // childCount 5.
                    directory.GetChildSelectionCount(out recursiveChildCount, out recursiveSelectionCount);
                    childCount += recursiveChildCount;
                    selectionCount += recursiveSelectionCount;
                }
            }
            else
            {
                childCount = 0;
                selectionCount = 0;
            }
        }
    }
}
