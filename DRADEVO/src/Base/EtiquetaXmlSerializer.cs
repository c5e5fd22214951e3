/*
 * Saves a PlantillaEtiqueta to a file path and loads it back. Each call creates its own
 * HelperXmlSerializer, and Load casts whatever it returns to PlantillaEtiqueta.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base {
    public class EtiquetaXmlSerializer {
        public EtiquetaXmlSerializer() {
        }

        public void Save(PlantillaEtiqueta plantilla, string fullPath) {
            var mgrXml = new HelperXmlSerializer();
            mgrXml.Serializar(plantilla, fullPath);
        }

        public PlantillaEtiqueta Load(string fullPath) {
            var mgrXml = new HelperXmlSerializer();
            var plantilla = (PlantillaEtiqueta)mgrXml.Deserializar(typeof(PlantillaEtiqueta), fullPath);
            return plantilla;
        }
    }
}
