using System;

namespace DRADEVO.Model
{
    /// <summary>
    /// Reports the end of a database restore; Exception holds the error when there is one.
    /// </summary>
    public class DatabaseRestoredEventArgs : EventArgs
    {
        #region Constructores
        /// <summary>
        /// Both values are fixed at construction through the private setters.
        /// </summary>
        public DatabaseRestoredEventArgs(bool ok, Exception exception)
        {
            this.Ok = ok;
            this.Exception = exception;
        }

        #endregion


        #region Propiedades

        /// <summary>
        /// If ok return true else return false
        /// </summary>
        public bool Ok { get; private set; }


        /// <summary>
        /// The Exception (there are one) occurrs during the process
        /// </summary>
        public Exception Exception { get; private set; }

        #endregion
    }
}
