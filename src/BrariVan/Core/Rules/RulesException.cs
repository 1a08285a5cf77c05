/*
 * Rules errors built on BaseException. An inner exception can be wrapped as UnexpectedError with
 * its message, or with a chosen code and message. A code and message can also be raised with no
 * inner exception.
 */
using System;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Rules
{
    public class RulesException : BaseException
    {
        public RulesException(Exception innerException)
            : base(ErrorCode.UnexpectedError, innerException.Message, innerException)
        {
        }

        public RulesException(Exception innerException, ErrorCode errorCode, string message)
            : base(errorCode, message, innerException)
        {
        }

        public RulesException(ErrorCode errorCode, string message)
            : base(errorCode, message, null)
        {
        }
    }
}
