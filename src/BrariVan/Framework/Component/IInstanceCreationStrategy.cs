/*
 * Returns an instance for a class name; each implementation decides when a new one is made.
 */
namespace BrariVan.Framework.Component
{
    public interface IInstanceCreationStrategy
    {
        object GetInstance(string className);
    }
}
