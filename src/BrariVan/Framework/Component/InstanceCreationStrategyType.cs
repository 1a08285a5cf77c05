/*
 * Values DeploymentSpec parses from the InstanceCreationStrategy attribute, whose text must match
 * a name exactly.
 */
namespace BrariVan.Framework.Component
{
    public enum InstanceCreationStrategyType
    {
        None,
        Singleton,
        AlwaysCreate,
        ThreadSingleton
    }
}
