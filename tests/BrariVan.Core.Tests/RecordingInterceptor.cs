/*
 * Subclasses RulesInterceptor so that each overridden hook appends its own name to a shared list
 * before passing the call on to the base hook. This lets the tests check which of these hooks ran
 * and in what order.
 */
using System.Collections.Generic;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;

namespace BrariVan.Tests
{
    // The interceptor the tests' settings name: records the calls it sees, then passes them on
    public class RecordingInterceptor : RulesInterceptor
    {
        /// <summary>
        /// The list is static so the tests can read it without holding the interceptor instance.
        /// RulesLocalTests clears it before each test initializes the component.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public override void OnInit(SecurityCredentials credentials)
        {
            Calls.Add("OnInit");
            base.OnInit(credentials);
        }

        public override RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Calls.Add("CreatePolicy");
            return base.CreatePolicy(dbSession, policy);
        }

        public override void OnRegister()
        {
            Calls.Add("OnRegister");
            base.OnRegister();
        }

        public override void OnDispose()
        {
            Calls.Add("OnDispose");
            base.OnDispose();
        }

        public override void OnRelease()
        {
            Calls.Add("OnRelease");
            base.OnRelease();
        }
    }
}
