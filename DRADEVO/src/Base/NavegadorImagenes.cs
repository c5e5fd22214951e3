/*
 * Drives an image-browsing panel by keeping observable lists of drives, of the current folder's
 * subfolders and of breadcrumb entries, while a VirtualSourceImagenes reads the images of
 * whichever folder is current. Inicializar must run first: it subscribes to drive changes, fills
 * the drive list, creates the image source with the preview size and opens the user's Pictures
 * folder. CargarUnidad and CargarInformacionDirectorio then move between folders, and each load
 * clears and refills Directorios and Historial. When the selected drive is disconnected, the view
 * falls back to Pictures. Dispose releases the image source and the drive watcher, and it sets the
 * lists to null.
 */
namespace DRADEVO.Base
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Collections.ObjectModel;
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Threading;
	

	public class NavegadorImagenes : NotifyPropertyClass, INavegadorImagenes
	{
		private VirtualSourceImagenes virtualSourceImagenes;
		private string currentDirectorio;
		private Fichero unidadSelected;
		/// <summary>
		/// Set in a finally block, so a first call that throws still blocks every later call from
		/// subscribing or loading again.
		/// </summary>
		private bool isInicializado;

		private ObservableCollection<Fichero> unidades;
		private ObservableCollection<Fichero> directorios;
		private ObservableCollection<Fichero> historial;

		public NavegadorImagenes()	
		{
			Unidades = new ObservableCollection<Fichero>();
			Directorios = new ObservableCollection<Fichero>();
			Historial = new ObservableCollection<Fichero>();
            DriveConnectionManager = new DriveConnectionManager();            
		}

        /// <summary>
        /// Teardown exceptions are swallowed. Afterwards Unidades, Directorios and Historial return
        /// null.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Unidades = null;
                Directorios = null;
                Historial = null;
                if (virtualSourceImagenes != null)
                {
                    virtualSourceImagenes.Dispose();
                }
                if (DriveConnectionManager != null)
                {
                    // A new delegate still unsubscribes the handler, because delegate equality
                    // compares the target and the method.
                    DriveConnectionManager.DriveConnectionChanged -= new EventHandler<DriveConnectionChangedEventArgs>(driveConnectionNotifier_DriveConnectionChanged);
                    DriveConnectionManager.Dispose();
                    DriveConnectionManager = null;
                }
            }            
            catch
            {}
        }

		public VirtualSourceImagenes VirtualSourceImagenes
		{
			get
			{
				return virtualSourceImagenes;
			}
			private set
			{
				if (virtualSourceImagenes != value)
				{
					virtualSourceImagenes = value;
					SendPropertyChanged("VirtualSourceImagenes");
				}
			}
		}

        public DriveConnectionManager DriveConnectionManager { get; private set; }

		public string CurrentDirectorio
		{
			get
			{
				return currentDirectorio;
			}
			private set
			{
				if (currentDirectorio != value)
				{
					currentDirectorio = value;
					SendPropertyChanged("CurrentDirectorio");
				}
			}
		}

		public Fichero UnidadSelected
		{
			get
			{
				return unidadSelected;
			}
			private set
			{
				if (unidadSelected != value)
				{
					unidadSelected = value;
					SendPropertyChanged("UnidadSelected");
				}
			}
		}

		public ObservableCollection<Fichero> Unidades
		{
			get
			{
				return unidades;
			}
			private set
			{
				if (unidades != value)
				{
					unidades = value;
					SendPropertyChanged("Unidades");
				}
			}
		}

		public ObservableCollection<Fichero> Directorios
		{
			get
			{
				return directorios;
			}
			private set
			{
				if (directorios != value)
				{
					directorios = value;
					SendPropertyChanged("Directorios");
				}
			}
		}

		public ObservableCollection<Fichero> Historial
		{
			get
			{
				return historial;
			}
			private set
			{
				if (historial != value)
				{
					historial = value;
					SendPropertyChanged("Historial");
				}
			}
		}

		public void Inicializar(Size sizePreview)
		{
			try
			{
				if (!isInicializado)
				{
                    DriveConnectionManager.DriveConnectionChanged += new EventHandler<DriveConnectionChangedEventArgs>(driveConnectionNotifier_DriveConnectionChanged);
					CargarUnidades();
					// Must come before CargarInformacionDirectorio, which calls
					// LeerImagenesDirectorio on this instance.
					VirtualSourceImagenes = new VirtualSourceImagenes(sizePreview);
					Fichero myPictures = GetMyPicturesFolder();
					UnidadSelected = myPictures;
					CargarInformacionDirectorio(myPictures.Directorio);
				}
			}
			finally
			{
				isInicializado = true;
			}
		}

		public void PausarPreviews()
		{
			if (VirtualSourceImagenes != null &&
				VirtualSourceImagenes.GeneradorPreviews != null)
			{
				VirtualSourceImagenes.GeneradorPreviews.PausarPreviews();
			}
		}

		public void ReiniciarPreviews()
		{
			if (VirtualSourceImagenes != null &&
				VirtualSourceImagenes.GeneradorPreviews != null)
			{
				VirtualSourceImagenes.GeneradorPreviews.ReiniciarPreviews();
			}
		}

		/// <summary>
		/// The Pictures folder always comes first. Only drives that report ready and are CD, fixed
		/// or removable follow, so network drives and empty card readers are left out.
		/// </summary>
		private void CargarUnidades()
		{
			Unidades.Clear();
			Unidades.Add(GetMyPicturesFolder());
			foreach(DriveInfo driveInfo in System.IO.DriveInfo.GetDrives())
			{
				if (driveInfo.IsReady)
				{
					switch(driveInfo.DriveType)
					{
						case DriveType.CDRom:
							Unidades.Add(new Fichero(driveInfo.Name, driveInfo.RootDirectory.FullName, TipoFichero.CDRom));
							break;
						case DriveType.Fixed:
							Unidades.Add(new Fichero(driveInfo.Name, driveInfo.RootDirectory.FullName, TipoFichero.DiscoFijo));
							break;
						case DriveType.Removable:
							Unidades.Add(new Fichero(driveInfo.Name, driveInfo.RootDirectory.FullName, TipoFichero.Extraible));
							break;
					}
				}
			}
		}

		private Fichero GetMyPicturesFolder()
		{
			Environment.SpecialFolder special = Environment.SpecialFolder.MyPictures;
			Fichero unidadMyPictures = new Fichero(Path.GetFileName(Environment.GetFolderPath(special)), Environment.GetFolderPath(special), TipoFichero.MisImagenes);
			return unidadMyPictures;
		}

		public void CargarUnidad(Fichero unidad)
		{
			if (unidad == null)
			{
				return;
			}
			UnidadSelected = unidad;
			CargarInformacionDirectorio(unidad.Directorio);
		}

        void driveConnectionNotifier_DriveConnectionChanged(object sender, DriveConnectionChangedEventArgs e)
        {
            CargarUnidades();
            // The drive letter is matched case-insensitively against the first character of the
            // selected entry's path, e.g. 'e' matches "E:\". The Pictures entry counts too if it
            // sits on the removed drive.
            if (!e.IsConnected && UnidadSelected != null && char.ToLower(e.Unidad) == char.ToLower(UnidadSelected.Directorio[0]))
            {
                Fichero myPictures = GetMyPicturesFolder();
                UnidadSelected = myPictures;
                CargarInformacionDirectorio(myPictures.Directorio);
            }
        }

		/// <summary>
		/// Returns at once for null, empty or the folder already shown, so reselecting it does not
		/// reload. Any failure is swallowed, and by then CurrentDirectorio already names the new
		/// folder.
		/// </summary>
		public void CargarInformacionDirectorio(string directorio)
		{
			if (string.IsNullOrEmpty(directorio) ||
				directorio.Equals(CurrentDirectorio))
			{
				return;
			}
			try
			{                
				CurrentDirectorio = directorio;                
                VirtualSourceImagenes.LeerImagenesDirectorio(CurrentDirectorio, true);
                                
				Directorios.Clear();
				DirectoryInfo directorioInfo = new DirectoryInfo(directorio);
				Fichero directorioInfoAnterior = GetDirectorioAnterior(directorioInfo);
				if (directorioInfoAnterior != null)
				{
					Directorios.Add(directorioInfoAnterior);
				}
				List<DirectoryInfo> directoryInfo = null;
				// If listing fails, for instance because access is denied, only the parent entry
				// is shown.
				try
				{
					directoryInfo = (from info in directorioInfo.GetDirectories().Cast<DirectoryInfo>()
									 orderby info.FullName
									 select info).ToList();
				}
				catch
				{}
				if (directoryInfo != null)
				{
                    Fichero fichero;
					foreach(DirectoryInfo directory in directoryInfo)
					{
                        // Directorio gets the containing folder and FullName gets the subfolder
                        // itself.
                        fichero = new Fichero(directory.Name, directory.Parent.FullName, TipoFichero.Directorio);
                        fichero.FullName = directory.FullName;
						Directorios.Add(fichero);
					}
				}
				RefreshHistorial();
			}
			catch
			{}
		}

		/// <summary>
		/// For C:\a\b this returns a (Directorio C:\). For C:\a it takes the second branch and
		/// returns the root C:\. For C:\ it returns null, so no "up" entry is added.
		/// </summary>
		private Fichero GetDirectorioAnterior(DirectoryInfo directorioRaiz)
		{
			Fichero info = null;
			if (directorioRaiz.Parent != null && directorioRaiz.Parent.Parent != null)
			{
				DirectoryInfo directory = directorioRaiz.Parent;
				info = new Fichero(directory.Name, directory.Parent.FullName, TipoFichero.DirectorioAnterior);
				info.FullName = directory.FullName;
			}
			else if (directorioRaiz.Parent != null)
			{
				info = new Fichero(directorioRaiz.Root.Name, directorioRaiz.Root.FullName, TipoFichero.DirectorioAnterior);
				info.FullName = directorioRaiz.Root.FullName;
			}
			return info;
		}

		/// <summary>
		/// Splitting "C:\Fotos\Viaje" gives ["C:","Fotos","Viaje"]. The loop starts at 1, so the
		/// drive is skipped, and it adds Fotos with "C:\Fotos\" and Viaje with "C:\Fotos\Viaje\".
		/// Here Directorio is the entry's own path with a trailing backslash, and segments emptied
		/// by a trailing slash are skipped.
		/// </summary>
		private void RefreshHistorial()
		{
			Historial.Clear();
			string[] historial = null;
			if (!string.IsNullOrEmpty(CurrentDirectorio))
			{
				historial = CurrentDirectorio.Split(new char[1] { '\\' });
			}
			if (historial != null)
			{
				for(int i = 1; i < historial.Length; i++)
				{
					if (!string.IsNullOrEmpty(historial[i]))
					{
						string directorio = "";
						for(int j = 0;j <= i; j++)
						{
							directorio = directorio + historial[j] + "\\";
						}
						Historial.Add(new Fichero(historial[i], directorio, TipoFichero.Directorio));
					}
				}
			}
		}
	}

}
