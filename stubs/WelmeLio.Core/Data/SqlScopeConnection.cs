// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using Microsoft.Data.SqlClient;
using Npgsql;
using WelmeLio.Core.Data.Schema.Model;

namespace WelmeLio.Core.Data.Schema.Model
{
    public class TableReference
    {
        public enum StorageType
        {
            Table,
            View
        }

        public StorageType Type { get; set; }

        public string Schema { get; set; }

        public string Name { get; set; }
    }
}

namespace WelmeLio.Core.Data.FactorySql
{
    /// <summary>
    /// An open connection to a SQL Server database (Microsoft.Data.SqlClient). When the environment variable
    /// WELMELIO_SQL_POSTGRES holds an Npgsql connection string, the database of that name on that PostgreSQL
    /// server is opened instead (the server name is then not used).
    /// </summary>
    public class SqlScopeConnection : IDisposable
    {
        public const string PostgresSetting = "WELMELIO_SQL_POSTGRES";

        private readonly DbConnection _connection;

        private SqlScopeConnection(DbConnection connection)
        {
            _connection = connection;
            _connection.Open();
        }

        internal DbConnection Connection => _connection;

        public static SqlScopeConnection OpenDataBase(string server, string database)
        {
            return Open(server, database, null, null);
        }

        public static SqlScopeConnection OpenDataBase(string server, string database, string user, string password)
        {
            return Open(server, database, user, password);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        private static SqlScopeConnection Open(string server, string database, string user, string password)
        {
            string postgres = Environment.GetEnvironmentVariable(PostgresSetting);
            if (!string.IsNullOrEmpty(postgres))
            {
                NpgsqlConnectionStringBuilder pgBuilder = new NpgsqlConnectionStringBuilder(postgres) { Database = database };
                if (user != null)
                {
                    pgBuilder.Username = user;
                    pgBuilder.Password = password;
                }
                return new SqlScopeConnection(new NpgsqlConnection(pgBuilder.ConnectionString));
            }

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database };
            if (user == null)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = user;
                builder.Password = password;
            }
            return new SqlScopeConnection(new SqlConnection(builder.ConnectionString));
        }
    }
}

namespace WelmeLio.Core.Data.Persistance.CRM.Extensions
{
    public static class SqlScopeConnectionExtensions
    {
        /// <summary>
        /// the tables and views of the database, from INFORMATION_SCHEMA.TABLES
        /// </summary>
        public static IEnumerable<TableReference> ListTables(this FactorySql.SqlScopeConnection scopeConnection)
        {
            List<TableReference> tables = new List<TableReference>();
            using (DbCommand command = scopeConnection.Connection.CreateCommand())
            {
                command.CommandText =
                    "SELECT TABLE_TYPE, TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES " +
                    "WHERE TABLE_SCHEMA NOT IN ('pg_catalog', 'information_schema') ORDER BY TABLE_SCHEMA, TABLE_NAME";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Add(new TableReference
                        {
                            Type = reader.GetString(0) == "VIEW" ? TableReference.StorageType.View : TableReference.StorageType.Table,
                            Schema = reader.GetString(1),
                            Name = reader.GetString(2)
                        });
                    }
                }
            }
            return tables;
        }
    }
}

namespace WelmeLio.Core.Encrypt
{
    /// <summary>
    /// The maker's password scheme is not known: this stand-in stores a password as the Base64 of its UTF-8 bytes.
    /// </summary>
    public static class PasswordHelper
    {
        public static string DecryptString(string encrypted)
        {
            return string.IsNullOrEmpty(encrypted) ? encrypted : Encoding.UTF8.GetString(Convert.FromBase64String(encrypted));
        }
    }
}
