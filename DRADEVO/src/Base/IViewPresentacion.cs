/*
 * Presentation window: shows on the primary or another screen, optionally cancelable, displays
 * slides, a document and an article image, and raises OnClosed.
 */
using System;
using System.Windows.Media.Imaging;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IViewPresentacion
	{
		Documento Documento { get; set; }

		BitmapImage ImagenArticulo { get; set; }

		IDisplayPresentacion Display { get; }

        bool IsDisplayVisible { get; set; }

		bool IsDocumentoVisible { get; set; }

		void Show(bool primaryScreen, Presentacion presentacion, bool isCancelable);

		void ShowDiapositiva(Diapositiva diapositiva);

		void Close();

		void Dispose();

		event EventHandler OnClosed;
	}
}
