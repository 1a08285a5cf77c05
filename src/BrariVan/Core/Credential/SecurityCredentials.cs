/*
 * Result of authentication, recording the name; outside callers obtain one from
 * Security.Authenticate.
 */
namespace BrariVan.Core.Credential
{
    public sealed class SecurityCredentials
    {
        internal SecurityCredentials(string issuedTo)
        {
            IssuedTo = issuedTo;
        }

        public string IssuedTo { get; }
    }
}
