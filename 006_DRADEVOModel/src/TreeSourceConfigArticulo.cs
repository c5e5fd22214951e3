using DRADEVO.Base;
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
            root = new ItemConfiguracion((int)TipoPestañaPrincipal.CONFIG_ARTICULO, Strings.Get("sMostradores"), "", "Img_BMostrador", true);

            ItemConfiguracion familiasNode = new ItemConfiguracion((int)TipoPestañaPrincipal.FAMILIAS, Strings.Get("sFamilias"), "", "Img_BFamilias", true);
            root.Children.Add(familiasNode);

            root.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.ZOOM_ARTICULOS, Strings.Get("sPantallaVenta"), "", "Img_BOrdenacionPantalla", true));
            root.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.DISEÑO_DOCUMENTOS, Strings.Get("sDisenoTiquets"), "", "Img_BDocumento", true));
            root.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.DISEÑO_ETIQUETAS, Strings.Get("sDisenoEtiquetas"), "", "Img_BEtiqueta", true));

			ItemConfiguracion articulosNode = new ItemConfiguracion((int)TipoPestañaPrincipal.ARTICULOS, Strings.Get("sArticulo"), "", "Img_BArticulos", true);
			familiasNode.Children.Add(articulosNode);
			articulosNode.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.TARIFAS, Strings.Get("sTarifas"), "", "Img_BTarifas", true));
            articulosNode.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.TALLA_COLOR, Strings.Get("sFichasTrazabilidad"), "", "Img_BFichaTrazabilidad", true));
            articulosNode.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.CODIGOS_BARRA, Strings.Get("sCodigosBarra"), "", "Img_BCodigoBarras", true));
            articulosNode.Children.Add(new ItemConfiguracion((int)TipoPestañaPrincipal.INVENTARIO_ARTICULO, Strings.Get("sInventario"), "", "Img_BInventario", true));
        }
        #endregion
	}
}
