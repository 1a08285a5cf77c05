/*
 * Singleton that counts stored policies: GetCreatedPolicyCount returns how many RulesPolicy rows
 * have the given context, 0 when none.
 */
using System;

using BrariVan.Core.DataAccess;
using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DAO
{
    public sealed class PolicyComponentDAO
    {
        private static readonly PolicyComponentDAO _instance = new PolicyComponentDAO();

        private PolicyComponentDAO()
        {
        }

        public static PolicyComponentDAO Instance()
        {
            return _instance;
        }

        public int GetCreatedPolicyCount(DBSession dbSession, string context)
        {
            using (SqliteCommand command = dbSession.CreateCommand("SELECT COUNT(*) FROM RulesPolicy WHERE Context = @p0", context))
            {
                // SQLite returns COUNT(*) as a 64-bit integer, so it is converted to int.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }
}
