/*
 * Pairs a component's name with the password Security.Authenticate checks against that name.
 */
namespace BrariVan.Core.Credential
{
    public sealed class ComponentName
    {
        public ComponentName(string name, string password)
        {
            Name = name;
            Password = password;
        }

        public string Name { get; }

        public string Password { get; }
    }
}
