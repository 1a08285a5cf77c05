/*
 * Holds one SQLite connection, opened in the constructor and closed by Dispose, and builds
 * commands on it for the DAOs. Construction also runs the schema script, so a session can be
 * queried as soon as it exists. The constructor is internal, so outside callers get a session from
 * DataAccessFactory.
 */
using System;
using System.IO;

using Microsoft.Data.Sqlite;

namespace BrariVan.Core.DataAccess
{
    public sealed class DBSession : IDisposable
    {
        private readonly SqliteConnection _connection;

        internal DBSession(string connectionString)
        {
            _connection = new SqliteConnection(connectionString);
            _connection.Open();

            // Creates the schema shipped beside the assembly when it is missing
            using (SqliteCommand command = CreateCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"))))
            {
                command.ExecuteNonQuery();
            }
        }

        // Parameter values are bound to @p0, @p1, ... in their order
        internal SqliteCommand CreateCommand(string commandText, params object[] parameterValues)
        {
            SqliteCommand command = _connection.CreateCommand();
            command.CommandText = commandText;
            for (int index = 0; index < parameterValues.Length; index++)
            {
                // Example: CreateCommand(sql, "Example", 5) binds @p0 to "Example" and @p1 to 5.
                command.Parameters.AddWithValue("@p" + index, parameterValues[index]);
            }
            return command;
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
