/*
 * Runs the Rules API end to end as a client. It authenticates with Security and initializes a
 * RulesLocal with the credentials and a printing observer. It then creates two policies, counts
 * and finds them, and runs them in each of the three ExecutePolicy forms. Last, it updates one,
 * checks an unsaved copy for duplicates and deletes both. One DBSession from DataAccessFactory is
 * passed to every call that takes a session, and Amount also carries it inside each RuleArgs.
 */
using System;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.Rules.RulesImpl;
using BrariVan.Core.Security;
using BrariVan.Framework.Component;
using BrariVan.Utility.Encryption;

namespace BrariVan.Examples
{
    // Uses the Rules library as a caller does, and prints each step and what came back
    internal static class Program
    {
        /// <summary>
        /// Every policy made by NewPolicy, and every count, find and run by Id or query below, uses
        /// this one context.
        /// </summary>
        private const string Context = "Example";

        private static void Main()
        {
            SecurityCredentials credentials;
            // Security is needed only to authenticate and is disposed before any Rules call; the
            // credentials it returned are kept past that.
            using (Security security = SecurityFactory.GetInstance())
            {
                // The password is built by the same ComponentEncryption call that
                // Security.Authenticate compares against for this name, so the check passes as
                // long as that call gives the same value for the same name.
                credentials = security.Authenticate(new ComponentName("Example", ComponentEncryption.CreateComponentPassword("Example")));
            }

            using (RulesLocal rules = new RulesLocal())
            using (DataAccessFactory daFactory = DataAccessFactory.GetInstance())
            using (DBSession dbSession = daFactory.CreateDBSession())
            {
                // The observer is set before any create, persist or delete, so its hooks can be
                // heard around each of them.
                rules.Observer = new PrintingObserver();
                rules.OnInit(credentials);
                InstanceInformation information = rules.GetInstanceInformation();
                Console.WriteLine("Instance: {0}, {1}, version {2}", information.ImplementationClass, information.InstanceType, information.Version);

                Console.WriteLine("Policies created before: " + rules.HavePoliciesBeenCreated(dbSession, Context));
                // The policies returned by CreatePolicy are kept, and gold.Id is read from the
                // returned object for the by-Id runs and deletes.
                RulesPolicy gold = rules.CreatePolicy(dbSession, NewPolicy("Gold", "Amount > 100"));
                RulesPolicy silver = rules.CreatePolicy(dbSession, NewPolicy("Silver", "Amount > 10 AND Amount <= 100"));
                Console.WriteLine("Policies created after: " + rules.HavePoliciesBeenCreated(dbSession, Context));

                // NewPolicy gave both policies Region=North, so this query fits both; it runs
                // again after the deletes.
                PolicyQuery northQuery = new PolicyQuery { { "Region", "North" } };
                Console.WriteLine("Found for Region=North: " + rules.FindPolicies(dbSession, Context, northQuery).Count);

                // The three ways to choose a policy are by object, by context and Id, and by
                // context and a criteria query; Product values equal the names NewPolicy copied,
                // and no policy here has Product=Bronze.
                Print("Gold by policy, Amount 150", rules.ExecutePolicy(gold, Amount(dbSession, 150)));
                Print("Gold by Id, Amount 50", rules.ExecutePolicy(Context, gold.Id, Amount(dbSession, 50)));
                PolicyQuery silverQuery = new PolicyQuery { { "Product", "Silver" } };
                Print("Product=Silver, Amount 50", rules.ExecutePolicy(Context, Amount(dbSession, 50), silverQuery));
                Print("Product=Silver, Amount 500", rules.ExecutePolicy(Context, Amount(dbSession, 500), silverQuery));
                Print("Product=Bronze, Amount 50", rules.ExecutePolicy(Context, Amount(dbSession, 50), new PolicyQuery { { "Product", "Bronze" } }));

                // Amount 150 passes the old bound of 100 but not the new bound of 1000, so the
                // by-Id run below shows whether the persisted expression is used.
                gold.Expression = "Amount > 1000";
                rules.PersistPolicy(dbSession, gold);
                Print("Gold updated to Amount > 1000, by Id, Amount 150", rules.ExecutePolicy(Context, gold.Id, Amount(dbSession, 150)));

                // copy is never created. It shares gold's Context and Name and has equal criteria
                // (Region=North, Product=Gold), differing only in Expression.
                RulesPolicy copy = NewPolicy("Gold", "Amount > 0");
                RulesPolicy duplicate;
                Console.WriteLine("Copy of Gold has a duplicate name: " + rules.IsDuplicatePolicyName(dbSession, copy));
                Console.WriteLine("Copy of Gold has duplicate criteria: {0} (of Id {1})",
                                  rules.IsDuplicatePolicyCriteria(dbSession, copy, out duplicate), duplicate.Id);

                rules.DeletePolicy(dbSession, gold);
                rules.DeletePolicy(dbSession, silver);
                Console.WriteLine("Found for Region=North after deleting both: " + rules.FindPolicies(dbSession, Context, northQuery).Count);
            }
        }

        /// <summary>
        /// Builds an unsaved policy in Context whose Product criterion equals its name; Id stays at
        /// 0 until the store assigns one.
        /// </summary>
        private static RulesPolicy NewPolicy(string name, string expression)
        {
            return new RulesPolicy
            {
                Context = Context,
                Name = name,
                PolicyCriteria = { { "Region", "North" }, { "Product", name } },
                Expression = expression
            };
        }

        /// <summary>
        /// Puts the integer under Amount, the one name every expression here compares, and attaches
        /// the session.
        /// </summary>
        private static RuleArgs Amount(DBSession dbSession, int amount)
        {
            RuleArgs ruleArgs = new RuleArgs { { "Amount", amount } };
            ruleArgs.DBSession = dbSession;
            return ruleArgs;
        }

        private static void Print(string step, ExecutionResult result)
        {
            Console.WriteLine("{0}: policy '{1}' (Id {2}) executed: {3}, rule gave: {4}",
                              step, result.PolicyName, result.PolicyId, result.IsPolicyExecuted, result.RuleResult);
        }
    }
}
