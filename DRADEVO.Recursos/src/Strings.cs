/*
 * Looks up localized strings from embedded resources, creating one shared ResourceManager on the
 * first lookup of either Get overload. A culture set through SetCultura stays in static state for
 * the one-argument Get, and a missing key comes back marked instead of null.
 */
using System.Resources;
using System.Globalization;
using System.Reflection;

namespace DRADEVO.Recursos
{
	public static class Strings
	{
		static ResourceManager resourceManager;
		static CultureInfo cultura;

		public static CultureInfo Cultura
		{
			get
			{
				// Caches the current culture on first read, so later changes to CurrentCulture are
				// not picked up here.
				if (cultura == null)
					cultura = CultureInfo.CurrentCulture;
				return cultura;
			}
		}

		public static string InicialesCultura { get; set; }

		public static void SetCultura(string inicialesCultura)
		{
			InicialesCultura = inicialesCultura;
			// An unrecognized name throws here, after InicialesCultura has already been assigned.
			cultura = new CultureInfo(inicialesCultura);
		}

	    public static string Get(string key)
		{
			if (resourceManager == null)
			{
				resourceManager = new ResourceManager(
					"DRADEVO.Recursos.Recursos", Assembly.GetExecutingAssembly());
			}

			string result;
            // Reads the field, not Cultura, so with no culture set the lookup uses the default
            // current UI culture.
            if (cultura == null)
                result = resourceManager.GetString(key);
		    else 
				result = resourceManager.GetString(key, cultura);
            
            // A missing key such as "Title" returns "* Title *".
            if (result == null)
				return "* " + key + " *";
			return result;
		}

		/// <summary>
		/// Gets the specified string of this culture.
		/// </summary>
		/// <param name='key'>
		/// Key.
		/// </param>
		/// <param name='culture'>
		/// Culture.
		/// </param>
		public static string Get(string key, CultureInfo culture)
		{
			if (resourceManager == null)
			{
				resourceManager = new ResourceManager(
					"DRADEVO.Recursos.Recursos", Assembly.GetExecutingAssembly());
			}

			string result = resourceManager.GetString(key, culture);
			if (result == null)
				return "* " + key + " *";
			return result;
		}
	}
}
