/*
 * Project type that inherits all timing behavior from System.Diagnostics.Stopwatch and adds
 * nothing.
 */
namespace BrariVan.Utility.Common
{
    public class Stopwatch : System.Diagnostics.Stopwatch
    {
    }
}
