/*
 * Error codes for CredentialsNotInContextException, whose message is the code's name.
 */
namespace BrariVan.Core.Credential
{
    public enum CredentialsErrorCode
    {
        NoCredentialsInContext
    }
}
