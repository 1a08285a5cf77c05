/*
 * Gives a component its DeploymentSpec, read from the Parameter named DeploymentSpec in the
 * settings section named after the component.
 */
namespace BrariVan.Core.Configuration
{
    public sealed class ConfigurationManager
    {
        private readonly string _componentName;

        public ConfigurationManager(string componentName)
        {
            _componentName = componentName;
        }

        public DeploymentSpec DeploymentSpec
        {
            get { return new DeploymentSpec(ConfigurationSection.GetSection(_componentName).GetParameter("DeploymentSpec")); }
        }
    }
}
