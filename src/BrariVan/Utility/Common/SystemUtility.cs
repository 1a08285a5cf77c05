/*
 * Wrappers for the current managed thread id and an object's assembly version.
 */
using System;

namespace BrariVan.Utility.Common
{
    public static class SystemUtility
    {
        public static int CurrentThreadId
        {
            get { return Environment.CurrentManagedThreadId; }
        }

        /// <summary>
        /// Uses the runtime type, so a subclass defined in another assembly reports that assembly's
        /// version.
        /// </summary>
        public static string GetAssemblyVersionAsString(object instance)
        {
            return instance.GetType().Assembly.GetName().Version.ToString();
        }
    }
}
