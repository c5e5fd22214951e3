/*
 * Event data holding an account number, an expiration date and the raw bytes of three tracks, all
 * settable and unchecked.
 */
using System;

namespace DRADEVO.Base
{
    public class MsrResult : EventArgs
    {
        public string AccountNumber { get; set; }
        public string ExpirationDate { get; set; }
        public byte[] Track1Data { get; set; }
        public byte[] Track2Data { get; set; }
        public byte[] Track3Data { get; set; }
    }
}
