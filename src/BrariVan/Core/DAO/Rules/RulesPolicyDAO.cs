/*
 * Singleton that stores RulesPolicy objects in the RulesPolicy table through a DBSession. Criteria
 * are kept in one JSON text column: writes serialize the PolicyCriteria dictionary and reads
 * deserialize it back as name/value pairs. Reads select by context, optionally narrowed by name,
 * and map each row to a new RulesPolicy. Writes insert and return the new Id, rewrite a row by Id,
 * or delete by Id.
 */
using System;
using System.Text.Json;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Rules;
using BrariVan.Core.DataAccess;
using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DAO.Rules
{
    public sealed class RulesPolicyDAO
    {
        private const string SelectPoliciesOfContext = "SELECT Id, Context, Name, Criteria, Expression FROM RulesPolicy WHERE Context = @p0";

        private static readonly RulesPolicyDAO _instance = new RulesPolicyDAO();

        private RulesPolicyDAO()
        {
        }

        public static RulesPolicyDAO Instance()
        {
            return _instance;
        }

        #region Reads

        public RulesPolicyCollection FindPoliciesByContext(DBSession dbSession, string context)
        {
            return ReadPolicies(dbSession.CreateCommand(SelectPoliciesOfContext, context));
        }

        public RulesPolicyCollection FindPoliciesByContextAndName(DBSession dbSession, string context, string name)
        {
            return ReadPolicies(dbSession.CreateCommand(SelectPoliciesOfContext + " AND Name = @p1", context, name));
        }

        private static RulesPolicyCollection ReadPolicies(SqliteCommand command)
        {
            RulesPolicyCollection policies = new RulesPolicyCollection();
            // ReadPolicies owns the command and disposes it with its reader after the last row; no
            // matching rows give an empty collection.
            using (command)
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Columns 0 to 4 follow the order of SelectPoliciesOfContext; Id can be set
                    // because its setter is internal.
                    policies.Add(new RulesPolicy
                    {
                        Id = reader.GetInt32(0),
                        Context = reader.GetString(1),
                        Name = reader.GetString(2),
                        PolicyCriteria = JsonSerializer.Deserialize<PolicyCriteria>(reader.GetString(3)),
                        Expression = reader.GetString(4)
                    });
                }
            }
            return policies;
        }

        #endregion

        #region Writes

        // Returns the Id the database gave the new policy
        public int InsertPolicy(DBSession dbSession, RulesPolicy policy)
        {
            // RETURNING makes the insert yield the new row's Id as a scalar; the policy passed in
            // keeps its old Id, so callers must use the return value.
            using (SqliteCommand command = dbSession.CreateCommand(
                "INSERT INTO RulesPolicy (Context, Name, Criteria, Expression) VALUES (@p0, @p1, @p2, @p3) RETURNING Id",
                policy.Context, policy.Name, JsonSerializer.Serialize(policy.PolicyCriteria), policy.Expression))
            {
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public void UpdatePolicy(DBSession dbSession, RulesPolicy policy)
        {
            // Every column but Id is rewritten from the object, and the row is chosen by the
            // object's Id.
            using (SqliteCommand command = dbSession.CreateCommand(
                "UPDATE RulesPolicy SET Context = @p0, Name = @p1, Criteria = @p2, Expression = @p3 WHERE Id = @p4",
                policy.Context, policy.Name, JsonSerializer.Serialize(policy.PolicyCriteria), policy.Expression, policy.Id))
            {
                command.ExecuteNonQuery();
            }
        }

        public void DeletePolicy(DBSession dbSession, int policyId)
        {
            using (SqliteCommand command = dbSession.CreateCommand("DELETE FROM RulesPolicy WHERE Id = @p0", policyId))
            {
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
