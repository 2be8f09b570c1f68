// Stand-in for System.Data.SqlClient.SqlBulkCopy (SQL Server only), compiled into the business layer so
// the compiler prefers it (CS0436). It copies a DataTable into the named MariaDB table by column order
// through MySqlConnector's MySqlBulkCopy, leaving the identity column CVE_ENC to the server. BIT columns
// are loaded through a variable (LOAD DATA would read the text "1" as a character, not a bit).
using System;
using System.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    public sealed class SqlBulkCopy : IDisposable
    {
        private readonly string connectionString;

        public SqlBulkCopy(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public string DestinationTableName { get; set; }
        public int BulkCopyTimeout { get; set; }

        public void WriteToServer(DataTable table)
        {
            var builder = new MySqlConnectionStringBuilder(connectionString) { AllowLoadLocalInfile = true };
            using (var connection = new MySqlConnection(builder.ConnectionString))
            {
                connection.Open();
                var copy = new MySqlBulkCopy(connection) { DestinationTableName = DestinationTableName, BulkCopyTimeout = BulkCopyTimeout };
                using (var command = new MySqlCommand("SELECT * FROM " + DestinationTableName + " LIMIT 0", connection))
                using (var destination = command.ExecuteReader())
                {
                    for (int i = 0; i < table.Columns.Count && i < destination.FieldCount; i++)
                    {
                        string column = destination.GetName(i);
                        if (column == "CVE_ENC")
                            continue;
                        if (destination.GetDataTypeName(i) == "BIT")
                            copy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(i, "@bit" + i, "`" + column + "` = CAST(@bit" + i + " AS UNSIGNED)"));
                        else
                            copy.ColumnMappings.Add(new MySqlBulkCopyColumnMapping(i, column));
                    }
                }
                copy.WriteToServer(table);
            }
        }

        public void Close() { }

        public void Dispose() { }
    }
}
