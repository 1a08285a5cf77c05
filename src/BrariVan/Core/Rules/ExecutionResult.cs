namespace BrariVan.Core.Rules
{
    public sealed class ExecutionResult
    {
        public ExecutionResult(string policyName, int policyId, ExecutionResultType resultType, bool isPolicyExecuted, bool ruleResult)
        {
            PolicyName = policyName;
            PolicyId = policyId;
            ResultType = resultType;
            IsPolicyExecuted = isPolicyExecuted;
            RuleResult = ruleResult;
        }

        public string PolicyName { get; }

        public int PolicyId { get; }

        public ExecutionResultType ResultType { get; }

        // Whether a policy was found and its rule evaluated
        public bool IsPolicyExecuted { get; }

        // What the policy's rule gave
        public bool RuleResult { get; }
    }
}
