/*
 * Records, in call order, which of four observer hooks RulesLocal calls: around creating a policy,
 * after finding one by query, and after a duplicate-criteria check. None of the overrides assigns
 * to the ref policies, so the observer test can check that the found policies arrive unchanged.
 */
using System.Collections.Generic;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;

namespace BrariVan.Tests
{
    // A caller's observer: records the Pre and Post calls it hears
    public class RecordingObserver : AbstractRulesObserver
    {
        /// <summary>
        /// There is one list per observer instance, unlike the interceptor's static list.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public override void PreCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Calls.Add("PreCreatePolicy");
        }

        public override void PostCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Calls.Add("PostCreatePolicy");
        }

        public override void PostTryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, ref RulesPolicy resultPolicy)
        {
            Calls.Add("PostTryGetPolicy");
        }

        public override void PostIsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, ref RulesPolicy duplicatePolicy)
        {
            Calls.Add("PostIsDuplicatePolicyCriteria");
        }
    }
}
