/*
 * Contract for editing the article catalogue in a mode chosen at Inicializar, and it raises
 * INotifyPropertyChanged. Sections, families and articles each have create, delete, save or move
 * operations, with tree, list and collection-view sources for binding. Iniciar and Finalizar pairs
 * bracket family, article, field and sale-screen edits, and OnAction carries
 * ActionEdicionArticuloEventArgs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelEdicionArticulo : INotifyPropertyChanged
    {
        TipoEdicionArticulo TipoEdicion { get; }

        /// <summary>
        /// parametro is typed as object, so callers must pass whatever the chosen
        /// TipoEdicionArticulo expects; the bool result is returned to the caller.
        /// </summary>
        bool Inicializar(TipoEdicionArticulo tipoEdicion, object parametro);
        void Finalizar();

        #region SECCION

        void NewSeccion();
        void DeleteSeccion(Seccion seccion);
        void SaveSeccion(Seccion seccion);
        bool ValidarSeccion(Seccion seccion);

        #endregion

        #region FAMILIA

        void NewFamilia();
        void DeleteFamilia(Familia familia);
        void SaveFamilia(Familia familia);
        void CopiarFamiliaToSeccion(Familia familia, Seccion seccion);
        /// <summary>
        /// Takes both the old and the new Seccion, whereas CopiarFamiliaToSeccion takes only the
        /// target.
        /// </summary>
        void MoverFamiliaToSeccion(Familia familia, Seccion oldSeccion, Seccion newSeccion);
        void QuitarFamiliaSeccion(Familia familia, Seccion seccion);
        /// <summary>
        /// Takes a family id, a final position and an increment, whereas ChangePosicionArticulo
        /// takes start and end positions.
        /// </summary>
        void ChangePosicionFamilia(int idFamilia, int posicionFinal, int incremento);
        void IniciarEdicionFamilia();
        void FinalizarEdicionFamilia();
        bool ValidarFamilia(Familia familia);
        ITreeSourceSeccion TreeSourceSeccion { get; }
        ISourceFamilia SourceFamilia { get; }
        ICollectionView Secciones { get; }

        #endregion

        #region ARTICULO

        /// <summary>
        /// Returns a bool, unlike NewSeccion and NewFamilia, which return nothing.
        /// </summary>
        bool NewArticulo();
        void DeleteArticulo();
        void ChangePosicionArticulo(int posicionInicial, int posicionFinal);
        void MoverArticuloToFamilia(Familia familia, Articulo articulo);
        ISourceArticulo SourceArticulo { get; }
        IModelEdicionRangosPrecio ModelEdicionRangosPrecio { get; }
        Moneda MonedaDefecto { get; }
        List<Impuesto> Impuestos { get; }
        List<PlantillaEtiqueta> PlantillasEtiqueta { get; }

        #endregion

        CodigoBarra NewCodigoBarra();

        /// <summary>
        /// Takes the single CampoEdicionArticulo being finished and returns a bool, as do the
        /// whole-article Iniciar and Finalizar pair below.
        /// </summary>
        bool FinalizarEdicionCampoArticulo(CampoEdicionArticulo campo);
        bool IniciarEdicionArticulos();
        bool FinalizarEdicionArticulos();

        void IniciarEdicionPantallaVenta();
        void FinalizarEdicionPantallaVenta();

        void AsignarEstiloFamilia(short idEstiloFamilia);
        void AsignarColorArticulo(DRADEVO.Entities.Articulo articulo, string codigoColor);
        void AsignarImagenArticulo(DRADEVO.Entities.Articulo articulo, FicheroImagen ficheroImagen);

        /// <summary>
        /// The starting reference is a long, not an int.
        /// </summary>
        void GenerarReferenciasArticulo(long inicioReferencia);
        void RefreshDirtyArticulosCache(long oldAnchor);
        IDataServiceArticulo DataServiceArticulo { get; }
        /// <summary>
        /// Settable, unlike the read-only TipoEdicion.
        /// </summary>
        bool IsModoFichaArticulo { get; set; }

        event EventHandler<ActionEdicionArticuloEventArgs> OnAction;
    }
}
