/*
 * Builds thumbnail previews for a list of image files on background workers and hands each result
 * back to the UI thread through the dispatcher captured at construction. GenerarPreviews stamps
 * every file with a new generation Guid, pushes the files onto a shared stack and starts workers.
 * Each worker pops one file, loads and shrinks it, stores the preview in a shared dictionary and
 * posts the assignment of FicheroImagen.Imagen to the dispatcher. When a worker ends, its
 * completion handler starts a replacement while files remain, so the stack drains one file per
 * worker run. PausarPreviews and ReiniciarPreviews stop and restart that chain without clearing
 * the stack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    public class GeneradorPreviews
    {
        #region Constantes
        /// <summary>
        /// The result callbacks and the re-push callback at the end of worker_DoWork are posted at
        /// this same priority, so the dispatcher runs them in posting order and a file's result is
        /// set before its re-push check runs.
        /// </summary>
        private const DispatcherPriority DISPATCHER_PRIORITY = DispatcherPriority.ContextIdle;
        #endregion

        #region Atributos
        /// <summary>
        /// Generation token: a worker only publishes a result while the file's
        /// IdThreadGeneracionPreview still equals this value, so work left over from an earlier
        /// GenerarPreviews call is dropped.
        /// </summary>
        private Guid currentId;
        private int MAX_THREADS;
        private Stack<FicheroImagen> pilaFicheros;
        private Dictionary<FicheroImagen, BitmapImage> previews;
        private Dispatcher dispatcher;

        /// <summary>
        /// Free worker slots: decremented at the start of each DoWork and incremented in the
        /// completion handler; it caps how many workers a start call may create.
        /// </summary>
        private int numeroThreadsDisponibles;
        private bool isGeneracionPreviewsPausada;
        #endregion

        #region Contructor
        public GeneradorPreviews(int maxThreads)
        {
            this.MAX_THREADS = maxThreads;
            this.numeroThreadsDisponibles = maxThreads;
            this.currentId = Guid.Empty;
            this.pilaFicheros = new Stack<FicheroImagen>();
            this.previews = new Dictionary<FicheroImagen, BitmapImage>();
            // Dispatcher of the constructing thread; every change that workers make to
            // FicheroImagen properties is posted through it, so those changes run on the thread
            // that created this object.
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }
        #endregion

        #region Métodos

        public void GenerarPreviews(List<FicheroImagen> ficheros)
        {
            this.isGeneracionPreviewsPausada = false;
            // A fresh Guid makes every file still carrying the previous Guid fail the generation
            // checks, both in worker_DoWork and in callbacks already queued.
            this.currentId = Guid.NewGuid();
            lock (this.previews) this.previews.Clear();
            lock (this.pilaFicheros) this.pilaFicheros.Clear();
            for (int i = ficheros.Count - 1; i >= 0; i--) //Apilo en orden inverso para sacar primero los ficheros anteriores
            {
                ficheros[i].IdThreadGeneracionPreview = this.currentId;
                // Files that already have an image are not marked as loading; a worker that pops
                // one returns at once without reloading it.
                ficheros[i].IsLoadingPreview = ficheros[i].Imagen == null;
                lock (this.pilaFicheros) this.pilaFicheros.Push(ficheros[i]);
            }

            // Example: MAX_THREADS 4, 10 files and 2 free slots give 2 workers; an empty list
            // gives 0 workers, so nothing runs.
            int numberBackgroundWorkers = Math.Min(Math.Min(this.MAX_THREADS, ficheros.Count), this.numeroThreadsDisponibles);
            for (int i = 0; i < numberBackgroundWorkers; i++)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                worker.RunWorkerAsync();
            }

        }

		/// <summary>
		/// Runs on a worker thread and handles exactly one file; the rest of the stack is processed
		/// by the replacement workers that worker_RunWorkerCompleted starts.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			this.numeroThreadsDisponibles--;
			(sender as BackgroundWorker).DoWork -= new DoWorkEventHandler(worker_DoWork);
			FicheroImagen fichero;
			lock (this.pilaFicheros)
			{
				// Returning here still raises RunWorkerCompleted, which gives the slot back.
				if (this.pilaFicheros.Count == 0) return;
				fichero = this.pilaFicheros.Pop();
			}
			if (!fichero.IsLoadingPreview)
            {
                return;
            }
			try
			{
				// All conditions are checked again because the generation may have changed or a
				// pause may have been set since the file was pushed; if any fails nothing is
				// loaded and the file keeps IsLoadingPreview, so the final callback pushes it back
				// while it belongs to the current generation.
				if (fichero.Imagen == null && fichero.IdThreadGeneracionPreview == this.currentId && File.Exists(fichero.FullName) && !this.isGeneracionPreviewsPausada)
				{
					BitmapImage bi = HelperImagen.GetBitmapImageFromPath(fichero.FullName);
					if (bi == null)
					{
						// Load failure: the loading flag is cleared on the UI thread before the
						// re-push check runs, so the file is not retried and stays without an
						// image.
						dispatcher.BeginInvoke(DISPATCHER_PRIORITY, new ThreadStart(
							delegate
							{
								//Notificar a la imagen que no se ha podido cargar
								fichero.IsLoadingPreview = false; //Quito el indicador de cargando
							}
							));
					}
					else
					{
						// Checked again after the load, since loading can last long enough for a
						// new generation or a pause to begin.
						if(fichero.IdThreadGeneracionPreview == this.currentId && !this.isGeneracionPreviewsPausada)
                        {
                            // The preview uses the file's own SizePreview and is kept in the
                            // dictionary, not set on the file here; file properties are only
                            // changed from the dispatcher thread.
                            BitmapImage preview = HelperImagen.CreatePreviewImage(bi, fichero.SizePreview);

                            lock (this.previews)
                            {
                                // A pushed-back file can be processed again, so an existing entry
                                // is overwritten; adding the same key twice would throw.
                                if (!this.previews.ContainsKey(fichero))
                                    this.previews.Add(fichero, preview);
                                else
                                    this.previews[fichero] = preview;
                            }
                        }                        
                    }
				}
			}
			catch
			{
				// Any exception while loading or shrinking leaves the file with no image and not
				// loading, so it is not pushed back.
				dispatcher.BeginInvoke(DISPATCHER_PRIORITY, new ThreadStart(
					delegate
					{
						//Notificar a la imagen que no se ha podido cargar
						fichero.Imagen = null;
						fichero.IsLoadingPreview = false; //Quito el indicador de cargando
					}
					));
			}

			// Posts the assignment only when a preview was stored for this file in the current,
			// unpaused generation.
			if(!this.isGeneracionPreviewsPausada && fichero.IdThreadGeneracionPreview == this.currentId && this.previews.ContainsKey(fichero))
            {
				dispatcher.BeginInvoke(DISPATCHER_PRIORITY, new ThreadStart(
					delegate
					{
						try
						{
							// Re-checked on the UI thread because a new GenerarPreviews call may
							// have cleared the dictionary or changed the generation between
							// posting and running.
							if (fichero.IdThreadGeneracionPreview == this.currentId && this.previews.ContainsKey(fichero) && !this.isGeneracionPreviewsPausada)
							{
								// The stored preview goes through TransformToBitmapImage with
								// TipoImagen.png before assignment; an error there falls into the
								// catch and leaves the file without an image.
								fichero.Imagen = HelperImagen.TransformToBitmapImage(this.previews[fichero], TipoImagen.png);
								fichero.IsLoadingPreview = false; //Quito el indicador de cargando
							}
						}
						catch
						{
							fichero.Imagen = null;
							fichero.IsLoadingPreview = false;
						}
						
					}
				));
			}

			//Comprobar si la imagen se ha cargado
			//Si no se ha cargado volver a apilar
			dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(
				delegate
				{
					// Files of the current generation still marked as loading are put back on the
					// stack so that a later worker retries them.
					if (fichero.IsLoadingPreview && fichero.IdThreadGeneracionPreview == this.currentId)
						lock (this.pilaFicheros) this.pilaFicheros.Push(fichero);
				}
			));
		}

		/// <summary>
		/// Runs after every worker, including those that returned early; it returns the slot and
		/// starts exactly one replacement, so the number of live workers stays level until the
		/// stack empties or a pause is set.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            (sender as BackgroundWorker).RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            this.numeroThreadsDisponibles++;
            // A pause ends the chain here, but the stack is kept so ReiniciarPreviews can continue
            // from it.
            if (!this.isGeneracionPreviewsPausada && this.pilaFicheros.Count > 0)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only sets the flag: running workers stop publishing results and no replacements start,
        /// while the stack and the generation are left untouched.
        /// </summary>
        public void PausarPreviews()
        {
            this.isGeneracionPreviewsPausada = true;
        }

        /// <summary>
        /// Does nothing unless paused; otherwise clears the pause and starts min(MAX_THREADS,
        /// remaining files, free slots) workers on the existing stack, e.g. 4, 3 and 4 give 3
        /// workers.
        /// </summary>
        public void ReiniciarPreviews()
        {
            if (!this.isGeneracionPreviewsPausada)
                return;

            this.isGeneracionPreviewsPausada = false;

            if(this.pilaFicheros != null && this.pilaFicheros.Count > 0)
            {
                int numberBackgroundWorkers = Math.Min(Math.Min(this.MAX_THREADS, this.pilaFicheros.Count), this.numeroThreadsDisponibles);
                for (int i = 0; i < numberBackgroundWorkers; i++)
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                    worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                    worker.RunWorkerAsync();
                }
            }
            

        }

        #endregion

    }
}
