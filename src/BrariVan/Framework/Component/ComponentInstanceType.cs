/*
 * Kinds of component instance; Local is the only member.
 */
namespace BrariVan.Framework.Component
{
    public enum ComponentInstanceType
    {
        Local
    }
}
