using System;
using System.Configuration;
using System.IO;
using System.Collections.Generic;
using DRADEVO.Entities;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Model {
	public class ModelIdioma: IModelIdioma {
		#region < Variables >
		Idiomas idiomasDisponibles;
		#endregion


		#region < Funciones >
		/// <summary>
		/// Indica si existe el fichero de idiomas Idiomas.xml
		/// </summary>
		public bool ExisteFicheroIdiomas {
			get {
				return File.Exists(Idiomas.PATH_IDIOMAS);
			}
		}


		/// <summary>
		/// Carga la cultura obtenida a través del método GetCurrentCulture().
		/// Si la cultura es una cadena vacia, seleccionaremos el valor por defecto de la aplicación
		/// </summary>
		public void InitializeCulture() {
			string cultura = GetCurrentCulture();
			if(string.IsNullOrEmpty(cultura)) {
				// With no culture configured, the application falls back to Spanish (Spain).
				cultura = "es-ES";
			}
			Strings.SetCultura(cultura);
			IControlsCultureManager controlsUpdater = Container.Instance.Get<IControlsCultureManager>();
			if(controlsUpdater != null) {
				controlsUpdater.SetCurrentCulture(cultura, true);
			}
		}
		/// <summary>
		/// Recupera la cultura actual de la aplicación en el formato:
		///		- AA-BB, donde AA es el idioma y BB es el país.  Por ejemplo:
		///			es-ES: español
		///			en-UK: inglés
		/// </summary>
		public string GetCurrentCulture() {
			string culture = "";
			try {
				culture = System.Configuration.ConfigurationManager.AppSettings["Culture"];
			} catch {
				// Any error reading the setting gives an empty culture, which callers treat as not
				// set.
				culture = "";
			}
			
			return culture;
		}

		/// <summary>
		/// Guarda la cultura actual de la aplicación en el formato:
		///		- AA-BB, donde AA es el idioma y BB es el país.  Por ejemplo:
		///			es-ES: español
		///			en-UK: inglés
		/// Después se vuelve a cargar la cultura
		/// </summary>
		/// <param name="culture">Identificado de la cultura en el formato anteriormente indicado</param>
		/// <param name="aplicarCulturaTeclado">True si queremos aplicar también la cultura asociada a la imagen del teclado pasada como parámetro</param>
		public void SetCurrentCulture(string culture, bool aplicarCulturaTeclado) {
			System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
			// Removed before being added so the key is replaced, since adding an existing key
			// would not overwrite it.
			config.AppSettings.Settings.Remove("Culture");
			config.AppSettings.Settings.Add("Culture", culture);
			config.Save(System.Configuration.ConfigurationSaveMode.Modified);
			// The refresh makes later AppSettings reads return the saved value instead of the copy
			// loaded at startup.
			System.Configuration.ConfigurationManager.RefreshSection("appSettings");

			Strings.SetCultura(culture);
			IControlsCultureManager controlsUpdater = Container.Instance.Get<IControlsCultureManager>();
			if(controlsUpdater != null) {
				controlsUpdater.SetCurrentCulture(culture, aplicarCulturaTeclado);
			}
		}
		#endregion
		#region < Propiedades >
		public Idiomas IdiomasDisponibles {
			get {
				if(idiomasDisponibles == null) {
					// Loaded on first access only. If loading fails the error is shown and null is
					// returned, and the load is retried on the next access.
					try {
						idiomasDisponibles = new Idiomas();
					} catch(Exception ex) {
						string message = ex.Message;
						if(ex is FileNotFoundException) {
							message = Strings.Get("sFicheroDefinicionIdiomasNoEncontrado");
						}
						IViewManager viewManager = Container.Instance.Get<IViewManager>();
						viewManager.ShowMessageBox(MessageType.ERROR, message);
					}
				}
				
				return idiomasDisponibles;
			}
		}


		public Idioma GetCurrentIdioma() {
			string cultura = GetCurrentCulture();
			// Returns null when no culture is set, the language list could not be loaded, or no
			// entry matches.
			if(!string.IsNullOrEmpty(cultura) && IdiomasDisponibles != null) {
				foreach(Idioma idioma in IdiomasDisponibles) {
					if(idioma.IsCulturaEquals(cultura)) {
						return idioma;
					}
				}
			}
			
			return null;
		}
		#endregion
	}
}
