/*
 * Implemented by components that can report their InstanceInformation.
 */
namespace BrariVan.Framework.Component
{
    public interface IComponentImpl
    {
        InstanceInformation GetInstanceInformation();
    }
}
