/*
 * Returns a new Security on each call; instances share nothing.
 */
namespace BrariVan.Core.Security
{
    public static class SecurityFactory
    {
        public static Security GetInstance()
        {
            return new Security();
        }
    }
}
