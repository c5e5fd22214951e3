/*
 * Reads and writes the "IsConfigured" flag in the executable's appSettings to tell whether the
 * back office has been configured. It also exposes a ModelIdioma created in the constructor.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace DRADEVO.Model
{
    public class ModelConfiguracionBackOffice : IModelConfiguracionBackOffice
    {
        #region Constructors

        public ModelConfiguracionBackOffice()
        {
            ModelIdioma = new ModelIdioma();
        }

        #endregion

        #region IModelConfiguracionBackOffice Implementation

        public bool IsBackOfficeConfigurado()
        {
            bool isConfigurado = false;
            try
            {               
                var appSettings = ConfigurationManager.AppSettings;
                
                string aux = appSettings["IsConfigured"];
                // The value is lowercased before the comparison, so "True" and "TRUE" both count.
                // A missing key, any other text or an exception while reading yields false.
                isConfigurado = (!String.IsNullOrEmpty(aux) && aux.ToLower().Equals("true"));
            }
            catch
            {
                isConfigurado = false;
            } 
            return isConfigurado;
        }

        public void SetBackOfficeConfigurado(bool isConfigurado)
        {
            try
            {                
                // Opens the executable's own configuration file, not a user-level file, so the
                // flag is shared by every user of this installation.
                var exeConfiguration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Removing the key first ensures that the following Add writes a single fresh
                // entry. Boolean.TrueString ("True") is read back correctly because the reader
                // lowercases the value.
                exeConfiguration.AppSettings.Settings.Remove("IsConfigured");
                exeConfiguration.AppSettings.Settings.Add("IsConfigured", isConfigurado ? Boolean.TrueString : Boolean.FalseString);
                exeConfiguration.Save(ConfigurationSaveMode.Modified);
                // Refreshing the section makes the next ConfigurationManager.AppSettings read in
                // IsBackOfficeConfigurado return the saved value instead of the cached one.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch(Exception e)
            {
                // A failure while saving is reported to the user through the IViewManager message
                // box with the exception text; the flag is left unchanged on disk.
                IViewManager viewMng = DRADEVO.Base.Container.Instance.Get<IViewManager>();
                viewMng.ShowMessageBox(MessageType.Error, e.Message);
            }
        }

        public IModelIdioma ModelIdioma
        {
            get;
            private set;
        }

        #endregion
    }
}
