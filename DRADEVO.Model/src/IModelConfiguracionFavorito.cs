/*
 * Contract for configuring favourite articles by section. Initialize runs with or without a
 * section id. Articles are added by id, removed, restyled, recoloured, given images and reordered.
 * ChangeSeccion takes a section id and returns a bool, next to the Secciones collection view.
 */
using DRADEVO.Entities;
using DRADEVO.Base;
using System.ComponentModel;

namespace DRADEVO.Model
{
    public interface IModelConfiguracionFavorito
    {
        void Initialize();
        /// <summary>
        /// Overload that takes the section id up front.
        /// </summary>
        void Initialize(int idSeccion);

        Articulo AddFavorito(int idArticulo);
        void RemoveFavorito();
        void ChangeEstilo(short idEstilo);
        void ChangeColor(string hexColor);
        void ChangeImagen(FicheroImagen ficheroImagen);
        ICollectionView Secciones { get; }
        bool ChangeSeccion(int idSeccion);
        bool IniciarEdicionArticulo();
        void FinalizarEdicionArticulo();

        EstiloFamilia GetEstiloFavoritos();
        void ChangePosicionArticulo(int oldPosicion, int newPosicion);

        ISourceFavorito SourceArticulo { get; }
        IModelEdicionArticulo ModelEdicionArticulo { get; }
        IViewManager ViewManager { get; }
        IDataServiceArticulo Service { get; }
    }
}
