// Stand-in for the VALRELIO runtime data service (VALRELIO.Runtime.DataService), which is not to be had:
// the data source name is a SQLite database file, and SelectDataSet runs the SQL on it with Microsoft.Data.Sqlite.
using System;
using System.Data;
using Microsoft.Data.Sqlite;

namespace VALRELIO.Runtime.DataService
{
    public static class GSqlDataAccessFactory
    {
        public static GSqlDataAccess GetDataAccess(string dataSourceName)
        {
            return new GSqlDataAccess(dataSourceName);
        }
    }

    public sealed class GSqlDataAccess : IDisposable
    {
        private readonly SqliteConnection connection;

        public GSqlDataAccess(string dataSourceName)
        {
            this.connection = new SqliteConnection("Data Source=" + dataSourceName);
        }

        public void OpenDatabase()
        {
            this.connection.Open();
        }

        public DataSet SelectDataSet(string sql)
        {
            var result = new DataSet();
            var table = result.Tables.Add();

            using (var command = this.connection.CreateCommand())
            {
                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
            }
            return result;
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }
}
