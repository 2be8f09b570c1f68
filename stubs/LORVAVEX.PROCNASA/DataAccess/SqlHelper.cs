// Stand-in for PROCNASA's SqlHelper (SQL Server): runs the product's T-SQL on MariaDB through MySqlConnector.
// Before running, the T-SQL constructs the product uses are rewritten to MariaDB by the rule list below
// (string literals are set aside first, so the rules never touch their contents).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace LORVAVEX.PROCNASA.DataAccess
{
    public static class SqlHelper
    {
        #region Reescritura T-SQL -> MariaDB

        // A string literal set aside while the rules run: \u0001<index>\u0002.
        private const string Literal = "\u0001\\d+\u0002";

        private static readonly KeyValuePair<string, string>[] Reglas =
        {
            R(@"\bIF\s+OBJECT_ID\s*\(\s*(" + Literal + @")\s*\)\s+IS\s+NOT\s+NULL\s+DROP\s+TABLE\b", "DROP TABLE IF EXISTS"),
            R(@"\bOBJECT_ID\s*\(\s*(" + Literal + @")\s*\)\s+IS\s+NOT\s+NULL",                    // IF OBJECT_ID('t') IS NOT NULL
                "EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = $1)"),
            R(@"\bInformation_Schema\.Columns\s+WHERE\b", "information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND"),
            R(@"\s*\bON\s+\[PRIMARY\](\s+TEXTIMAGE_ON\s+\[PRIMARY\])?", ""),
            R(@"\[dbo\]\.", ""),
            R(@"(?<=\]\s*)\[(\w+)\]", " $1"),                                                       // [col] [type] -> the type unquoted
            R(@"\[([^\]]+)\]", "`$1`"),                                                             // [name] -> `name`
            R(@"\bnumeric\s*\(\s*18\s*,\s*0\s*\)\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)(\s+NOT\s+NULL)?", "BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY"),
            R(@"\bNVARCHAR\s*\(\s*MAX\s*\)", "LONGTEXT"),
            R(@"\bgetdate\s*\(\s*\)", "NOW()"),
            R(@"\bisnull\s*\(", "IFNULL("),
            R(@"\bformat\s*\(\s*convert\s*\(\s*date\s*,\s*([^)]+?)\s*\)\s*,\s*" + Literal + @"\s*\)", "DATE_FORMAT($1, '%Y/%m/%d')"),
            R(@"\bCREATE\s+TABLE\s+#", "CREATE TEMPORARY TABLE "),
            R(@"\bDROP\s+TABLE\s+#", "DROP TEMPORARY TABLE "),
            R(@"#(?=\w)", ""),                                                                      // #temp -> temp
            R(@"\bDECLARE\s+@\w+\s+\w+(\s*\([^)]*\))?\s*;?", ""),                                   // user variables need no declaration
            R(@"\bIF\b([^;]+?)\bBEGIN\b", "IF$1THEN"),                                               // IF c BEGIN ... -> IF c THEN ...
            R(@"\bEND\s+ELSE\s+BEGIN\b", "; ELSE"),
            R(@"(?m)^[ \t]*END[ \t]*;?[ \t]*$", "; END IF;"),                                       // a block END on its own line
            R(@"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+([^;]*?)\s*(?=;|$)", "SELECT $2 LIMIT $1"),
            R(@"\bUPDATE\s+(\w+)\s+(SET\s+[^;]+?)\s+FROM\s+([^;]+?\s(?:AS\s+)?\1\b[^;]*?)(\s+WHERE\s[^;]*?)?\s*(?=;|$)", "UPDATE $3 $2$4"),
            R(@"(\b(THEN|ELSE)|;)(\s*;)+", "$1"),                                                   // no empty statements
        };

        private static KeyValuePair<string, string> R(string patron, string reemplazo)
        {
            return new KeyValuePair<string, string>(patron, reemplazo);
        }

        /// <summary>Rewrites the product's T-SQL into statements MariaDB runs.</summary>
        private static string ToMariaDB(string sql)
        {
            var literales = new List<string>();
            // String literals are set aside and line comments dropped.
            sql = Regex.Replace(sql.Replace("\r\n", "\n"), @"'(?:[^']|'')*'|--[^\n]*", m =>
            {
                if (m.Value.StartsWith("--")) return string.Empty;
                literales.Add(m.Value);
                return "\u0001" + (literales.Count - 1) + "\u0002";
            });
            sql = SepararSentencias(sql);
            foreach (var regla in Reglas)
                sql = Regex.Replace(sql, regla.Key, regla.Value, RegexOptions.IgnoreCase);
            // T-SQL takes '\' in strings literally.
            return Regex.Replace(sql, Literal, m => literales[int.Parse(m.Value.Trim('\u0001', '\u0002'))].Replace("\\", "\\\\"));
        }

        /// <summary>
        /// T-SQL ends a statement at a line break before the next statement; MariaDB needs ';'. A line
        /// does not end its statement inside parentheses, after BEGIN/ELSE/UNION/',', before the SELECT
        /// of an INSERT INTO x(...) line, or before the SET of an UPDATE.
        /// </summary>
        private static string SepararSentencias(string sql)
        {
            var lineas = sql.Split('\n');
            string sentencia = string.Empty;
            for (int i = 0; i < lineas.Length; i++)
            {
                sentencia += lineas[i] + "\n";
                string siguiente = lineas.Skip(i + 1).FirstOrDefault(l => l.Trim().Length > 0);
                if (Regex.IsMatch(lineas[i], @";\s*$")) { sentencia = string.Empty; continue; }
                if (siguiente == null || !Regex.IsMatch(siguiente, @"^\s*(INSERT|UPDATE|DELETE|SELECT|CREATE|DROP|ALTER|TRUNCATE|DECLARE|SET|IF|WITH)\b", RegexOptions.IgnoreCase)) continue;
                bool continua = sentencia.Count(c => c == '(') > sentencia.Count(c => c == ')')
                    || Regex.IsMatch(lineas[i], @"(\b(BEGIN|ELSE|UNION(\s+ALL)?)|,)\s*$", RegexOptions.IgnoreCase)
                    || Regex.IsMatch(siguiente, @"^\s*SELECT\b", RegexOptions.IgnoreCase) && Regex.IsMatch(sentencia, @"^\s*INSERT\s+INTO\s+[#\w.\[\]]+\s*(\([^)]*\))?\s*$", RegexOptions.IgnoreCase)
                    || Regex.IsMatch(siguiente, @"^\s*SET\b", RegexOptions.IgnoreCase) && Regex.IsMatch(sentencia, @"^\s*UPDATE\b(?![\s\S]*\bSET\b)", RegexOptions.IgnoreCase);
                if (continua || sentencia.Trim().Length == 0) continue;
                lineas[i] = lineas[i].TrimEnd() + ";";
                sentencia = string.Empty;
            }
            return string.Join("\n", lineas);
        }

        #endregion

        #region Ejecucion

        /// <summary>Runs the script and returns the table of its last result set.</summary>
        public static DataTable ExecuteDatatable(string sql, string connectionString, params SqlParameter[] parametros)
        {
            return ExecuteDatatable(sql, connectionString, 30, parametros);
        }

        public static DataTable ExecuteDatatable(string sql, string connectionString, int timeout, params SqlParameter[] parametros)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = Comando(sql, cn, parametros))
            {
                cmd.CommandTimeout = timeout;
                var ds = new DataSet();
                new MySqlDataAdapter(cmd).Fill(ds);
                if (ds.Tables.Count == 0) return new DataTable();
                DataTable dt = ds.Tables[ds.Tables.Count - 1];
                ds.Tables.Remove(dt);
                return dt;
            }
        }

        public static int ExecuteNonQuery(string sql, string connectionString, params SqlParameter[] parametros)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = Comando(sql, cn, parametros))
            {
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public static object ExecuteScalar(string sql, string connectionString, params SqlParameter[] parametros)
        {
            using (var cn = new MySqlConnection(connectionString))
            using (var cmd = Comando(sql, cn, parametros))
            {
                cn.Open();
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>The rewritten script with the SQL Server parameters handed to MySqlConnector by name and value.</summary>
        private static MySqlCommand Comando(string sql, MySqlConnection cn, SqlParameter[] parametros)
        {
            var cmd = new MySqlCommand(ToMariaDB(sql), cn);
            foreach (SqlParameter p in parametros)
                cmd.Parameters.AddWithValue(p.ParameterName, p.Value ?? DBNull.Value);
            return cmd;
        }

        #endregion
    }
}
