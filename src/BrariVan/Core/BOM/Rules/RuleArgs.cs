using System.Collections.Generic;

using BrariVan.Core.DataAccess;

namespace BrariVan.Core.BOM.Rules
{
    // The named values a rule's expression reads
    public class RuleArgs : Dictionary<string, object>
    {
        public DBSession DBSession { get; set; }
    }
}
