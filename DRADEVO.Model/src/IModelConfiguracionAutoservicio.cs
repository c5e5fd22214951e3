/*
 * Contract for editing a set of articles and their style, colour, image and order. Articles are
 * added by id or by whole family, removed singly or all at once, and moved between positions. The
 * source, edit model, data service and view manager are exposed for the view.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelConfiguracionAutoservicio
    {
		void Initialize();

		Articulo AddArticulo(int idArticulo);
		void AddArticulosFamilia(int idFamilia);
		void RemoveArticulo();
		void RemoveAllArticulos();
        void ChangeEstilo(short idEstilo);
        /// <summary>
        /// The colour arrives as a hex string.
        /// </summary>
        void ChangeColor(string hexColor);
        void ChangeImagen(FicheroImagen ficheroImagen);
        /// <summary>
        /// Returns a bool, unlike the void FinalizarEdicionArticulo it pairs with.
        /// </summary>
        bool IniciarEdicionArticulo();
        void FinalizarEdicionArticulo();

        EstiloFamilia GetEstiloAutoservicio();
        void ChangePosicionArticulo(int oldPosicion, int newPosicion);

        ISourceArticuloAutoservicio SourceArticulo { get; }
        IModelEdicionArticulo ModelEdicionArticulo { get; }
        IDataServiceArticulo Service { get; }
        IViewManager ViewManager { get; }
    }
}
