/*
 * Error categories for BaseException, whose enum names start its messages.
 */
namespace BrariVan.Framework.ErrorHandling
{
    public enum ErrorCode
    {
        UnexpectedError,
        ComponentInitializationError,
        AuthenticationError,
        PolicyNotFound
    }
}
