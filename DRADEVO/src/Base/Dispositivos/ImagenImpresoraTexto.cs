using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Printing;
using DRADEVO.Base.Informes;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Esta clase se encarga de crear la imagen, y de mandarla a imprimir por una impresora.
    /// </summary>
    public class ImagenImpresoraTexto
    {
        private const double MAX_WIDTH = 500;

        private byte[] FMapaBytes;
        public byte[] MapaBytes
        {
            get { return FMapaBytes; }
            set { FMapaBytes = value; }
        }

        private int FNumColumnas; 
        private int FNumFilas;
        private bool FInvertirBits;

        #region Conversion la imagen en BitMap

            private bool[] CrearMapaBits(BitmapSource bi)
            {
                bool[] mapaBits;

                //MapaDeBits es un clase que dependiendo de BitmapSource devuelve si los pixeles son True o False
                MapaDeBits mapaBit = new MapaDeBits(bi);
                // The array is sized by BitCount, which counts bits per pixel. It is indexed one
                // entry per pixel, row by row.
                mapaBits = new bool[mapaBit.BitCount];

                for (System.Drawing.Point p = new System.Drawing.Point(0, 0); p.Y < bi.PixelHeight; p.Y++)
                {
                    for (p.X = 0; p.X < bi.PixelWidth; p.X++)
                    {
                        mapaBits[p.Y * bi.PixelWidth + p.X] = mapaBit.GetPixel(p);
                    }
                }

                // The inversion is applied in place, after the full map is built.
                if(FInvertirBits)
                    InvertirBits(ref mapaBits);

                return mapaBits;
            }

            private bool[] InvertirBits(ref bool[] array)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = !array[i];
                }

                return array;
            }

            /// <summary>
            /// Each output byte packs 8 vertically stacked pixels of one column, with the top pixel
            /// in the most significant bit. For a block row Y, pixel row i and column X, the source
            /// index is X + i*numColumnas + 8*numColumnas*Y, so numColumnas must equal the image
            /// width in pixels.
            /// </summary>
            private byte[] CrearMapaBytes(bool[] mapaBits, int numFilas, int numColumnas)
            {
                byte[] bytes = new byte[0];
                int suma = 0;
                int exp=7;
                byte[] temporal = new byte[numColumnas];

                //Convertimos el mapa de bits en un mapa de bytes
                for (int Y = 0; Y < numFilas; Y++)
                {
                    for (int X = 0; X < numColumnas; X++)
                    {
                        for (int i = 0; i < 8; i++)
                        {

                            int posicion = (X) + (i * (numColumnas));
                            posicion += (numColumnas * 8) * Y;

                            if (mapaBits[posicion])
                            {
                                suma += Convert.ToInt32(Math.Pow(2,exp));
                            }

                            exp--;
                        }

                        // Packed bytes collect in temporal for one block row and are appended to
                        // the result once that row is done.
                        temporal[X] = Convert.ToByte(suma);

                       suma = 0;
                       exp = 7;
                    }

                    HelperNumerico.AddBytesToArray( ref bytes,temporal);
                }
                
                return bytes;
            }


        #endregion

        #region GrabarEnImpresora

        /// <summary>
        /// The packed bytes are transposed from row order to column order, then sent after a 7-byte
        /// header. Header byte 3 holds the column count divided by 8, and byte 5 holds the row
        /// count. Each must fit in one byte.
        /// </summary>
        public int GrabarImagen(Impresora FImpresora)
        {
            int cont = 0;

            byte[] temporal = new byte[FMapaBytes.Length];
            byte[] imagen = new byte[0];

            int i;//columnas
            int j;//filas
            int z;//seria como el apuntador del vector temporal

            //Ordenamos el vector correctamente
            for (i = 0; i < FNumColumnas; i++)
            {
                for (j = 0; j < FNumFilas; j++)
                {
                    z = ((FNumColumnas * j) + i);

                    temporal[cont] = this.FMapaBytes[z];

                    cont++;
                }
            }

            //Pasamos al metodo del modelo que pinta la imagen
            byte[] cabeceraImpresora = new byte[] { (byte)0x1C, (byte)0x71, (byte)0x01, (byte)0x00, (byte)0x00, (byte)0x00, (byte)0x00 };

            //Columnas _ sabiendo que un byte = 8 elem del array BitMap ;)
            cabeceraImpresora[3]=(byte)(FNumColumnas / 8);

            //Filas
            cabeceraImpresora[5]=(byte)FNumFilas;

            HelperNumerico.AddBytesToArray(ref imagen, cabeceraImpresora);
            HelperNumerico.AddBytesToArray(ref imagen, temporal);

            FImpresora.Puerto.Escribir(imagen, false);

            // The return value is the number of image bytes sent, excluding the header.
            return temporal.Length;
        }


        #endregion
    }

    /// <summary>
    /// Esta clase transforma un BitmapSource (imagen) en un vector de bolleanos, donde un True indica un pixel pintado, y un False indica que ese punto esta libre.
    /// </summary>
    public class MapaDeBits
    {
        byte[] pixels;
        int FStride;
        int FBitCount;
        BitmapSource FSource;

        public int BitCount { get { return FBitCount; } }
        public int Stride { get { return FStride; } }

        public MapaDeBits(BitmapSource source)
        {
            FSource = source;
            // BitCount is height x width x bits per pixel, so it equals the pixel count only for
            // 1-bit images.
            FBitCount = FSource.PixelHeight * FSource.PixelWidth * FSource.Format.BitsPerPixel;

            int height = FSource.PixelHeight;
            int width = FSource.PixelWidth;
            // The stride is computed from the width and bits per pixel, rounded up to a
            // multiple of 8 and divided by 8. Example: 200 px at 1 bpp gives (200 + 7) / 8 = 25
            // bytes per row.
            FStride = ((FSource.PixelWidth * FSource.Format.BitsPerPixel) + 7) / 8;

            pixels = new byte[FStride * FSource.PixelHeight];

            FSource.CopyPixels(pixels, FStride, 0);
        }

        public bool GetPixel(System.Drawing.Point pos)
        {
            // Each byte holds 8 pixels; the pixel's position within its byte is taken from the
            // most significant bit, so offset 0 is the leftmost.
            int index = pos.Y * FStride;
            index += pos.X / 8;
            int offset = pos.X % 8;
            byte @byte = pixels[index];

            bool[] ReturnByte = GetBits(@byte);
            return ReturnByte[offset];
        }

        /// <summary>
        /// Convierte un byte en formato de vector de bolleanos de 8 elementos.
        /// </summary>
        /// <param name="valorByte">Byte a convertir</param>
        /// <returns>Vector de 8 elementos.</returns>
        private bool[] GetBits(byte valorByte)
        {
            int num = valorByte;
            bool[] ByteReturn = new bool[8];

            // Bits are filled from the least significant end; element 0 ends up as the most
            // significant bit.
            for (int i = 7; i > 1; i--)
            {
                ByteReturn[i] = Convert.ToBoolean(num % 2);
                num /= 2;
            }

            ByteReturn[1] = Convert.ToBoolean(num % 2);
            ByteReturn[0] = Convert.ToBoolean(num / 2);

            return ByteReturn;
        }
    }
}
