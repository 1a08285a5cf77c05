using System.Collections.Generic;

namespace BrariVan.Core.BOM.Rules
{
    // The criteria names and values a policy is looked up by
    public class PolicyQuery : Dictionary<string, string>
    {
        public PolicyQuery()
        {
        }

        public PolicyQuery(IDictionary<string, string> criteria)
            : base(criteria)
        {
        }
    }
}
