/*
 * Authenticates a component by name and password. The password must equal
 * ComponentEncryption.CreateComponentPassword of the name, otherwise a BaseException with
 * AuthenticationError is thrown. On success the credentials record the name.
 */
using System;

using BrariVan.Core.Credential;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Encryption;

namespace BrariVan.Core.Security
{
    public sealed class Security : IDisposable
    {
        internal Security()
        {
        }

        public SecurityCredentials Authenticate(ComponentName componentName)
        {
            if (componentName.Password != ComponentEncryption.CreateComponentPassword(componentName.Name))
            {
                throw new BaseException(ErrorCode.AuthenticationError, "Wrong password for " + componentName.Name, null);
            }

            return new SecurityCredentials(componentName.Name);
        }

        public void Dispose()
        {
        }
    }
}
