/*
 * Shows a directory tree whose data context is a LocalDrives object. That object is created when
 * the control becomes visible or loads, and disposed when the control is hidden or Dispose is
 * called. Selecting a SelectableDirectory updates DirectorioSeleccionado and raises
 * OnDirectorioSeleccionado.
 */
namespace DRADEVO.Modules
{
 using System;
 using System.Windows.Controls;
 using System.IO;
 using System.Windows;

 /// <summary>
 /// Muestra un árbol con los directorios del sistema.
 /// </summary>
 public partial class RegionSelectorDirectorio : UserControl, IRegionSelectorDirectorio
 {
  public event EventHandler<DirectorioSeleccionadoEventArgs> OnDirectorioSeleccionado;
   
  public LocalDrives LocalDrives { get; private set; }
  public DirectoryInfo DirectorioSeleccionado { get; private set; }

  public RegionSelectorDirectorio()
  {
   InitializeComponent();
   this.treeDirectories.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(treeDirectories_SelectedItemChanged);

   this.SizeChanged += new SizeChangedEventHandler(RegionSelectorDirectorio_SizeChanged);

   this.Loaded += new RoutedEventHandler(RegionSelectorDirectorio_Loaded);
   this.IsVisibleChanged += RegionSelectorDirectorio_IsVisibleChanged;
   // Any other data context, including one inherited from a parent, is replaced with LocalDrives.
   this.DataContextChanged += (sender, e) => { if (e.NewValue != this.LocalDrives) this.DataContext = this.LocalDrives; };
  }

  void RegionSelectorDirectorio_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
   if ((bool)e.NewValue == true)
   {
    LocalDrives = new LocalDrives();
    this.Inicializar();
   }
   else
   {
    // When hidden, the drives are disposed but the reference stays; the next show replaces it with
    // a new instance.
    if (LocalDrives != null)
     LocalDrives.Dispose();
   }
  }

  void RegionSelectorDirectorio_Loaded(object sender, RoutedEventArgs e)
  {
   this.Inicializar();
  }

  public void Inicializar()
  {
   // Creates drives only if none exist, so an existing instance is reused.
   if (LocalDrives == null)
    LocalDrives = new LocalDrives();

   this.DataContext = LocalDrives;
  }

  public void Dispose()
  {
   if (LocalDrives != null)
   {
    try
    {
     LocalDrives.Dispose();
    }
    catch { }
    finally
    {
     // LocalDrives is cleared before DataContext, so the DataContextChanged handler compares null
     // with null and does not put the old object back.
     LocalDrives = null;
     this.DataContext = null;
    }
   }
  }

  void RegionSelectorDirectorio_SizeChanged(object sender, SizeChangedEventArgs e)
  {
   // Keeps the tree the same size as the control.
   if (e.HeightChanged)
    this.treeDirectories.Height = e.NewSize.Height;

   if (e.WidthChanged)
    this.treeDirectories.Width = e.NewSize.Width;
  }

  void treeDirectories_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
  {
   SelectableDirectory oldSelectableDirectory = e.OldValue as SelectableDirectory;
   if (oldSelectableDirectory != null)
    oldSelectableDirectory.IsSelected = false;

   // Items that are not directories leave DirectorioSeleccionado at its previous value.
   SelectableDirectory selectableDirectory = e.NewValue as SelectableDirectory;
   if (selectableDirectory != null)
   {
    this.DirectorioSeleccionado = selectableDirectory.DirectoryInfo;
    this.SendOnDirectorioSeleccionado(DirectorioSeleccionado);
   }
    
  }

  void SendOnDirectorioSeleccionado(DirectoryInfo directoryInfo)
  {
   if (OnDirectorioSeleccionado != null)
    OnDirectorioSeleccionado(this, new DirectorioSeleccionadoEventArgs(directoryInfo));
  }
 }
}
