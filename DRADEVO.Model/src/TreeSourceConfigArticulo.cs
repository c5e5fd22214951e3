/*
 * Builds a fixed tree of configuration entries, each tied to a TipoPermiso and given a label from
 * Strings and an image name. The tree has three levels, and the constructor fills it in insertion
 * order, which is the order children appear.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
namespace DRADEVO.Model
{
    public class TreeSourceConfigArticulo :
        TreeSourceConfigBase,
        ITreeSource

    {

        #region constructor

        public TreeSourceConfigArticulo()
        {
            // Assigns the inherited root: CONFIG_MOSTRADORES, whose direct children are families,
            // sales screen, receipt design and label design.
            root = new ItemConfiguracion(TipoPermiso.CONFIG_MOSTRADORES, Strings.Get("sMostradores"), "", "Img_BMostrador", true);

            ItemConfiguracion familiasNode = new ItemConfiguracion(TipoPermiso.CONFIG_FAMILIAS, Strings.Get("sFamilias"), "", "Img_BFamilias", true);
            root.Children.Add(familiasNode);

            root.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_PANTALLAVENTA, Strings.Get("sPantallaVenta"), "", "Img_BOrdenacionPantalla", true));
            root.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_TIQUETS, Strings.Get("sDisenoTiquets"), "", "Img_BDocumento", true));
            root.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_ETIQUETAS, Strings.Get("sDisenoEtiquetas"), "", "Img_BEtiqueta", true));

			// The article node hangs under the families node rather than the root, giving the path
			// CONFIG_MOSTRADORES to CONFIG_FAMILIAS to CONFIG_ARTICULO, whose four leaves are
			// tariffs, traceability, barcodes and inventory.
			ItemConfiguracion articulosNode = new ItemConfiguracion(TipoPermiso.CONFIG_ARTICULO, Strings.Get("sArticulo"), "", "Img_BArticulos", true);
			familiasNode.Children.Add(articulosNode);
			articulosNode.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_TARIFAS, Strings.Get("sTarifas"), "", "Img_BTarifas", true));
            articulosNode.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_TRAZABILIDAD, Strings.Get("sFichasTrazabilidad"), "", "Img_BFichaTrazabilidad", true));
            articulosNode.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_CODIGOSBARRA, Strings.Get("sCodigosBarra"), "", "Img_BCodigoBarras", true));
            articulosNode.Children.Add(new ItemConfiguracion(TipoPermiso.CONFIG_INVENTARIO, Strings.Get("sInventario"), "", "Img_BInventario", true));
        }
        #endregion
	}
}
