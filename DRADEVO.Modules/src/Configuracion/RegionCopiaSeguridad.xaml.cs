/*
 * Drives a backup-or-restore panel. The user first picks a mode, then picks a directory in the
 * embedded directory selector, and then either runs a backup into that directory or restores one
 * of the backup files that the model lists from it. Inicializar must run before use, because it
 * creates the model that every action goes through. The nullable isModoBackup field and the
 * selected directory together decide, in RefreshState, which options, selector and panels are
 * visible. Closing from the title bar and a restore reported by the model both go through
 * Finalizar, which releases the model and selector and raises OnClosed with whether the database
 * was restored.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionCopiaSeguridad : UserControl, IRegionCopiaSeguridad
    {
        /// <summary>
        /// Null means no mode is chosen yet, true means backup and false means restore;
        /// RefreshState handles all three cases.
        /// </summary>
        bool? isModoBackup = null;

        //Estoy en modo Backup, o estoy en mdo Restaurar

        #region Constructor

        public RegionCopiaSeguridad()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += this.BarraTitulo_OnClose;

            this.RegionSelectorDirectorio.OnDirectorioSeleccionado += RegionSelectorDirectorio_OnDirectorioSeleccionado;

            // Keeps the view bound to Model: any other value assigned to DataContext is replaced
            // by Model. Finalizar clears Model first, so its later DataContext = null matches
            // Model and is left alone.
            DataContextChanged += (sender, e) =>
                {
                    if (DataContext != Model)
                    {
                        DataContext = Model;
                    }
                };

            // Model is still null here, so the view starts unbound until Inicializar runs.
            this.DataContext = this.Model;


            //Textos
            this.BarraTitulo.Titulo = Strings.Get("sCopiaSeguridad");

            this.opcionBackup.Content = Strings.Get("sBackup");
            this.opcionRestaurar.Content = Strings.Get("sRestaurar");

            this.btBackup.Content = Strings.Get("sBackup");
            this.btRestaurar.Content = Strings.Get("sRestaurar");

            this.tbSeleccioneArchivoRestaurar.Text = Strings.Get("sSeleccioneArchivoRestaurar");
        }

        #endregion //Constructor

        #region IRegionCopiaSeguridad Members

        public IModelCopiaSeguridad Model
        {
            get;
            private set;
        }

        public IRegionSelectorDirectorio RegionSelectorDirectorio
        {
            get { return this.regionSelectorDirectorio; }
        }

        #endregion

        public void Inicializar()
        {
            // Each call builds a new model and resets the mode to none, so reopening the region
            // starts from the mode choice with the selector and both panels hidden.
            Model = new ModelCopiaSeguridad();
            Model.OnDatabaseRestored += this.Model_OnDatabaseRestored;
            Model.RefreshBackupFiles(null);
            DataContext = Model;

            isModoBackup = null;
            RefreshState();
        }

        private void Model_OnDatabaseRestored(object sender, EventArgs e)
        {
            Finalizar(true);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            Finalizar(false);
        }

        /// <summary>
        /// Shared exit for both close paths. Exceptions from unsubscribing or disposing the
        /// selector are swallowed, and the finally block still unbinds the view and raises
        /// OnClosed, so listeners are notified even if cleanup throws.
        /// </summary>
        private void Finalizar(bool isBasedatosRestaurada)
        {
            try
            {
                if (Model != null)
                {
                    Model.OnDatabaseRestored -= Model_OnDatabaseRestored;
                    Model = null;
                }
                this.RegionSelectorDirectorio.Dispose();
            }
            catch {
                //Eat
            }
            finally
            {
                DataContext = null;
                SendOnClosed(isBasedatosRestaurada);
            }
        }

        private void RefreshState()
        {
            // Example: with isModoBackup null, both options are unselected, the directory selector
            // is collapsed, and both action panels below are collapsed as well.
            this.opcionBackup.IsSelected = isModoBackup.HasValue && isModoBackup.Value;
            this.opcionRestaurar.IsSelected = isModoBackup.HasValue && !isModoBackup.Value;

            this.regionSelectorDirectorio.Visibility = System.Windows.Visibility.Visible;
            if (!isModoBackup.HasValue)
            {
                this.regionSelectorDirectorio.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The restore file list shows only in restore mode, with a directory chosen and at
            // least one backup file in the model; a null or empty list keeps it collapsed.
            if (isModoBackup.HasValue && !isModoBackup.Value && this.RegionSelectorDirectorio.DirectorioSeleccionado != null)
            {
                if (this.Model != null && this.Model.BackupFiles != null && this.Model.BackupFiles.Count > 0)
                {
                    this.PanelFicherosBackup.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.PanelFicherosBackup.Visibility = System.Windows.Visibility.Collapsed; ;
                }
            }
            else
            {
                this.PanelFicherosBackup.Visibility = System.Windows.Visibility.Collapsed; ;
            }

            //Panel hacer backup
            if (isModoBackup.HasValue && isModoBackup.Value && this.RegionSelectorDirectorio.DirectorioSeleccionado != null)
            {
                this.PanelHacerCopiaSeguridad.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.PanelHacerCopiaSeguridad.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The folder name shown beside the backup prompt stays empty until a directory is
            // chosen.
            string titulo = "";
            if (this.RegionSelectorDirectorio.DirectorioSeleccionado != null)
            {
                titulo = this.RegionSelectorDirectorio.DirectorioSeleccionado.Name;
            }
            this.tbHacerCopiaSeguridad.Text = Strings.Get("sHacerCopiaSeguridadEn"); 
            this.tbNombreDirectorio.Text = titulo;
        }

        #region Eventos

        private void Opcion_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any sender other than opcionBackup selects restore mode.
            this.isModoBackup = sender == this.opcionBackup;
            this.RefreshState();
        }

        private void RegionSelectorDirectorio_OnDirectorioSeleccionado(object sender, DirectorioSeleccionadoEventArgs e)
        {
            // The file list is refreshed from the chosen directory's full path before
            // RefreshState, so the restore panel's visibility reflects the new file count;
            // RefreshState itself reads the directory from the selector, not from these event
            // arguments.
            if (this.Model != null && e.DirectoryInfo != null && e.DirectoryInfo.FullName != null)
            {
                this.Model.RefreshBackupFiles(e.DirectoryInfo.FullName);
            }

            this.RefreshState();
        }

        private void btRetrocederScrollFicheros_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.listBoxFicherosCopiaSeguridad.ScrollArriba();
        }

        private void btAvanzarScrollFicheros_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.listBoxFicherosCopiaSeguridad.ScrollAbajo();
        }

        private void btBackup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Needs both an initialized model and a chosen directory; otherwise the click does
            // nothing.
            if (this.Model != null && this.RegionSelectorDirectorio.DirectorioSeleccionado!=null)
            {
                this.Model.DoBackup(this.RegionSelectorDirectorio.DirectorioSeleccionado.FullName);
            }
        }

        private void btRestaurar_Click(object sedner, System.Windows.RoutedEventArgs e)
        {
            // Only a selected item of type Fichero starts a restore; the region is closed with a
            // true flag only when the model raises OnDatabaseRestored.
            Fichero fichero=this.listBoxFicherosCopiaSeguridad.SelectedItem as Fichero;
            if (fichero != null)
            {
                this.Model.Restore(fichero.FullName);
            }
            
        }
        #endregion //Eventos

        #region Cerrada

        public event EventHandler<ClosedEventArgs> OnClosed;

        /// <summary>
        /// Passes the restored flag to the owner; nothing is raised if no handler is attached.
        /// </summary>
        private void SendOnClosed(bool isBasedatosRestaurada)
        {
            if (OnClosed != null)
            {
                OnClosed(this, new ClosedEventArgs(isBasedatosRestaurada));
            }
        }

        #endregion

    }
}
