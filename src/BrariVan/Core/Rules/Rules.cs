/*
 * Abstract base for a Rules implementation. It declares the policy calls, the observer and
 * host/port properties, and the lifetime calls from IFrameworkComponent. Its two static fields are
 * shared by all implementations: a logging category and a ConfigurationManager for the Rules
 * settings section, whose DeploymentSpec names the implementation and interceptor classes.
 */
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Configuration;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Core.Rules
{
    // The public API of the Rules component
    public abstract class Rules : IComponentImpl, IFrameworkComponent
    {
        public static readonly LoggingCategory ServiceLoggingCategory = new LoggingCategory("Rules");

        /// <summary>
        /// Bound to the Rules section of BrariVan.config.xml; each DeploymentSpec read builds a new
        /// spec from that section's parameter.
        /// </summary>
        public static readonly ConfigurationManager ConfigurationManager = new ConfigurationManager("Rules");

        #region Public Properties

        /// <summary>
        /// The hooks object for this instance; AbstractRulesObserver's empty defaults let a caller
        /// override only the hooks it needs.
        /// </summary>
        public abstract AbstractRulesObserver Observer { get; set; }

        public abstract string Host { get; set; }

        /// <summary>
        /// An int here, while InstanceInformation keeps its port as text.
        /// </summary>
        public abstract int Port { get; set; }

        #endregion

        #region Public Methods

        public abstract InstanceInformation GetInstanceInformation();

        public abstract ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs);

        public abstract ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs);

        public abstract ExecutionResult ExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery);

        public abstract RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery);

        public abstract bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy);

        public abstract void PersistPolicy(DBSession dbSession, RulesPolicy policy);

        public abstract void DeletePolicy(DBSession dbSession, RulesPolicy policy);

        public abstract RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy);

        public abstract bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy);

        public abstract bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy);

        public abstract bool HavePoliciesBeenCreated(DBSession dbSession, string context);

        public abstract void ForcePolicyCacheStaleCheck(string context);

        /// <summary>
        /// Abstract here as well as required by IDisposable through IFrameworkComponent, so each
        /// implementation supplies its own.
        /// </summary>
        public abstract void Dispose();

        #endregion

        #region Lifetime Methods

        /// <summary>
        /// initData is an untyped object; the example passes the SecurityCredentials returned by
        /// Security.Authenticate.
        /// </summary>
        public abstract void OnInit(object initData);

        public abstract void OnReinit(object initData);

        public abstract void OnRegister();

        public abstract void OnDispose();

        public abstract void OnRelease();

        #endregion
    }
}
