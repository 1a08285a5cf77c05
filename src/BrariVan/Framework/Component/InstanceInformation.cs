/*
 * Immutable record describing a component instance, filled once through the constructor and read
 * through get-only properties. All ten values are strings, port and process id included, so
 * callers turn numbers into text before passing them. Only the order of these ten same-typed
 * parameters keeps them apart.
 */
namespace BrariVan.Framework.Component
{
    public sealed class InstanceInformation
    {
        /// <summary>
        /// Swapping any two arguments still compiles, because every parameter is a string.
        /// </summary>
        public InstanceInformation(string applicationName, string componentName, string componentKind,
                                   string serviceName, string hostName, string port, string processId,
                                   string implementationClass, string instanceType, string version)
        {
            ApplicationName = applicationName;
            ComponentName = componentName;
            ComponentKind = componentKind;
            ServiceName = serviceName;
            HostName = hostName;
            Port = port;
            ProcessId = processId;
            ImplementationClass = implementationClass;
            InstanceType = instanceType;
            Version = version;
        }

        public string ApplicationName { get; }

        public string ComponentName { get; }

        public string ComponentKind { get; }

        public string ServiceName { get; }

        public string HostName { get; }

        /// <summary>
        /// Held as text, unlike the int Port of Rules.
        /// </summary>
        public string Port { get; }

        public string ProcessId { get; }

        public string ImplementationClass { get; }

        public string InstanceType { get; }

        public string Version { get; }
    }
}
