/*
 * Forwards each Rules call to SecureDelegator, inserting the credentials it stored in OnInit as
 * the first argument. Every member is virtual, so a derived interceptor can add its own steps
 * around the forward or replace it. OnInit must run before any policy call, otherwise _credentials
 * is null and the delegator receives null. SecureDelegator must be set before the first forward.
 * OnRegister, OnDispose and OnRelease are passed on to the delegator, while OnInit is kept here.
 */
using System.Diagnostics;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;

namespace BrariVan.Core.Rules
{
    // Stands between RulesLocal and the secure delegator; a class named in InterceptorClass derives from it
    [DebuggerNonUserCode]
    public class RulesInterceptor
    {
        /// <summary>
        /// Assigned only in OnInit and sent unchanged with every forwarded call, so one interceptor
        /// speaks for one set of credentials.
        /// </summary>
        private SecurityCredentials _credentials = null;

        /// <summary>
        /// Public setter: whoever builds the interceptor wires the delegator in before use.
        /// </summary>
        public IRulesSecureDelegator SecureDelegator { get; set; }

        #region Public Methods

        /// <summary>
        /// Each forward adds nothing of its own; an override can check or log, then call base to
        /// reach the delegator.
        /// </summary>
        public virtual ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
        {
            return SecureDelegator.ExecutePolicy(_credentials, context, policyId, ruleArgs);
        }

        public virtual ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            return SecureDelegator.ExecutePolicy(_credentials, policy, ruleArgs);
        }

        public virtual ExecutionResult ExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            return SecureDelegator.ExecutePolicy(_credentials, context, ruleArgs, policyQuery);
        }

        public virtual RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
        {
            return SecureDelegator.FindPolicies(_credentials, dbSession, context, policyQuery);
        }

        public virtual bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            // out passes straight through, so resultPolicy is whatever the delegator assigned.
            return SecureDelegator.TryGetPolicy(_credentials, dbSession, context, policyQuery, out resultPolicy);
        }

        public virtual void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            SecureDelegator.PersistPolicy(_credentials, dbSession, policy);
        }

        public virtual void DeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            SecureDelegator.DeletePolicy(_credentials, dbSession, policy);
        }

        public virtual RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            return SecureDelegator.CreatePolicy(_credentials, dbSession, policy);
        }

        public virtual bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            return SecureDelegator.IsDuplicatePolicyCriteria(_credentials, dbSession, policy, out duplicatePolicy);
        }

        public virtual bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            return SecureDelegator.IsDuplicatePolicyName(_credentials, dbSession, policy);
        }

        public virtual bool HavePoliciesBeenCreated(DBSession dbSession, string context)
        {
            return SecureDelegator.HavePoliciesBeenCreated(_credentials, dbSession, context);
        }

        public virtual void ForcePolicyCacheStaleCheck(string context)
        {
            SecureDelegator.ForcePolicyCacheStaleCheck(_credentials, context);
        }

        #endregion

        #region Lifetime Methods

        /// <summary>
        /// Takes typed credentials, unlike IFrameworkComponent.OnInit(object). It does not reach
        /// the delegator, and calling it again replaces the credentials for later calls.
        /// </summary>
        public virtual void OnInit(SecurityCredentials credentials)
        {
            _credentials = credentials;
        }

        public virtual void OnRegister()
        {
            SecureDelegator.OnRegister();
        }

        public virtual void OnDispose()
        {
            SecureDelegator.OnDispose();
        }

        public virtual void OnRelease()
        {
            SecureDelegator.OnRelease();
        }

        #endregion
    }
}
