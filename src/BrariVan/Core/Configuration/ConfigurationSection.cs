/*
 * Reads BrariVan.config.xml from the application base directory and hands out its parts. A section
 * is the child of the document root with the given name. A parameter is that section's Parameter
 * child whose Name attribute matches.
 */
using System;
using System.IO;
using System.Xml;

namespace BrariVan.Core.Configuration
{
    public sealed class ConfigurationSection
    {
        /// <summary>
        /// Lazy defers loading the file to the first GetSection call and, in its default
        /// thread-safe mode, loads it once for all sections.
        /// </summary>
        private static readonly Lazy<XmlDocument> Settings = new Lazy<XmlDocument>(LoadSettings);

        private readonly XmlElement _element;

        private ConfigurationSection(XmlElement element)
        {
            _element = element;
        }

        public static ConfigurationSection GetSection(string name)
        {
            return new ConfigurationSection(Settings.Value.DocumentElement[name]);
        }

        public ConfigurationParameter GetParameter(string name)
        {
            return new ConfigurationParameter((XmlElement)_element.SelectSingleNode("Parameter[@Name='" + name + "']"));
        }

        private static XmlDocument LoadSettings()
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(Path.Combine(AppContext.BaseDirectory, "BrariVan.config.xml"));
            return settings;
        }
    }
}
