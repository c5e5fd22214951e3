/*
 * Compresses one file or several files into an archive, and extracts an archive into a folder.
 */
namespace DRADEVO.Base
{
	public interface IZipManager
	{
		void Comprimir(string sourceFileName, string compressedFileName);
		void Comprimir(string[] sourceFilenames, string compressedFileName);
		void Descomprimir(string compressedFileName, string destinyFolder);
	}
}
