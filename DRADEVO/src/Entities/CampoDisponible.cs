/*
 * Describes a selectable field identified by a group code and a field id, with a description, an
 * optional traceability field id and a barcode flag. All members are plain auto-properties filled
 * by the constructors or by callers, with no change tracking.
 */
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class CampoDisponible : Entidad, ICampoDisponible
    {
        /// <summary>
        /// Group codes meant for IdGrupo; the setter does not check that a value is one of them.
        /// </summary>
        public const short GRUPO_LINEATIQUET = 1;
        public const short GRUPO_CABECERATIQUET = 2;
        public const short GRUPO_TRAZABILIDAD = 3;
        public const short GRUPO_TOTALENVASADO = 4;

        #region - Constructors -

        public CampoDisponible()
        {

        }
        /// <summary>
        /// IdCampoTrazabilidad stays 0 and IsCodigoBarras stays false with this constructor.
        /// </summary>
        public CampoDisponible(short idGrupo, long idCampo, string descripcion)
        {
            IdGrupo = idGrupo;
            IdCampo = idCampo;
            Descripcion = descripcion;
        }
        public CampoDisponible(short idGrupo, long idCampo, string descripcion, int idCampoTrazabilidad)
        {
            IdGrupo = idGrupo;
            IdCampo = idCampo;
            Descripcion = descripcion;
            IdCampoTrazabilidad = idCampoTrazabilidad;
        }
        #endregion

        #region - Properties get/set -

        public short IdGrupo
        {
            get;
            set;
        }
        public long IdCampo
        {
            get;
            set;
        }
        public string Descripcion
        {
            get;
            set;
        }
        public int IdCampoTrazabilidad
        {
            get;
            set;
        }
        /// <summary>
        /// No constructor sets this flag, so callers must assign it through the property.
        /// </summary>
        public bool IsCodigoBarras
        {
            get;
            set;
        }

        #endregion
        
    }
}
