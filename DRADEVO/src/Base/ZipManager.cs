using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace DRADEVO.Base
{
    public class ZipManager : IZipManager
    {
        public void Comprimir(string sourceFileName, string compressedFileName)
        {
            // A single file is handled as a one-element list.
            string[] sourceFilenames = { sourceFileName };
            Comprimir(sourceFilenames, compressedFileName);
        }

        /// <summary>
        /// Comprime los ficheros en un solo fichero
        /// </summary>
        /// <param name="sourceFilenames">Path de los ficheros a comprimir</param>
        /// <param name="compressedFileName">Path del fichero comprimido a generar</param>
        public void Comprimir(string[] sourceFilenames, string compressedFileName)
        {
            using (ZipOutputStream s = new ZipOutputStream(File.Create(compressedFileName)))
            {
                // Compression level 6 on the 0-9 scale of SharpZipLib.
                s.SetLevel(6);

                byte[] buffer = new byte[4096];

                foreach (string file in sourceFilenames)
                {
                    FileInfo fileInfo = new FileInfo(file);
                    ZipEntry entry = new ZipEntry(Path.GetFileName(file));
                    // Each entry is named by file name only, so two sources with the same name in
                    // different folders produce duplicate entries.
                    entry.Size = fileInfo.Length;
                    entry.DateTime = fileInfo.LastWriteTimeUtc;

                    s.PutNextEntry(entry);
                    using (FileStream fs = File.OpenRead(file))
                    {
                        int sourceBytes;
                        do
                        {
                            // The final zero-length read writes nothing and ends the loop.
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);

                            s.Write(buffer, 0, sourceBytes);

                        } while (sourceBytes > 0);
                    }
                }
                s.Finish();
                s.Close();
            }
        }
        
		 /// <summary>
        /// Descomprime un directorio con el fichero comprimido.
        /// </summary>
        /// <param name="compressedFileName">Path del directorio con el fichero comprimido</param>
        /// <param name="destinyFolder">Path del directorio donde desear descomprimir el fichero</param>
        public void Descomprimir(string compressedFileName, string destinyFolder)
        {
            using(ZipInputStream s = new ZipInputStream(File.OpenRead(compressedFileName)))
            {
                ZipEntry theEntry;
				while ((theEntry = s.GetNextEntry()) != null)
				{
					// An entry may name a subfolder; its folder is created under the destination
					// before the file is written.
					string directoryName = Path.GetDirectoryName(theEntry.Name);
					string fileName = Path.GetFileName(theEntry.Name);

					//Si el dir existe en el fichero lo creamos
					if (directoryName.Length > 0)
					{
						directoryName = RutaDestino(destinyFolder, directoryName);
						Directory.CreateDirectory(directoryName);
					}
					else
					{
						directoryName = destinyFolder;
					}

					//Descomprimir el fichero en el dir seleccionado
					if (fileName != String.Empty)
					{
						using (FileStream streamWriter = File.Create(RutaDestino(destinyFolder, theEntry.Name)))
						{
							int size = 2048;
							byte[] data = new byte[2048];
							while (size > 0)
							{
								size = s.Read(data, 0, data.Length);

								if (size > 0)
								{
									streamWriter.Write(data, 0, size);
								}
							}
						}
					}
				}
            }
        }

        /// <summary>
        /// Devuelve la ruta completa de una entrada dentro del directorio de destino.
        /// </summary>
        private static string RutaDestino(string carpetaBase, string nombre)
        {
            // Both paths are normalized so that ".." parts are resolved before the comparison. An
            // entry that would land outside the destination folder throws instead of being
            // written.
            string raiz = Path.GetFullPath(carpetaBase + @"\");
            string ruta = Path.GetFullPath(carpetaBase + @"\" + nombre);
            if (!(ruta + Path.DirectorySeparatorChar).StartsWith(raiz, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("La entrada '" + nombre + "' queda fuera del directorio de destino.");
            return ruta;
        }

    }
}
