/*
 * Exception signalling that NFC is not enabled; the parameterless constructor supplies a default
 * English message, and the others pass caller text and an inner exception to Exception.
 */
using System;

namespace DranoRen.Exceptions
{
    public class NfcNotEnabledException : Exception
    {
        public NfcNotEnabledException()
            : base("NFC is not enabled on this device")
        {
        }

        public NfcNotEnabledException( string message )
            : base( message )
        {
        }

        public NfcNotEnabledException( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
