// Stand-in for PROCNASA's SqlHelper (SQL Server): runs the product's T-SQL on MariaDB through MySqlConnector.
// TEMPORARY SKELETON: the T-SQL rewrite is being written.
using System.Data;
using MySqlConnector;

namespace LORVAVEX.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        public static DataTable ExecuteDatatable(string sql, string connectionString)
        {
            return ExecuteDatatable(sql, connectionString, 30);
        }

        public static DataTable ExecuteDatatable(string sql, string connectionString, int timeout)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = new MySqlCommand(sql, cn) { CommandTimeout = timeout })
            {
                cn.Open();
                var dt = new DataTable();
                using (var rd = cmd.ExecuteReader()) dt.Load(rd);
                return dt;
            }
        }

        public static int ExecuteNonQuery(string sql, string connectionString)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = new MySqlCommand(sql, cn))
            {
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, string connectionString)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = new MySqlCommand(sql, cn))
            {
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }
    }
}
