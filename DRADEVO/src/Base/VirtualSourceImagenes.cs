using System;
using System.IO;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
namespace DRADEVO.Base
{
    /// <summary>
    /// Fuente de datos de imágenes para los VirtualWrapPanel.
    /// </summary>
    public class VirtualSourceImagenes : VirtualSource, IVirtualSource
    {
        #region Campos

        // Número máximo de imágenes a guardar en caché
        private const int MAX_IMAGENES_CACHE = 200;

        // Buffer con los directorios de las imágenes
        private List<FileInfo> pathImagenes;

        // Tamaño de previsualización de las imágenes
        private Size sizeImagenPreview;

        // Cache de las imágenes cargadas
        private Dictionary<FileInfo, FicheroImagen> cache;

        // Cache de antigüedad
        private List<FileInfo> antiguidadCache;

        #endregion

        #region Constructor

        /// <summary>
        /// Construye una fuente de datos de imágenes.
        /// </summary>
        /// <param name="sizeImagenPreview">Tamaño de previsualización de las imágenes</param>
        public VirtualSourceImagenes(Size sizeImagenPreview)
        {
            // Previews are drawn at this size; every entry created in GetBloqueDatos copies it, so
            // changing it later affects only images not yet cached.
            this.sizeImagenPreview = sizeImagenPreview;
            pathImagenes = new List<FileInfo>();
            // The argument 3 is passed to GeneradorPreviews as is; Dispose sets this property to
            // null, after which GetBloqueDatos skips preview generation.
            GeneradorPreviews = new GeneradorPreviews(3);
            cache = new Dictionary<FileInfo, FicheroImagen>();
            antiguidadCache = new List<FileInfo>();
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Each field is checked for null before use, so calling Dispose twice does nothing the
            // second time.
            if (cache != null)
            {
                cache.Clear();
                cache = null;
            }

            if (antiguidadCache != null)
            {
                antiguidadCache.Clear();
                antiguidadCache = null;
            }

            if (GeneradorPreviews != null)
            {
                GeneradorPreviews = null;
            }

            if (pathImagenes != null)
            {
                pathImagenes.Clear();
                pathImagenes = null;
            }
        }

        #endregion

        #region Propiedades

        /// <summary>
        /// Número total de registros de la fuente de datos.
        /// </summary>
        public override int NumeroTotalRegistros
        {
            get
            {
                // Returns 0 after Dispose, when pathImagenes is null, rather than throwing.
                int numero = 0;
                if (pathImagenes != null)
                {
                    numero = pathImagenes.Count;
                }
                return numero;
            }
        }

        /// <summary>
        /// Generador de previews.
        /// </summary>
        public GeneradorPreviews GeneradorPreviews { get; private set; }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Lee las imágenes de un directorio.
        /// </summary>
        /// <param name="directorio">Directorio.</param>
        /// <param name="ordenarAlfabeticamente">Indica si las imágenes deben mostrarse ordenadas alfabéticamente.</param>
        public void LeerImagenesDirectorio(string directorio, bool ordenarAlfabeticamente)
        {
            // All three lists are emptied before reading, so a cached preview from a previous
            // directory is never returned for the new one.
            if (pathImagenes != null)
            {
                pathImagenes.Clear();
            }

            if (cache != null)
            {
                cache.Clear();
            }

            if (antiguidadCache != null)
            {
                antiguidadCache.Clear();
            }

            List<FileInfo> ficherosEnDirectorio = null;

            // Any failure here, such as a missing directory or denied access, leaves
            // ficherosEnDirectorio null, so the source ends up empty but SendSourceChanged still
            // fires.
            try
            {
                DirectoryInfo Dir = new DirectoryInfo(directorio);

                if (ordenarAlfabeticamente)
                {
                    // Sorting is by Name with the default comparer, so it follows the current
                    // culture; without sorting, the order is whatever GetFiles returns.
                    ficherosEnDirectorio = Dir.GetFiles().Cast<FileInfo>().OrderBy(fileInfo => fileInfo.Name).ToList<FileInfo>();
                }
                else
                {
                    ficherosEnDirectorio = Dir.GetFiles().ToList<FileInfo>();
                }
            }
            catch
            {
            }

            if (ficherosEnDirectorio != null && pathImagenes != null)
            {
                foreach (FileInfo fileInfo in ficherosEnDirectorio)
                {
                    // Only files whose extension FicheroImagen.IsExtensionImagen accepts are kept;
                    // the row numbers used by GetBloqueDatos count only these files.
                    if (FicheroImagen.IsExtensionImagen(fileInfo.Extension))
                    {
                        pathImagenes.Add(fileInfo);
                    }
                }
            }

            SendSourceChanged();
        }

