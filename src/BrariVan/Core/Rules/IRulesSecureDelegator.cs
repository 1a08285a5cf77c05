/*
 * Mirrors the Rules API call for call, with SecurityCredentials added as the first parameter of
 * each. RulesInterceptor forwards every policy call here with the credentials it stored in OnInit.
 * Through IFrameworkComponent it also takes the lifetime calls the interceptor forwards. Through
 * IComponentImpl it reports instance information.
 */
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;

namespace BrariVan.Core.Rules
{
    // The Rules calls made with the client's credentials (the security chokepoint)
    public interface IRulesSecureDelegator : IComponentImpl, IFrameworkComponent
    {
        /// <summary>
        /// The execute overloads take no DBSession parameter; a session can travel inside RuleArgs.
        /// </summary>
        ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, int policyId, RuleArgs ruleArgs);

        ExecutionResult ExecutePolicy(SecurityCredentials credentials, RulesPolicy policy, RuleArgs ruleArgs);

        ExecutionResult ExecutePolicy(SecurityCredentials credentials, string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        RulesPolicyCollection FindPolicies(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery);

        bool TryGetPolicy(SecurityCredentials credentials, DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        void PersistPolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        void DeletePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        RulesPolicy CreatePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        bool IsDuplicatePolicyCriteria(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        bool IsDuplicatePolicyName(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy);

        bool HavePoliciesBeenCreated(SecurityCredentials credentials, DBSession dbSession, string context);

        /// <summary>
        /// Takes a context but no session, like the execute overloads.
        /// </summary>
        void ForcePolicyCacheStaleCheck(SecurityCredentials credentials, string context);
    }
}
