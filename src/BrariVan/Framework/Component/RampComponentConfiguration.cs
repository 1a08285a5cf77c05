/*
 * Returns the configuration section named ComponentFramework, so callers share one place that
 * holds the section name.
 */
using BrariVan.Core.Configuration;

namespace BrariVan.Framework.Component
{
    public static class RampComponentConfiguration
    {
        public static ConfigurationSection GetComponentFrameworkConfigurationSection()
        {
            return ConfigurationSection.GetSection("ComponentFramework");
        }
    }
}
