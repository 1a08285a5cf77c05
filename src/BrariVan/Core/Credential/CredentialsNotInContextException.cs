/*
 * Exception whose message is its code's name, e.g. "NoCredentialsInContext".
 */
using System;

namespace BrariVan.Core.Credential
{
    public class CredentialsNotInContextException : Exception
    {
        public CredentialsNotInContextException(CredentialsErrorCode errorCode)
            : base(errorCode.ToString())
        {
        }
    }
}
