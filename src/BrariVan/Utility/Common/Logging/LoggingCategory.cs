/*
 * Holds a logging category's name, fixed once at construction.
 */
namespace BrariVan.Utility.Common.Logging
{
    public sealed class LoggingCategory
    {
        public LoggingCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
