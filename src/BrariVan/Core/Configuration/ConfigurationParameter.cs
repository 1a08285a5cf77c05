/*
 * Wraps one Parameter element of the settings file; GetAttribute returns null when the element has
 * no attribute of that name.
 */
using System.Xml;

namespace BrariVan.Core.Configuration
{
    public sealed class ConfigurationParameter
    {
        private readonly XmlElement _element;

        internal ConfigurationParameter(XmlElement element)
        {
            _element = element;
        }

        public XmlAttribute GetAttribute(string name)
        {
            return _element.GetAttributeNode(name);
        }
    }
}
