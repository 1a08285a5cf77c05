/*
 * A plain list of RulesPolicy, the type the DAO reads fill.
 */
using System.Collections.Generic;

namespace BrariVan.Core.BOM.Rules
{
    public class RulesPolicyCollection : List<RulesPolicy>
    {
    }
}
