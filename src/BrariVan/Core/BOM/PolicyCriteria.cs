using System.Collections.Generic;

using BrariVan.Core.BOM.Rules;

namespace BrariVan.Core.BOM
{
    // The criteria names and values that select a policy
    public class PolicyCriteria : Dictionary<string, string>
    {
        public PolicyQuery DuplicateCriteriaPolicyQuery
        {
            get { return new PolicyQuery(this); }
        }
    }
}
