/*
 * Derives a fixed password from a component name as the Base64 text of the SHA-256 hash of its
 * UTF-8 bytes, always 44 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Utility.Encryption
{
    public static class ComponentEncryption
    {
        public static string CreateComponentPassword(string componentName)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(componentName)));
        }
    }
}
