/*
 * Exercises the rules component end to end through RulesLocal. Each test authenticates the
 * component, initializes it and opens a database session. It then creates policies through the
 * component and checks the outcome against the component's lookups, direct DAO reads, and the
 * recording interceptor and observer. Helper-made policies carry the criteria Region=North and
 * Product=their name. Rule arguments hold a single integer Amount, so expressions such as "Amount
 * > 100" decide each rule result.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DAO.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;
using BrariVan.Core.Rules.RulesImpl;
using BrariVan.Core.Security;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Encryption;
using Xunit;

namespace BrariVan.Tests
{
    // Each test calls RulesLocal as a caller does, on the settings' database file, in a context of its own
    public sealed class RulesLocalTests : IDisposable
    {
        /// <summary>
        /// A GUID in the context name keeps policies from other tests or earlier runs on the same
        /// database out of this test's lookups, so even an empty query sees only this test's
        /// policies.
        /// </summary>
        private readonly string _context = "Test " + Guid.NewGuid();
        private readonly RulesLocal _rules = new RulesLocal();
        private readonly DataAccessFactory _daFactory = DataAccessFactory.GetInstance();
        private readonly DBSession _dbSession;

        public RulesLocalTests()
        {
            // The interceptor's list is static and survives between tests. Clearing it just before
            // OnInit makes each test's list begin with that test's own OnInit.
            RecordingInterceptor.Calls.Clear();
            // OnInit receives the credentials returned by authenticating the "Tests" component
            // with its generated password.
            _rules.OnInit(Authenticate(ComponentEncryption.CreateComponentPassword("Tests")));
            _dbSession = _daFactory.CreateDBSession();
        }

        public void Dispose()
        {
            _rules.Dispose();
            // The session came from the factory, so it is disposed before the factory is.
            _dbSession.Dispose();
            _daFactory.Dispose();
        }

        #region Operations

        [Fact]
        public void OnInit_StartsTheImplementationBehindTheInterceptorOfTheSettings()
        {
            Assert.Equal(new[] { "OnInit" }, RecordingInterceptor.Calls);
            // An empty PolicyQuery has no criterion that can fail, so it matches every policy in
            // the context; an empty result means the fresh context holds none.
            Assert.Empty(_rules.FindPolicies(_dbSession, _context, new PolicyQuery()));
        }

        [Fact]
        public void CreatePolicy_StoresItWithItsId()
        {
            RulesPolicy policy = CreatePolicy("Gold", "Amount > 100");

            // Reading straight through the DAO rather than the component checks what reached the
            // database.
            RulesPolicy stored = Assert.Single(RulesPolicyDAO.Instance().FindPoliciesByContextAndName(_dbSession, _context, "Gold"));
            // The tuple lets one assertion cover the assigned Id, the Region criterion set by the
            // helper, and the stored expression.
            Assert.Equal((policy.Id, "North", "Amount > 100"), (stored.Id, stored.PolicyCriteria["Region"], stored.Expression));
        }

        [Fact]
        public void FindPolicies_AndTryGetPolicy_MatchEachNameAndValueOfTheQuery()
        {
            RulesPolicy gold = CreatePolicy("Gold", "Amount > 100");
            CreatePolicy("Silver", "Amount > 10");
            RulesPolicy found;

            // Gold and Silver both carry Region=North, so this one-criterion query matches two
            // policies.
            Assert.Equal(2, _rules.FindPolicies(_dbSession, _context, new PolicyQuery { { "Region", "North" } }).Count);
            Assert.Empty(_rules.FindPolicies(_dbSession, _context, new PolicyQuery { { "Region", "South" } }));
            // Every criterion must match. Silver has Product=Silver, so only Gold fits North plus
            // Gold.
            Assert.True(_rules.TryGetPolicy(_dbSession, _context, new PolicyQuery { { "Region", "North" }, { "Product", "Gold" } }, out found));
            Assert.Equal(gold.Id, found.Id);
            // No policy has Product=Bronze, so TryGetPolicy returns false.
            Assert.False(_rules.TryGetPolicy(_dbSession, _context, new PolicyQuery { { "Product", "Bronze" } }, out found));
        }

        [Fact]
        public void ExecutePolicy_EvaluatesTheRuleOnTheArguments_ByPolicyByIdAndByQuery()
        {
            RulesPolicy policy = CreatePolicy("Gold", "Amount > 100");

            // 150 > 100 holds, so the rule gives true. The by-Id call below uses 50, which fails
            // the same rule.
            Assert.True(_rules.ExecutePolicy(policy, Amount(150)).RuleResult);
            Assert.False(_rules.ExecutePolicy(_context, policy.Id, Amount(50)).RuleResult);
            // The query overload finds the policy by Product=Gold and reports its name, its Id,
            // that it was executed, and the rule's true result.
            ExecutionResult result = _rules.ExecutePolicy(_context, Amount(150), new PolicyQuery { { "Product", "Gold" } });
            Assert.Equal(("Gold", policy.Id, true, true), (result.PolicyName, result.PolicyId, result.IsPolicyExecuted, result.RuleResult));
        }

        [Fact]
        public void PersistPolicy_WritesTheChangeThatLaterCallsSee()
        {
            RulesPolicy policy = CreatePolicy("Gold", "Amount > 100");
            policy.Expression = "Amount > 1000";
            _rules.PersistPolicy(_dbSession, policy);

            // Under the new threshold 150 > 1000 fails, showing that the by-Id lookup uses the
            // persisted expression and not the old one.
            Assert.False(_rules.ExecutePolicy(_context, policy.Id, Amount(150)).RuleResult);
            Assert.Equal("Amount > 1000", RulesPolicyDAO.Instance().FindPoliciesByContextAndName(_dbSession, _context, "Gold")[0].Expression);
        }

        [Fact]
        public void DeletePolicy_RemovesItFromTheDatabaseAndTheLookUps()
        {
            RulesPolicy policy = CreatePolicy("Gold", "Amount > 100");
            _rules.DeletePolicy(_dbSession, policy);

            // After deletion, both the empty-query lookup and HavePoliciesBeenCreated report the
            // context as empty.
            Assert.Empty(_rules.FindPolicies(_dbSession, _context, new PolicyQuery()));
            Assert.False(_rules.HavePoliciesBeenCreated(_dbSession, _context));
        }

        [Fact]
        public void IsDuplicate_FindsAnotherPolicyWithTheSameCriteriaOrName_NeverItself()
        {
            RulesPolicy gold = CreatePolicy("Gold", "Amount > 100");
            // The copy shares Gold's name and criteria object but keeps the default Id of 0, so it
            // stands for a second policy that would clash with Gold.
            RulesPolicy copy = new RulesPolicy { Context = _context, Name = "Gold", PolicyCriteria = gold.PolicyCriteria };
            RulesPolicy duplicate;

            Assert.True(_rules.IsDuplicatePolicyCriteria(_dbSession, copy, out duplicate));
            Assert.Equal(gold.Id, duplicate.Id);
            Assert.True(_rules.IsDuplicatePolicyName(_dbSession, copy));
            // Gold checked against itself finds no duplicate, because its only match is itself.
            Assert.False(_rules.IsDuplicatePolicyCriteria(_dbSession, gold, out duplicate));
            Assert.False(_rules.IsDuplicatePolicyName(_dbSession, gold));
        }

        [Fact]
        public void HavePoliciesBeenCreated_OnlyOnceTheContextHasOne()
        {
            Assert.False(_rules.HavePoliciesBeenCreated(_dbSession, _context));
            CreatePolicy("Gold", "Amount > 100");
            Assert.True(_rules.HavePoliciesBeenCreated(_dbSession, _context));
        }

        [Fact]
        public void ForcePolicyCacheStaleCheck_ShowsAChangeMadeOutsideTheComponent()
        {
            RulesPolicy policy = CreatePolicy("Gold", "Amount > 100");
            // A separate session and a direct DAO update change the database without going through
            // the component, so the component is not told of the change.
            using (DBSession otherSession = _daFactory.CreateDBSession())
            {
                RulesPolicy outside = RulesPolicyDAO.Instance().FindPoliciesByContextAndName(otherSession, _context, "Gold")[0];
                outside.Expression = "Amount > 1000";
                RulesPolicyDAO.Instance().UpdatePolicy(otherSession, outside);
            }

            // The result is still true: the component keeps answering with the expression it held
            // before, and 150 > 100.
            Assert.True(_rules.ExecutePolicy(_context, policy.Id, Amount(150)).RuleResult);
            _rules.ForcePolicyCacheStaleCheck(_context);
            // After the forced check, the next lookup sees "Amount > 1000", so 150 fails.
            Assert.False(_rules.ExecutePolicy(_context, policy.Id, Amount(150)).RuleResult);
        }

        [Fact]
        public void Observer_HearsPreAndPost_AndLeavesThePolicyFound()
        {
            RecordingObserver observer = new RecordingObserver();
            // The observer is set before the create, so the create's Pre and Post hooks are
            // recorded too.
            _rules.Observer = observer;
            RulesPolicy gold = CreatePolicy("Gold", "Amount > 100");
            RulesPolicy found, duplicate;

            Assert.True(_rules.TryGetPolicy(_dbSession, _context, new PolicyQuery { { "Product", "Gold" } }, out found));
            Assert.True(_rules.IsDuplicatePolicyCriteria(_dbSession, new RulesPolicy { Context = _context, PolicyCriteria = gold.PolicyCriteria }, out duplicate));
            Assert.Equal((gold.Id, gold.Id), (found.Id, duplicate.Id));
            // Only the four overridden hooks record anything, so the list shows Pre and Post
            // around the create and only the Post hooks for the two lookups.
            Assert.Equal(new[] { "PreCreatePolicy", "PostCreatePolicy", "PostTryGetPolicy", "PostIsDuplicatePolicyCriteria" }, observer.Calls);
        }

        [Fact]
        public void Interceptor_NamedInTheSettings_SeesTheCalls()
        {
            CreatePolicy("Gold", "Amount > 100");
            // The interceptor records OnInit from the constructor and then the create. Of the
            // operations, RecordingInterceptor overrides only CreatePolicy.
            Assert.Equal(new[] { "OnInit", "CreatePolicy" }, RecordingInterceptor.Calls);
        }

        [Fact]
        public void GetInstanceInformation_DescribesTheLocalInstance()
        {
            InstanceInformation information = _rules.GetInstanceInformation();
            Assert.Equal(("BrariVan.Core.Rules.RulesImpl.RulesImpl", "Local", typeof(RulesLocal).Assembly.GetName().Version.ToString()),
                         (information.ImplementationClass, information.InstanceType, information.Version));
        }

        [Fact]
        public void Lifetime_ReinitializesTheImplementation_AndPassesTheRestThroughTheInterceptor()
        {
            StringWriter log = new StringWriter();
            TraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            // The trace listener is attached only around OnReinit, which writes the reinitializing
            // message checked below. It is removed straight after so it does not outlive the test.
            _rules.OnReinit(null);
            Trace.Listeners.Remove(listener);
            _rules.OnRegister();
            _rules.OnRelease();
            // Disposing here, before the assertion, puts OnDispose into the list. The teardown's
            // Dispose comes after the check.
            _rules.Dispose();

            Assert.Contains("Reinitializing Rules Service", log.ToString());
            // OnReinit is absent from the list because RecordingInterceptor does not override it.
            Assert.Equal(new[] { "OnInit", "OnRegister", "OnRelease", "OnDispose" }, RecordingInterceptor.Calls);
        }

        [Fact]
        public void Errors_AFrameworkExceptionPassesUnchanged_AnyOtherComesWrapped()
        {
            // Id -5 matches no policy. The resulting RulesException reaches the caller as it is,
            // with no inner exception.
            RulesException unknownId = Assert.Throws<RulesException>(() => _rules.ExecutePolicy(_context, -5, Amount(1)));
            Assert.Null(unknownId.InnerException);

            // "Amount >" is stored without complaint but is incomplete as a column expression.
            // Evaluating it throws a System.Data exception, which arrives wrapped in a
            // RulesException.
            RulesPolicy broken = CreatePolicy("Broken", "Amount >");
            Assert.IsAssignableFrom<DataException>(Assert.Throws<RulesException>(() => _rules.ExecutePolicy(broken, Amount(1))).InnerException);
        }

        #endregion

        #region Rules and Error Paths

        [Fact]
        public void ExecutePolicy_ByAQueryMatchingNothing_GivesTheNotFoundResult()
        {
            ExecutionResult result = _rules.ExecutePolicy(_context, Amount(150), new PolicyQuery { { "Product", "None" } });
            // A query matching nothing gives a result rather than an exception: an empty name, Id
            // -1, and both flags false.
            Assert.Equal(("", -1, false, false), (result.PolicyName, result.PolicyId, result.IsPolicyExecuted, result.RuleResult));
        }

        [Fact]
        public void LookUps_RefuseANullSessionContextOrQuery()
        {
            // Each null argument reaches the caller as a RulesException wrapping
            // ArgumentNullException.
            Assert.IsType<ArgumentNullException>(Assert.Throws<RulesException>(() => _rules.FindPolicies(null, _context, new PolicyQuery())).InnerException);
            Assert.IsType<ArgumentNullException>(Assert.Throws<RulesException>(() => _rules.FindPolicies(_dbSession, null, new PolicyQuery())).InnerException);
            Assert.IsType<ArgumentNullException>(Assert.Throws<RulesException>(() => _rules.TryGetPolicy(_dbSession, _context, null, out _)).InnerException);
        }

        [Fact]
        public void Authenticate_RefusesAWrongPassword()
        {
            Assert.Throws<BaseException>(() => Authenticate("Wrong"));
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Authenticates as the "Tests" component through the security factory and disposes the
        /// security object afterwards. A wrong password throws a BaseException.
        /// </summary>
        private static SecurityCredentials Authenticate(string password)
        {
            using (Security security = SecurityFactory.GetInstance())
            {
                return security.Authenticate(new ComponentName("Tests", password));
            }
        }

        private RulesPolicy CreatePolicy(string name, string expression)
        {
            // The collection initializer adds to the PolicyCriteria that RulesPolicy already
            // creates instead of assigning a new one. Region=North and Product=name are what the
            // query tests rely on.
            return _rules.CreatePolicy(_dbSession, new RulesPolicy
            {
                Context = _context,
                Name = name,
                PolicyCriteria = { { "Region", "North" }, { "Product", name } },
                Expression = expression
            });
        }

        private RuleArgs Amount(int amount)
        {
            // The value is an int, so the rule's Amount column is typed as an integer and compares
            // numerically.
            RuleArgs ruleArgs = new RuleArgs { { "Amount", amount } };
            // The arguments also carry the test's session.
            ruleArgs.DBSession = _dbSession;
            return ruleArgs;
        }

        #endregion
    }
}
