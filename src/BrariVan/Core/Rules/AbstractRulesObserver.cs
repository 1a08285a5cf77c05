/*
 * Base class whose members are one Pre and one Post hook for each Rules API call, every body empty
 * or only assigning null. The execute hooks and the cache-stale hooks get no session. The try-get
 * and duplicate-criteria hooks carry a result policy: the Pre hook's out parameter starts it at
 * null, and the Post hook's ref parameter lets an override read or replace the caller's value.
 */
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Rules
{
    // Hears each Rules call before and after it runs; a caller overrides the calls it wants to hear
    public abstract class AbstractRulesObserver
    {
        #region Pre Methods

        /// <summary>
        /// The three execute overloads mirror the three ways a policy is chosen: by context and Id,
        /// by the policy object, or by context and criteria query.
        /// </summary>
        public virtual void PreExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
        }

        public virtual void PreExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
        }

        public virtual void PreExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
        }

        public virtual void PreFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
        }

        /// <summary>
        /// An override must assign resultPolicy, as any out parameter requires; this base assigns
        /// null.
        /// </summary>
        public virtual void PreTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            resultPolicy = null;
        }

        public virtual void PrePersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PreDeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PreCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        /// <summary>
        /// Same out rule as PreTryGetPolicy: an override must assign duplicatePolicy, and the base
        /// assigns null.
        /// </summary>
        public virtual void PreIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            duplicatePolicy = null;
        }

        public virtual void PreIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PreHavePoliciesBeenCreated(DBSession dbSession, string context)
        {
        }

        /// <summary>
        /// Takes only a context, with no session or policy.
        /// </summary>
        public virtual void PreForcePolicyCacheStaleCheck(string context)
        {
        }

        #endregion

        #region Post Methods

        /// <summary>
        /// Each Post hook has the same parameters as its Pre counterpart, except that out becomes
        /// ref.
        /// </summary>
        public virtual void PostExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
        }

        public virtual void PostExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
        }

        public virtual void PostExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
        }

        public virtual void PostFindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
        }

        /// <summary>
        /// ref gives an override read and write access to the caller's variable holding the found
        /// policy.
        /// </summary>
        public virtual void PostTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, ref RulesPolicy resultPolicy)
        {
        }

        public virtual void PostPersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PostDeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PostCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
        }

        /// <summary>
        /// Same as PostTryGetPolicy: duplicatePolicy is passed by ref, so an override may read or
        /// reassign it.
        /// </summary>
        public virtual void PostIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, ref RulesPolicy duplicatePolicy)
        {
        }

        public virtual void PostIsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
        }

        public virtual void PostHavePoliciesBeenCreated(DBSession dbSession, string context)
        {
        }

        public virtual void PostForcePolicyCacheStaleCheck(string context)
        {
        }

        #endregion
    }
}
