/*
 * Presents the rules operations behind an interface that takes the caller's SecurityCredentials
 * with every call. Each method stores those credentials in the wrapped RulesImpl's per-thread map,
 * forwards the call, and removes the entry in a finally block, so it does not outlive the call
 * even when the call throws. The lifecycle members forward to the wrapped instance while it is
 * still set. Dispose calls the instance's OnDispose only for thread-singleton instances and then
 * drops the reference.
 */
using System;
using System.Diagnostics;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Framework.Component;


namespace BrariVan.Core.Rules.RulesImpl
{
    /// <summary>
    /// Credential-scoping wrapper around a single RulesImpl, handed in through the constructor.
    /// </summary>
    [DebuggerNonUserCode]
    internal sealed class RulesSecure : IRulesSecureDelegator, IDisposable
    {
        /// <summary>
        /// Set to null by Dispose. After that the lifecycle methods do nothing, but the policy
        /// methods still dereference this field without a check, so they must not be called.
        /// </summary>
        private RulesImpl impl;

        internal RulesSecure(RulesImpl impl)
        {
            this.impl = impl;
        }

        #region IRules Members

        /// <summary>
        /// Every policy method follows this order: set credentials for the current thread, call the
        /// implementation, then always remove them. Reversing the order, or skipping the finally,
        /// would leave a thread with stale credentials that a later call on that thread could pick
        /// up.
        /// </summary>
        [DebuggerNonUserCode]
        public BrariVan.Core.Rules.ExecutionResult ExecutePolicy(SecurityCredentials credentials, String context, int policyId, RuleArgs ruleArgs)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ExecutePolicy(context, policyId, ruleArgs);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public ExecutionResult ExecutePolicy(SecurityCredentials credentials, RulesPolicy policy, RuleArgs ruleArgs)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ExecutePolicy(policy, ruleArgs);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        /// <summary>
        /// RulesImpl resolves and runs the policy internally, without coming back through this
        /// wrapper, so the credentials stay set for the whole lookup and execution.
        /// </summary>
        [DebuggerNonUserCode]
        public ExecutionResult ExecutePolicy(SecurityCredentials credentials, String context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.ExecutePolicy(context, ruleArgs, policyQuery);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public RulesPolicyCollection FindPolicies(SecurityCredentials credentials, DBSession dbSession, String context, PolicyQuery policyQuery)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.FindPolicies(dbSession, context, policyQuery);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        /// <summary>
        /// The out value is assigned by the implementation before the finally block runs, so a
        /// found policy reaches the caller unchanged.
        /// </summary>
        [DebuggerNonUserCode]
        public bool TryGetPolicy(SecurityCredentials credentials, DBSession dbSession, String context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return (impl.TryGetPolicy(dbSession, context, policyQuery, out resultPolicy));
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public void PersistPolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.PersistPolicy(dbSession, policy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public void DeletePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.DeletePolicy(dbSession, policy);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public RulesPolicy CreatePolicy(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return (impl.CreatePolicy(dbSession, policy));
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public bool IsDuplicatePolicyCriteria(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return (impl.IsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy));
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public bool IsDuplicatePolicyName(SecurityCredentials credentials, DBSession dbSession, RulesPolicy policy)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return (impl.IsDuplicatePolicyName(dbSession, policy));
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }
        
        [DebuggerNonUserCode]
        public bool HavePoliciesBeenCreated(SecurityCredentials credentials, DBSession dbSession, String context)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return (impl.HavePoliciesBeenCreated(dbSession, context));
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [DebuggerNonUserCode]
        public void ForcePolicyCacheStaleCheck(SecurityCredentials credentials, String context)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.ForcePolicyCacheStaleCheck(context);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }
        #endregion

        #region IComponentImpl Members

        /// <summary>
        /// Forwards to the implementation, which currently returns null.
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            return impl.GetInstanceInformation();
        }

        #endregion

        #region IFrameworkComponent Members

        /// <summary>
        /// OnDispose is forwarded only when the implementation was created as a thread singleton;
        /// for other strategies the instance is simply released from this wrapper. Clearing impl
        /// makes repeated Dispose calls harmless.
        /// </summary>
        public void Dispose()
        {
            if (impl != null)
            {
                if (impl.CreationStrategyType == InstanceCreationStrategyType.ThreadSingleton)
                {
                    impl.OnDispose();
                }

                impl = null;
            }
        }

        /// <summary>
        /// Unlike the other lifecycle methods, this one does not forward to the implementation.
        /// </summary>
        public void OnInit(object initData)
        {
            // Intentionally empty
        }

        /// <summary>
        /// Forwards so the implementation clears its initialized flag and initializes again.
        /// </summary>
        public void OnReinit(object initData)
        {
            if (impl != null)
            {
                impl.OnReinit(initData);
            }
        }

        public void OnRegister()
        {
            if (impl != null)
            {
                impl.OnRegister();
            }
        }

        /// <summary>
        /// Goes through Dispose, so the same thread-singleton rule applies and the implementation
        /// reference is cleared.
        /// </summary>
        public void OnDispose()
        {
            this.Dispose();
        }

        /// <summary>
        /// Forwards only while the implementation is still held; after Dispose this does nothing.
        /// </summary>
        public void OnRelease()
        {
            if (impl != null)
            {
                impl.OnRelease();
            }
        }

        #endregion
    }
}
