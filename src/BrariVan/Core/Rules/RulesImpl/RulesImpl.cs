/*
 * Exposes the rules service's policy operations: running, finding, checking for duplicates,
 * creating, persisting and deleting policies. Nearly every operation resolves a ContextAuthority
 * for the policy's context, using this component's own credentials, and delegates the work to it;
 * the name-duplicate and created-count checks call DAO singletons directly. The component
 * credentials come from one authentication and are cached for later calls. A separate per-thread
 * map holds the calling client's credentials, which RulesSecure sets before each call and removes
 * afterwards. The lifecycle hooks are mostly empty; initialization only flips a flag, and
 * reinitialization clears it first so initialization runs again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.Security;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Encryption;


namespace BrariVan.Core.Rules.RulesImpl
{
    /// <summary>
    /// Rules implementation that RulesSecure wraps. It also keeps the thread-keyed client
    /// credential map that RulesSecure fills and clears around every call.
    /// </summary>
    internal sealed class RulesImpl : Rules, IComponentImpl, IFrameworkComponent
    {
        /// <summary>
        /// Name and id placed in the ExecutionResult returned when a policy query finds no match,
        /// so callers can tell it apart from a real policy.
        /// </summary>
        private const String PolicyNotFoundName = "";
        private const int PolicyNotFoundId = -1;

        //Service Authentication
        private Dictionary<int, SecurityCredentials> ThreadingContextMap =
            new Dictionary<int, SecurityCredentials>();
        /// <summary>
        /// Guards ThreadingContextMap. Each get, set and remove takes this lock because a
        /// Dictionary is not safe for concurrent writers.
        /// </summary>
        private readonly Object ContextMapLock = new Object();

        private bool _isInitialized = false; //we can only init once.
        /// <summary>
        /// Set from outside through the internal setter; RulesSecure.Dispose reads it to decide
        /// whether to call OnDispose.
        /// </summary>
        private InstanceCreationStrategyType _creationStrategyType;

        //Observer
        private AbstractRulesObserver _observer = null;

        // Credentials
        private SecurityCredentials _generatedComponentCredentials = null;

        /// <summary>
        /// Looks the policy up by id in the context's authority, then runs it through the
        /// RulesPolicy overload. That overload resolves the authority a second time from
        /// policy.Context.
        /// </summary>
        public override ExecutionResult ExecutePolicy(String context, int policyId, RuleArgs ruleArgs)
        {
            Log.Debug("Getting policy for policy ID={0}", policyId);
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(context, GetComponentCredentials());
            RulesPolicy policy = ruleAuthority.GetPolicy(policyId);
            ExecutionResult result = this.ExecutePolicy(policy, ruleArgs);
            return result;
        }

        /// <summary>
        /// The authority is chosen from policy.Context, not from a caller-supplied context, so the
        /// policy always runs under the authority that owns it.
        /// </summary>
        public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            Log.Debug("Begin policy execution for policy ID={0}", policy.Id);
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(policy.Context, GetComponentCredentials());
            ExecutionResult result = ruleAuthority.ExecutePolicy(policy, ruleArgs);
            Log.Debug("End policy execution for policy ID={0}", policy.Id);
            return result;
        }

        /// <summary>
        /// Runs the policy matched by the query. A miss gives a failure result rather than an
        /// exception; a null ruleArgs fails here because ruleArgs.DBSession is read first.
        /// </summary>
        public override ExecutionResult ExecutePolicy(String context, RuleArgs ruleArgs, PolicyQuery policyQuery)
        {
            RulesPolicy policy;
            ExecutionResult result = null;
            Log.Debug("Finding policy for execution. Context={0}", context);
            if (TryGetPolicy(ruleArgs.DBSession, context, policyQuery, out policy))
            {
                Log.Debug("Found policy for execution. Context={0} PolicyID={1}", context, policy.Id);
                result = ExecutePolicy(policy, ruleArgs);
            }
            else
            {
                Log.Debug("Policy not found. Context={0}", context);
                // Built from the not-found constants with a General result type and both flags
                // false.
                result = new ExecutionResult(PolicyNotFoundName, PolicyNotFoundId, ExecutionResultType.General, false, false);
            }
            return result;
        }

        /// <summary>
        /// All three arguments are checked for null before any authority lookup, so a bad call
        /// throws ArgumentNullException and creates no authority. The query itself runs inside the
        /// context's authority.
        /// </summary>
        public override RulesPolicyCollection FindPolicies(DBSession dbSession, String context, PolicyQuery policyQuery)
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException("dbSession");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (policyQuery == null)
            {
                throw new ArgumentNullException("policyQuery");
            }

            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(context, GetComponentCredentials());
            RulesPolicyCollection policies = ruleAuthority.FindPolicies(policyQuery);
            return policies;
        }

        /// <summary>
        /// Same null checks as FindPolicies. Returns the authority's found flag, and on success
        /// resultPolicy holds the match.
        /// </summary>
        public override bool TryGetPolicy(DBSession dbSession, String context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
        {
            if (dbSession == null)
            {
                throw new ArgumentNullException("dbSession");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (policyQuery == null)
            {
                throw new ArgumentNullException("policyQuery");
            }

            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(context, GetComponentCredentials());
            // Assigned before the ref call because a ref argument must be definitely assigned.
            resultPolicy = null;
            bool doesPolicyExist = ruleAuthority.TryGetPolicy(policyQuery, ref resultPolicy);
            return doesPolicyExist;
        }

        /// <summary>
        /// Persist, Delete and Create all pick the authority from policy.Context, so a null policy
        /// throws before anything is written.
        /// </summary>
        public override void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(policy.Context, GetComponentCredentials());
            ruleAuthority.PersistPolicy(dbSession, policy);
        }

        public override void DeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(policy.Context, GetComponentCredentials());
            ruleAuthority.DeletePolicy(dbSession, policy);
        }

        public override RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(policy.Context, GetComponentCredentials());
            RulesPolicy createdPolicy = ruleAuthority.CreatePolicy(dbSession, policy);
            return createdPolicy;
        }

        /// <summary>
        /// A match counts as a duplicate only when it is a different policy. If policy Id 5 is
        /// checked and the query returns Id 5, the result is false because the policy found itself;
        /// if it returns Id 8, the result is true and duplicatePolicy holds policy 8. No match at
        /// all also gives false with a null duplicatePolicy.
        /// </summary>
        public override bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("policy", policy);

            bool result = false;
            duplicatePolicy = null;
            PolicyQuery query = policy.PolicyCriteria.DuplicateCriteriaPolicyQuery;

            // NOTE: Query by context so that it is only spanning a datasource
            RulesPolicy existingPolicy;
            if (TryGetPolicy(dbSession, policy.Context, query, out existingPolicy))
            {
                if (policy.Id != existingPolicy.Id)
                {
                    duplicatePolicy = existingPolicy;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up every policy with the same context and name and stops at the first whose Id
        /// differs. For a new policy whose name is already used by Id 12, the result is true; when
        /// the only hit is the policy itself, the result is false.
        /// </summary>
        public override bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
        {
            ValueUtility.AssertNotNullObject("dbSession", dbSession);
            ValueUtility.AssertNotNullObject("policy", policy);

            bool result = false;
            RulesPolicyCollection policies = RulesPolicyDAO.Instance().FindPoliciesByContextAndName(dbSession, policy.Context, policy.Name);
            foreach (RulesPolicy foundPolicy in policies)
            {
                if (policy.Id != foundPolicy.Id)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// True only when the DAO counts at least one created policy for the context: a count of 0
        /// gives false and a count of 3 gives true. The factory is scoped by the using block and
        /// disposed when the count has been read.
        /// </summary>
        public override bool HavePoliciesBeenCreated(DBSession dbSession, String context)
        {
            bool doPoliciesExist = false;
            using (DataAccessFactory daFactory = DataAccessFactory.GetInstance())
            {
                int policyCount = PolicyComponentDAO.Instance().GetCreatedPolicyCount(dbSession, context);
                doPoliciesExist = (policyCount > 0);
            }
            return doPoliciesExist;
        }

        /// <summary>
        /// Passes the stale-check request to the authority for this context only.
        /// </summary>
        public override void ForcePolicyCacheStaleCheck(String context)
        {
            ContextAuthority ruleAuthority = ContextAuthority.GetContextAuthority(context, GetComponentCredentials());
            ruleAuthority.ForcePolicyCacheStaleCheck();
        }

        /// <summary>
        /// Runs its body once. Later calls return early until OnReinit clears the flag.
        /// </summary>
        public override void OnInit(object initData)
        {
            if (_isInitialized)
            {
                return;
            }

            _isInitialized = true;
        }

        public override void OnRegister()
        {
        }

        public override void OnDispose()
        {
        }

        public override void OnRelease()
        {
        }

        public InstanceCreationStrategyType CreationStrategyType
        {
            get { return this._creationStrategyType; }
            internal set { this._creationStrategyType = value; }
        }

        /// <summary>
        /// Clearing the flag before calling OnInit is what lets initialization run again; without
        /// it, OnInit would return at once.
        /// </summary>
        public override void OnReinit(object initData)
        {
            Log.InfoForce(Rules.ServiceLoggingCategory, "Reinitializing Rules Service...");
            _isInitialized = false;

            OnInit(initData);
        }

        public override AbstractRulesObserver Observer
        {
            [DebuggerNonUserCode]
            get { return this._observer; }
            [DebuggerNonUserCode]
            set { this._observer = value; }
        }

        /// <summary>
        /// This implementation has no network endpoint. Host and Port return fixed values and
        /// ignore anything assigned to them.
        /// </summary>
        public override string Host
        {
            [DebuggerNonUserCode]
            get { return ("N/A"); }
            [DebuggerNonUserCode]
            set { }
        }

        [DebuggerNonUserCode]
        public override int Port
        {
            [DebuggerNonUserCode]
            get { return (-1); }
            [DebuggerNonUserCode]
            set { }
        }
        

        /// <summary>
        /// Lazily authenticates as the Rules component on first use and caches the result. Every
        /// later call returns the cached credentials without authenticating again.
        /// </summary>
        [DebuggerNonUserCode]
        internal SecurityCredentials GetComponentCredentials()
        {
            if (_generatedComponentCredentials != null)
            {
                return (_generatedComponentCredentials);
            }

            ComponentName componentName = CreateComponentName();
            using (Security.Security security = SecurityFactory.GetInstance())
            {
                _generatedComponentCredentials = security.Authenticate(componentName);
            }

            return (_generatedComponentCredentials);
        }

        /// <summary>
        /// Returns the credentials stored for the current thread. It throws
        /// CredentialsNotInContextException when this thread has no entry, for example when code
        /// runs outside a RulesSecure call.
        /// </summary>
        [DebuggerNonUserCode]
        internal SecurityCredentials GetClientCredentialsFromContext()
        {
            lock (ContextMapLock)
            {
                int threadId = SystemUtility.CurrentThreadId;
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    return (ThreadingContextMap[threadId]);
                }
                throw new CredentialsNotInContextException(CredentialsErrorCode.NoCredentialsInContext);
            }
        }

        /// <summary>
        /// Keyed by the current thread id, so each thread holds at most one entry and a second set
        /// on the same thread replaces the first.
        /// </summary>
        [DebuggerNonUserCode]
        internal void SetClientCredentialsInContext(SecurityCredentials credentials)
        {
            lock (ContextMapLock)
            {
                int threadId = SystemUtility.CurrentThreadId;
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    ThreadingContextMap.Remove(threadId);
                }
                ThreadingContextMap[threadId] = credentials;
            }
        }

        /// <summary>
        /// Does nothing when the current thread has no entry, so it can run in a finally block even
        /// if the set step never completed.
        /// </summary>
        [DebuggerNonUserCode]
        internal void RemoveClientCredentialsFromContext()
        {
            lock (ContextMapLock)
            {
                int threadId = SystemUtility.CurrentThreadId;
                if (ThreadingContextMap.ContainsKey(threadId))
                {
                    ThreadingContextMap.Remove(threadId);
                }
            }
        }

        /// <summary>
        /// The validation code is derived from the component name by ComponentEncryption, and the
        /// name and code pair is what Security.Authenticate receives.
        /// </summary>
        [DebuggerNonUserCode]
        private ComponentName CreateComponentName()
        {
            string validationComponentName = "Rules";
            string validationCode = ComponentEncryption.CreateComponentPassword(validationComponentName);
            ComponentName componentName = new ComponentName(validationComponentName, validationCode);
            return (componentName);
        }
        
        /// <summary>
        /// No instance information is provided; callers get null.
        /// </summary>
        public override InstanceInformation GetInstanceInformation()
        {
            return null;
        }

        public override void Dispose()
        {
        }
    }
}
