/*
 * Builds throwaway run folders from the repository's resources and exposes the connection string
 * and query helpers the tests share. Prepare copies settings and Config files into a new temp
 * folder, lets a caller edit the settings text, and switches the process's current directory to
 * that folder, so the code under test reads its settings from there. Tests call Prepare before
 * running any business-layer code that reads settings.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ListasNegras.Tests
{
    /// <summary>
    /// Prepares a run folder as the services script does (settings, Config files and the folders the
    /// settings name) and makes it the current directory, where GetSettingLN looks for its settings.
    /// The settings point SMTP at TestEnvironment.SmtpPort, where the tests' own netDumbster listens.
    /// </summary>
    public static class TestEnvironment
    {
        public const int SmtpPort = 2526;
        public const string ConnectionString = "Server=127.0.0.1;Port=3307;Database=ListasNegras;Uid=lorvavex;Pwd=lorvavex;AllowUserVariables=True;AllowLoadLocalInfile=True";

        public static string RepoRoot
        {
            get
            {
                // Walks up from the test binaries until a folder holds BlackLists.slnx; the file
                // must exist in some ancestor folder or the walk runs past the root.
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "BlackLists.slnx"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        public static string BusinessLayer => Path.Combine(RepoRoot, "ListasNegras");

        public static long Contar(string sql, params SqlParameter[] parametros)
        {
            // Converts whatever single value the query returns to a long, for count queries.
            return Convert.ToInt64(LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteScalar(sql, ConnectionString, parametros));
        }

        /// <summary>The SAT page date that the last run logged for the article.</summary>
        public static string FechaSATRegistrada(string articulo)
        {
            // Newest entry first by CVE_ENC, so TOP 1 gives the latest run's message for the
            // article.
            return Convert.ToString(LORVAVEX.PROCNASA.DataAccess.SqlHelper.ExecuteScalar("SELECT TOP 1 Mensaje FROM BitacoraLN WHERE Accion='Fechas de actualizacion de Documentos SAT' AND Articulo=@Articulo ORDER BY CVE_ENC DESC",
                ConnectionString, new SqlParameter("@Articulo", articulo)));
        }

        public static string Prepare(string name, Func<string, string> editSettings = null)
        {
            // Eight hex characters of a new GUID keep each call's folder distinct, e.g.
            // verificacion-1a2b3c4d under ln-tests.
            string dir = Path.Combine(Path.GetTempPath(), "ln-tests", name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            foreach (string sub in new[] { "Descargas", "Historial", "LogErrores", "CSV", "CSVTMP", "Publicacion", "Config" })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            string resources = Path.Combine(BusinessLayer, "Resources");
            foreach (string file in new[] { "DownloadExcel.xml", "XML_ART_69.xml", "XML_ART_69B.xml" })
                File.Copy(Path.Combine(resources, file), Path.Combine(dir, "Config", file));
            // The same UpdateOrInsertLN.sql is copied under both names.
            foreach (string file in new[] { "UpdateOrInsertLN_TMP.sql", "UpdateOrInsertLN.sql" })
                File.Copy(Path.Combine(resources, "UpdateOrInsertLN.sql"), Path.Combine(dir, "Config", file));
            // File.Copy without overwrite throws if Files holds a name already copied above.
            foreach (string file in Directory.GetFiles(Path.Combine(BusinessLayer, "Files")))
                File.Copy(file, Path.Combine(dir, "Config", Path.GetFileName(file)));
            // Only the literal 2525 port element is replaced; if the settings text differs, the
            // port stays as written.
            string settings = File.ReadAllText(Path.Combine(resources, "ConfigListasNegrasLORVAVEX.xml"))
                .Replace("<SmtpPort>2525</SmtpPort>", "<SmtpPort>" + SmtpPort + "</SmtpPort>");
            if (editSettings != null) settings = editSettings(settings);
            File.WriteAllText(Path.Combine(dir, "ConfigListasNegrasLORVAVEX.xml"), settings);
            // The current directory is process-wide and shared by all tests, which is why test
            // parallelization is turned off for the assembly.
            Environment.CurrentDirectory = dir;
            return dir;
        }
    }
}
