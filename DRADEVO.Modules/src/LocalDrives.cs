/*
 * Keeps an observable list of local drives in step with drive connections. The constructor
 * subscribes to a DriveConnectionManager, then fills the list with each drive that reports
 * IsReady. Each connection event builds a root path from the drive letter. It either appends a new
 * entry or removes the first entry whose full path matches. Dispose unsubscribes from and disposes
 * the manager and drops the list, after which events are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public class LocalDrives : NotifyPropertyClass
    {
        public LocalDrives()
            : base()
        {
            DriveConnectionManager = new DriveConnectionManager();
            DriveConnectionManager.DriveConnectionChanged += new EventHandler<DriveConnectionChangedEventArgs>(DriveConnectionManager_DriveConnectionChanged);

            Drives = new ObservableCollection<SelectableDirectory>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives whose IsReady is false at construction are left out of the starting list.
                if (drive.IsReady)
                    Drives.Add(new SelectableDirectory(drive));
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (DriveConnectionManager != null)
            {
                // Errors from unsubscribing or disposing are swallowed, and the finally block
                // still clears the property.
                try
                {
                    DriveConnectionManager.DriveConnectionChanged -= DriveConnectionManager_DriveConnectionChanged;
                    DriveConnectionManager.Dispose();
                }
                catch { }
                finally
                {
                    DriveConnectionManager = null;
                }
            }
            Drives = null;
        }

        #endregion IDisposable Members

        #region Atributos

        public ObservableCollection<SelectableDirectory> Drives { get; private set; }

        public DriveConnectionManager DriveConnectionManager { get; private set; }

        #endregion Atributos

        #region Gestión de eventos

        void DriveConnectionManager_DriveConnectionChanged(object sender, DriveConnectionChangedEventArgs e)
        {
            // After Dispose the list is null, so late events stop here.
            if (Drives == null)
                return;

            // For e.Unidad "E", this builds the root "E:\", whose DirectoryInfo full name is
            // compared against the listed entries.
            DriveInfo drive = new DriveInfo(string.Format(@"{0}:\", e.Unidad));
            SelectableDirectory selectableDrive = new SelectableDirectory(drive);

            //Si se ha desconectado un dispositivo lo siguiente es eliminarlo del listado
            if (!e.IsConnected)
            {
                foreach (SelectableDirectory directorio in Drives)
                {
                    if (directorio.DirectoryInfo.FullName.Equals(selectableDrive.DirectoryInfo.FullName))
                    {
                        // Removing inside the foreach works only because the method returns right
                        // after; going on with the loop would throw once the collection has
                        // changed.
                        Drives.Remove(directorio);
                        if (directorio.IsSelected)
                        {
                            directorio.IsSelected = false;
                        }
                        return;
                    }
                }
            }
            else
            {
                // No check for an existing entry is made, so the drive is appended even if the
                // same root is already listed.
                Drives.Add(selectableDrive);
            }
        }

        #endregion Gestión de eventos
    }
}
