/*
 * Example observer that writes one console line before and one after each of the three policy
 * writes: create, persist and delete. Each line carries the policy's name, and the line after
 * creation adds its Id. Every other hook keeps AbstractRulesObserver's empty body, so execute,
 * find, try-get, duplicate and count calls print nothing from here.
 */
using System;

using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using BrariVan.Core.Rules;

namespace BrariVan.Examples
{
    // Prints the Pre and Post of each write it hears
    internal sealed class PrintingObserver : AbstractRulesObserver
    {
        public override void PreCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PreCreatePolicy " + policy.Name);
        }

        public override void PostCreatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PostCreatePolicy " + policy.Name + ", Id " + policy.Id);
        }

        public override void PrePersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PrePersistPolicy " + policy.Name);
        }

        public override void PostPersistPolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PostPersistPolicy " + policy.Name);
        }

        public override void PreDeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PreDeletePolicy " + policy.Name);
        }

        public override void PostDeletePolicy(DBSession dbSession, RulesPolicy policy)
        {
            Console.WriteLine("  [observer] PostDeletePolicy " + policy.Name);
        }
    }
}
