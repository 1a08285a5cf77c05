/*
 * Holds how a component is deployed: the class to instantiate, how instances are created and the
 * interceptor class. Each is read once from an attribute of one Parameter element.
 */
using System;

using BrariVan.Framework.Component;

namespace BrariVan.Core.Configuration
{
    public sealed class DeploymentSpec
    {
        internal DeploymentSpec(ConfigurationParameter parameter)
        {
            ImplementationClass = parameter.GetAttribute("ImplementationClass").Value;
            // The text must name an InstanceCreationStrategyType member exactly, e.g.
            // "AlwaysCreate"; other text makes Enum.Parse throw.
            InstanceCreationStrategy = Enum.Parse<InstanceCreationStrategyType>(parameter.GetAttribute("InstanceCreationStrategy").Value);
            InterceptorClass = parameter.GetAttribute("InterceptorClass").Value;
        }

        public string ImplementationClass { get; }

        public InstanceCreationStrategyType InstanceCreationStrategy { get; }

        public string InterceptorClass { get; }
    }
}
