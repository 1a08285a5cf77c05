/*
 * Creation strategy that builds a new instance of the named class on each call, through its
 * parameterless constructor.
 */
using System;

namespace BrariVan.Framework.Component
{
    public sealed class AlwaysCreateInstanceCreationStrategy : IInstanceCreationStrategy
    {
        public object GetInstance(string className)
        {
            return Activator.CreateInstance(Type.GetType(className));
        }
    }
}
