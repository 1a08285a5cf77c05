using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Core.Rules
{
    // The engine of one context: keeps the context's policies in a cache and executes their rules
    internal sealed class ContextAuthority
    {
        /// <summary>
        /// One authority per context name, shared by the whole process. Under a race GetOrAdd may
        /// build a spare instance, but only one is ever stored and returned.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ContextAuthority> Authorities =
            new ConcurrentDictionary<string, ContextAuthority>();

        private readonly string _context;

        // The context's policies by Id; null until they are read from the database again
        private ConcurrentDictionary<int, RulesPolicy> _policies = null;

        // Loads and clears of the cache take turns, so no reader sees it cleared midway or loaded twice
        private readonly object _policiesLock = new object();

        private ContextAuthority(string context)
        {
            _context = context;
        }

        // The credentials are the component's own, obtained by authenticating it
        public static ContextAuthority GetContextAuthority(string context, SecurityCredentials credentials)
        {
            return Authorities.GetOrAdd(context, name => new ContextAuthority(name));
        }

        private ConcurrentDictionary<int, RulesPolicy> Policies
        {
            get
            {
                lock (_policiesLock)
                {
                    if (_policies == null)
                    {
                        using (DataAccessFactory daFactory = DataAccessFactory.GetInstance())
                        using (DBSession dbSession = daFactory.CreateDBSession())
                        {
                            // ToDictionary throws on two policies with the same Id. The field then
                            // stays null, so the next read tries the load again.
                            _policies = new ConcurrentDictionary<int, RulesPolicy>(
                                RulesPolicyDAO.Instance().FindPoliciesByContext(dbSession, _context).ToDictionary(policy => policy.Id));
                        }
                    }

                    return _policies;
                }
            }
        }

        #region Reads

        public RulesPolicy GetPolicy(int policyId)
        {
            RulesPolicy policy;
            if (!Policies.TryGetValue(policyId, out policy))
            {
                throw new RulesException(ErrorCode.PolicyNotFound, "Policy " + policyId + " in context " + _context);
            }

            return policy;
        }

        // Every policy whose criteria hold each name and value of the query
        public RulesPolicyCollection FindPolicies(PolicyQuery policyQuery)
        {
            RulesPolicyCollection policies = new RulesPolicyCollection();
            // An empty query matches every policy. A criterion whose name the policy lacks rules
            // the policy out, and values are compared as exact strings.
            policies.AddRange(Policies.Values.Where(policy => policyQuery.All(criterion =>
                policy.PolicyCriteria.TryGetValue(criterion.Key, out string value) && value == criterion.Value)));
            return policies;
        }

        public bool TryGetPolicy(PolicyQuery policyQuery, ref RulesPolicy resultPolicy)
        {
            RulesPolicyCollection policies = FindPolicies(policyQuery);
            if (policies.Count == 0)
            {
                return false;
            }

            // When several policies match, the first one the cache enumerates is returned. On no
            // match, resultPolicy is left as the caller passed it.
            resultPolicy = policies[0];
            return true;
        }

        // Evaluates the policy's expression, as a System.Data column expression, on the values of the rule arguments
        public ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
        {
            using (DataTable table = new DataTable())
            {
                foreach (KeyValuePair<string, object> argument in ruleArgs)
                {
                    // Each column takes the runtime type of its value, so a null argument value
                    // throws here. The keys are the names the expression refers to.
                    table.Columns.Add(argument.Key, argument.Value.GetType());
                }
                // A null name gives the column the table's default name. The expression must yield
                // a bool or the read below fails.
                DataColumn rule = table.Columns.Add(null, typeof(bool), policy.Expression);

                DataRow row = table.NewRow();
                foreach (KeyValuePair<string, object> argument in ruleArgs)
                {
                    row[argument.Key] = argument.Value;
                }
                table.Rows.Add(row);

                // The executed flag is always true here, because a policy was found and evaluated.
                return new ExecutionResult(policy.Name, policy.Id, ExecutionResultType.General, true, (bool)row[rule]);
            }
        }

        #endregion

        #region Writes

        public RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            // The database insert comes first and supplies the Id. If it throws, the cache is left
            // untouched.
            policy.Id = RulesPolicyDAO.Instance().InsertPolicy(dbSession, policy);
            // The getter may load from the database, and that load would already hold the new row.
            // This assignment replaces that copy with the caller's object.
            Policies[policy.Id] = policy;
            return policy;
        }

        public void PersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            RulesPolicyDAO.Instance().UpdatePolicy(dbSession, policy);
            Policies[policy.Id] = policy;
        }

        public void DeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            RulesPolicyDAO.Instance().DeletePolicy(dbSession, policy.Id);
            // A policy that is already missing from the cache is ignored.
            Policies.TryRemove(policy.Id, out _);
        }

        // The next read loads the context's policies from the database again, with what changed there meanwhile
        public void ForcePolicyCacheStaleCheck()
        {
            lock (_policiesLock)
            {
                // Clearing under the same lock the getter holds through its load means a load in
                // progress finishes before the cache is dropped.
                _policies = null;
            }
        }

        #endregion
    }
}
