/*
 * Reads and writes boolean switches kept in the application's appSettings. Each getter treats its
 * key as true only when the trimmed value equals "true" ignoring case; a missing or empty key, any
 * other text, or an exception gives false. The two setters rewrite the key in the executable's
 * configuration file, save it and refresh the cached appSettings section, so the matching getter
 * sees the new value at once in the same process. IsBackOffice and UseMockScale have no setter
 * here and are read only.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace DRADEVO.Base
{
    public static class HelperConfigManager
    {
        public static bool UseTrainingMode
        {
            get
            {
                bool isRunningInTrainingMode = false;
                try
                {
                    string appSettings = ConfigurationManager.AppSettings["UseTrainingMode"];
                    if (!String.IsNullOrEmpty(appSettings))
                    {
                        // The value is trimmed and both sides are lower-cased, so " TRUE " gives
                        // true while "1" or "yes" give false.
                        isRunningInTrainingMode = Boolean.TrueString.ToLower().Equals(appSettings.Trim().ToLower());
                    }
                }
                catch
                {
                    // Errors while reading the configuration fall back to false instead of
                    // reaching the caller.
                    isRunningInTrainingMode = false;
                }
                return isRunningInTrainingMode;
            }
        }

        public static void SetUseTrainingMode(bool useTrainingMode) 
        {
            // Get the application configuration file.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing before adding leaves exactly one entry for the key, holding the new value.
            config.AppSettings.Settings.Remove("UseTrainingMode");
            config.AppSettings.Settings.Add("UseTrainingMode", useTrainingMode ? Boolean.TrueString : Boolean.FalseString);
            // Only modified sections are written; a failure here is not caught and reaches the
            // caller, unlike read errors in the getters.
            config.Save(ConfigurationSaveMode.Modified);
            // Without this refresh ConfigurationManager.AppSettings keeps returning the value
            // cached before the save.
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static bool HasModeTrainingStock
        {
            get
            {
                bool hasModeTrainingStock = false;
                try
                {
                    string appSettings = ConfigurationManager.AppSettings["HasModeTrainingStock"];
                    if (!String.IsNullOrEmpty(appSettings))
                    {
                        hasModeTrainingStock = Boolean.TrueString.ToLower().Equals(appSettings.Trim().ToLower());
                    }
                }
                catch
                {
                    hasModeTrainingStock = false;
                }
                return hasModeTrainingStock;
            }
        }

        public static void SetHasModeTrainingStock(bool hasModeTrainingStock)
        {
            // Get the application configuration file.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Same remove, add, save and refresh sequence as SetUseTrainingMode, applied to the
            // stock flag.
            config.AppSettings.Settings.Remove("HasModeTrainingStock");
            config.AppSettings.Settings.Add("HasModeTrainingStock", hasModeTrainingStock ? Boolean.TrueString : Boolean.FalseString);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static bool IsBackOffice
        {
            get
            {
                bool isBackOffice = false;
                try
                {
                    // Read-only switch; nothing in this class writes it.
                    var appSettings = ConfigurationManager.AppSettings["IsBackOffice"];
                    if (!String.IsNullOrEmpty(appSettings))
                    {
                        isBackOffice = Boolean.TrueString.ToLower().Equals(appSettings.Trim().ToLower());
                    }
                }
                catch
                {
                    isBackOffice = false;
                }
                return isBackOffice;
            }
        }
        public static bool UseMockScale
        {
            get
            {
                bool UseMockScale = false;
                try
                {
                    var appSettings = ConfigurationManager.AppSettings["UseMockScale"];
                    if (!String.IsNullOrEmpty(appSettings))
                    {
                        UseMockScale = Boolean.TrueString.ToLower().Equals(appSettings.Trim().ToLower());
                    }
                }
                catch
                {
                    UseMockScale = false;
                }
                return UseMockScale;
            }
        }
    }
}
