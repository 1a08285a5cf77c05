/*
 * Exception whose message starts with the error code's enum name, as "AuthenticationError:
 * message", and keeps the inner exception.
 */
using System;

namespace BrariVan.Framework.ErrorHandling
{
    public class BaseException : Exception
    {
        public BaseException(ErrorCode errorCode, string message, Exception innerException)
            : base(errorCode + ": " + message, innerException)
        {
        }
    }
}
