/*
 * Creates DB sessions from the ConnectionString attribute of the Database parameter in the
 * DataAccess section. Each CreateDBSession call opens a new connection; the factory holds nothing
 * to dispose.
 */
using System;

using BrariVan.Core.Configuration;

namespace BrariVan.Core.DataAccess
{
    public sealed class DataAccessFactory : IDisposable
    {
        private DataAccessFactory()
        {
        }

        public static DataAccessFactory GetInstance()
        {
            return new DataAccessFactory();
        }

        public DBSession CreateDBSession()
        {
            return new DBSession(ConfigurationSection.GetSection("DataAccess").GetParameter("Database").GetAttribute("ConnectionString").Value);
        }

        public void Dispose()
        {
        }
    }
}
