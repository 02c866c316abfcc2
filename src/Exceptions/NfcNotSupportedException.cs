/*
 * Exception signalling that NFC is not supported; the parameterless constructor supplies a default
 * English message, and the others pass caller text and an inner exception to Exception.
 */
using System;

namespace DranoRen.Exceptions
{
    public class NfcNotSupportedException : Exception
    {
        public NfcNotSupportedException()
            : base( "NFC is not supported on this device" )
        {
        }

        public NfcNotSupportedException( string message )
            : base( message )
        {
        }

        public NfcNotSupportedException( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
