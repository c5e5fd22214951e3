/*
 * Converts byte arrays to and from BinaryFormatter data, on disk or in memory. The reading methods
 * install SoloBytesBinder; the writing methods use no binder. The file methods swallow every
 * exception and report failure through their return value, while the in-memory methods pass
 * exceptions to the caller.
 */
namespace DRADEVO.Utils
{
    public static class HelperSerializacion
    {
        private sealed class SoloBytesBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Throws for every type name, so only data the formatter reads without binding a type,
            /// such as a bare byte[], deserializes.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                throw new System.Runtime.Serialization.SerializationException("Tipo no permitido: " + typeName);
            }
        }

        public static bool CrearFicheroBinario(string fullPath, byte[] datos)
        {
            var resultado = false;

            try
            {
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.
                     Formatters.Binary.BinaryFormatter();

                // FileMode.Create overwrites an existing file, and true is returned only after
                // both Serialize and Close succeed.
                System.IO.Stream stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);

                formatter.Serialize(stream, datos);
                stream.Close();
                resultado = true;
            }
            catch (System.Exception)
            {
            }

            return resultado;
        }

        public static byte[] LeerFicheroBinario(string fullPath)
        {
            // Stays empty on a missing file, a rejected type or any other error, the same result
            // as a stored empty array.
            var resultado = new byte[0];

            try
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Binder = new SoloBytesBinder();
                System.IO.Stream stream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                resultado = (byte[])formatter.Deserialize(stream);
                stream.Close();
            }
            catch (System.Exception)
            {
            }

            return resultado;
        }

        public static byte[] SerializarBytes(byte[] datos)
        {
            byte[] result;

            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            // The length only sets the starting capacity; the stream grows past it because the
            // formatter adds header data.
            var ms = new System.IO.MemoryStream(datos.Length);
            formatter.Serialize(ms, datos);
            // Serialize leaves the position at the end, so without this rewind Read would copy
            // nothing.
            ms.Seek(0, System.IO.SeekOrigin.Begin);

            result = new byte[ms.Length];
            ms.Read(result, 0, (int)ms.Length);
            ms.Close();

            return result;
        }

        public static byte[] DeserializarBytes(byte[] datos)
        {
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            formatter.Binder = new SoloBytesBinder();
            System.IO.Stream ms = new System.IO.MemoryStream();

            ms.Write(datos, 0, datos.Length);
            ms.Flush();
            ms.Seek(0, System.IO.SeekOrigin.Begin);

            var mm = (byte[])formatter.Deserialize(ms);

            return mm;
        }
    }
}
