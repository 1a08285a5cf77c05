namespace BrariVan.Core.BOM.Rules
{
    public class RulesPolicy
    {
        public int Id { get; internal set; }

        public string Context { get; set; }

        public string Name { get; set; }

        public PolicyCriteria PolicyCriteria { get; set; } = new PolicyCriteria();

        // The rule: a boolean System.Data column expression over the names of the RuleArgs, e.g. "Amount > 100"
        public string Expression { get; set; }
    }
}