        /// <summary>
        /// Obtiene el número de registro.
        /// </summary>
        /// <param name="registro">Registro.</param>
        /// <returns>Número de registro.</returns>
        public override int GetNumeroRegistro(object registro)
        {
            // Always -1: this source cannot look up the position of a record.
            return -1;
        }

        /// <summary>
        /// Obtiene un bloque de datos.
        /// </summary>
        /// <param name="registroInicial">Registro inicial.</param>
        /// <param name="registroFinal">Registro final.</param>
        /// <param name="idPeticion">Id de la petición.</param>
        public override void GetBloqueDatos(int registroInicial, int registroFinal, long idPeticion)
        {
            List<object> elementos = new List<object>();
            FicheroImagen fichero = null;

            // registroFinal is exclusive: 10 and 20 give 10 images, from index 10 to 19. An
            // inverted range gives 0, and Skip/Take clip a range that runs past the end.
            int numeroImagenesMostrar = Math.Max(registroFinal - registroInicial, 0);

            foreach (FileInfo fileInfo in pathImagenes.Skip(registroInicial).Take(numeroImagenesMostrar))
            {
                try
                {
                    // The cache key is the FileInfo instance itself, and Dictionary compares
                    // FileInfo by reference, so a hit happens only for the same object held in
                    // pathImagenes.
                    if (!cache.ContainsKey(fileInfo))
                    {
                        fichero = new FicheroImagen(fileInfo);                        
                        fichero.SizePreview = sizeImagenPreview;
                        fichero.IsPreview = true;
                        AddFicheroImagenToCache(fileInfo, fichero);
                    }
                    else
                    {
                        fichero = cache[fileInfo];
                    }
                }
                catch
                {
                    fichero = null;
                }

                if (fichero != null)
                {
                    elementos.Add(fichero);
                }
            }

            // Listeners get the block before the previews are generated, so they first show
            // entries whose preview may still be pending.
            SendBloqueDatosLoaded(registroInicial, registroFinal, elementos, idPeticion);
            if (GeneradorPreviews != null)
            {
                GeneradorPreviews.GenerarPreviews(elementos.OfType<FicheroImagen>().ToList());
            }

        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Añade una imagen a la caché.
        /// </summary>
        /// <param name="fileInfo">FileInfo de la imagen.</param>
        /// <param name="fichero">Imagen a añadir a caché.</param>
        private void AddFicheroImagenToCache(FileInfo fileInfo, FicheroImagen fichero)
        {
            if (cache == null || antiguidadCache == null || fileInfo == null || fichero == null)
            {
                return;
            }

            //Intentamos controlar una caché máxima de 200 elementos, de manera que vamos eliminando elementos según antigüedad
            if (cache.Count == MAX_IMAGENES_CACHE && cache.Count > 0)
            {
                FileInfo fileInfoMasAntiguo = antiguidadCache[0];
                cache.Remove(fileInfoMasAntiguo);
                antiguidadCache.RemoveAt(0);
            }

            // Add throws on a duplicate key; GetBloqueDatos checks ContainsKey before calling,
            // which prevents that.
            cache.Add(fileInfo, fichero);
            antiguidadCache.Add(fileInfo);
        }
        #endregion

    }
}
