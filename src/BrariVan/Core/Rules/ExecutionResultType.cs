/*
 * Kinds of execution result; General is the only member.
 */
namespace BrariVan.Core.Rules
{
    public enum ExecutionResultType
    {
        General
    }
}
