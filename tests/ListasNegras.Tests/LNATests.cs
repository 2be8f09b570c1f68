/*
 * Tests the LNA run end to end, then the BAL and DAO steps it relies on, one at a time, against
 * the database and the local SAT site. Bal prepares a named settings copy, loads it, and reads the
 * Article 69 and 69B layout XML into Art69 and Art69B. Dao builds a CLS_ListanegraDAO from the
 * same loaded settings. Sql and Cargar send statements through SqlHelper. Cargar inserts one row
 * into a staging table such as fileFirmes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using netDumbster.smtp;
using Xunit;

namespace ListasNegras.Tests
{
    /// <summary>
    /// LNA (the full download run) and the rules it rests on. Needs `bash stubs/services.sh start`
    /// (MariaDB, and the SAT site with the validation web service on 8089).
    /// </summary>
    public class LNATests
    {
        /// <summary>
        /// Builds the path to a CSV that the SAT site serves, read here straight from disk instead
        /// of over HTTP.
        /// </summary>
        private static string CsvSat(string archivo)
        {
            return Path.Combine(TestEnvironment.RepoRoot, "stubs", "SatSite", "www", "sat", "csv", archivo);
        }

        private static void Sql(string sql, params SqlParameter[] parametros)
        {
            SqlHelper.ExecuteNonQuery(sql, TestEnvironment.ConnectionString, parametros);
        }

        private static void Cargar(string tabla, string rfc, string nombre)
        {
            // Each row goes in as type FIRMES with Descargado, Eliminado and Warning at 0, dated
            // with getdate().
            Sql("INSERT INTO " + tabla + " (FHA_ALTA, Tipo, RFC, Nombre, Descargado, Eliminado, Warning) VALUES (getdate(), 'FIRMES', @RFC, @Nombre, 0, 0, 0);",
                new SqlParameter("@RFC", rfc), new SqlParameter("@Nombre", nombre));
        }

        /// <summary>
        /// The order matters: Prepare writes the settings, GetSettingLN reads them, and only then
        /// do the ConfigListaNegraInfo paths exist to read the layouts from.
        /// </summary>
        private static CLS_ListanegraBAL Bal(string nombre)
        {
            TestEnvironment.Prepare(nombre);
            var bal = new CLS_ListanegraBAL();
            bal.GetSettingLN();
            bal.Art69 = new DataSet();
            bal.Art69.ReadXml(bal.ConfigListaNegraInfo.ListArt69);
            bal.Art69B = new DataSet();
            bal.Art69B.ReadXml(bal.ConfigListaNegraInfo.ListArt69B);
            return bal;
        }

        private static CLS_ListanegraDAO Dao(CLS_ListanegraBAL bal)
        {
            return new CLS_ListanegraDAO
            {
                ConnectionString = bal.ConnectionString,
                DirscriptsUPDATE = bal.ConfigListaNegraInfo.DirscriptsUPDATE,
                ListLN69Local = bal.ConfigListaNegraInfo.ListLN69Local,
                ListLN69BLocal = bal.ConfigListaNegraInfo.ListLN69BLocal
            };
        }

        [Fact]
        public void LNA_importa_las_listas_publica_el_zip_y_envia_el_resumen()
        {
            string dir = TestEnvironment.Prepare("lna");
            // An empty old zip is placed in CSV first. The later Assert.Single on that folder
            // shows the run removed it and left only the zip it published.
            File.WriteAllText(Path.Combine(dir, "CSV", "LN-20000101-000000.zip"), "");
            // The lists are emptied so the counts below come from this run alone.
            Sql("truncate table LN69; truncate table LN69B;");

            using (var smtp = SimpleSmtpServer.Start(TestEnvironment.SmtpPort))
            {
                var respuesta = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras LNA", "");

                Assert.True(respuesta.OK, respuesta.Description);
                Assert.Equal("OK", respuesta.Description);
                var datos = new DataSet();
                datos.ReadXml(new StringReader(respuesta.Data));
                // Data is DataSet XML whose first row's Campo1 must equal the highest id in
                // ENC_BitacoraControl_LN, the control row this run wrote.
                Assert.Equal(TestEnvironment.Contar("SELECT MAX(id) FROM ENC_BitacoraControl_LN").ToString(), datos.Tables[0].Rows[0]["Campo1"]);

                // Expected counts from the lists the site serves: 5 current rows in LN69, 3 marked
                // deleted with a deletion date, and 4 in LN69B.
                Assert.Equal(5, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69 WHERE Descargado=1 AND Eliminado=0"));
                Assert.Equal(3, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69 WHERE Descargado=1 AND Eliminado=1 AND FechaEliminacion IS NOT NULL"));
                Assert.Equal(4, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69B WHERE Descargado=1"));
                Assert.Equal("1 de diciembre de 2026", TestEnvironment.FechaSATRegistrada("69"));
                Assert.Equal("8 de diciembre de 2026", TestEnvironment.FechaSATRegistrada("69B"));

                Assert.Single(Directory.GetFiles(Path.Combine(dir, "Historial"), "LN-*.zip"));
                string publicado = Assert.Single(Directory.GetFiles(Path.Combine(dir, "CSV")));
                using (ZipFile zip = ZipFile.Read(publicado))
                {
                    ZipEntry ln69 = zip.Entries.Single(e => e.FileName.Contains("LN69_"));
                    Assert.Contains(zip.Entries, e => e.FileName.Contains("LN69B_"));
                    // The LN69 entry must start with the RFC|Nombre| header; TrimStart drops a
                    // leading UTF-8 byte order mark if there is one.
                    using (var lector = new StreamReader(ln69.OpenReader()))
                        Assert.StartsWith("RFC|Nombre|", lector.ReadLine().TrimStart('\uFEFF'));
                }
                // The publication XML must name the published zip.
                Assert.Contains(Path.GetFileName(publicado), File.ReadAllText(Path.Combine(dir, "Publicacion", "DescargaCSV.xml")));

                for (int i = 0; i < 50 && smtp.ReceivedEmailCount == 0; i++) Thread.Sleep(100);
                var correo = Assert.Single(smtp.ReceivedEmail);
                Assert.Equal("Descarga de listas negras", correo.Subject);
                string cuerpo = correo.MessageParts[0].BodyData;
                Assert.Contains("Importacion Satisfactoria", cuerpo);
                Assert.Contains("<TD WIDTH=150>Firmes</TD>", cuerpo);
                Assert.Contains("<TD WIDTH=114>fileListado69B</TD>", cuerpo);
                // Splitting on "Correcto" gives one more piece than there are matches, so 4 pieces
                // minus 1 means the body says Correcto exactly 3 times.
                Assert.Equal(3, cuerpo.Split(new[] { "Correcto" }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void Merge_actualiza_los_existentes_inserta_los_nuevos_y_marca_los_eliminados()
        {
            var bal = Bal("merge");
            var dao = Dao(bal);
            // OverwriteUpdateOrInsertLN builds the update script text from both layouts into
            // CadenaScripsUpdateLN. It is written to the DirscriptsUPDATE path the DAO was given.
            bal.OverwriteUpdateOrInsertLN(bal.Art69, "69");
            bal.OverwriteUpdateOrInsertLN(bal.Art69B, "69B");
            File.WriteAllText(bal.ConfigListaNegraInfo.DirscriptsUPDATE, bal.CadenaScripsUpdateLN);
            // Final and staging tables start empty, so only the rows Cargar inserts are merged.
            Sql("truncate table LN69; truncate table LN69B; truncate table fileFirmes; truncate table fileEliminados; truncate table fileListado69B;");
            Cargar("fileFirmes", "CNO0503154K2", "COMERCIALIZADORA DEL NORTE");
            Cargar("fileFirmes", "TRA9811206P3", "TRANSPORTES RAPIDOS");

            // An empty string is the success result; the argument is the date of this download.
            Assert.Equal("", dao.InsertOrUpdateLN("2026-12-01 10:00:00"));
            Assert.Equal(2, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69 WHERE Descargado=1 AND Eliminado=0"));

            // The next download: one name changed and the other contributor moved to the deleted list.
            Sql("truncate table fileFirmes;");
            Cargar("fileFirmes", "CNO0503154K2", "COMERCIALIZADORA DEL NORTE SA");
            Cargar("fileEliminados", "TRA9811206P3", "TRANSPORTES RAPIDOS");
            Assert.Equal("", dao.InsertOrUpdateLN("2026-12-02 10:00:00"));

            // Still two rows: the changed name updated the existing row for its RFC, and the moved
            // RFC was marked deleted, not removed or added again.
            Assert.Equal(2, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69"));
            Assert.Equal(1, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69 WHERE RFC='CNO0503154K2' AND Nombre='COMERCIALIZADORA DEL NORTE SA' AND Eliminado=0"));
            Assert.Equal(1, TestEnvironment.Contar("SELECT COUNT(*) FROM LN69 WHERE RFC='TRA9811206P3' AND Eliminado=1 AND FechaEliminacion='2026-12-02 10:00:00'"));
        }

        [Fact]
        public void Layout_de_version_mayor_agrega_su_campo_nuevo_y_registra_la_version()
        {
            var bal = Bal("layout");
            var dao = Dao(bal);
            // Recorded versions for Article 69 are cleared so none left by an earlier run counts
            // in the comparison below.
            Sql("DELETE FROM LayoutVesionLN WHERE Article='69';");
            // The layout is raised to version 2 with a new field, Observaciones (TEXTO, size 100,
            // excluded). The field is tied to the first Fields row through Fields_Id, the relation
            // key ReadXml created.
            bal.Art69.Tables["Layout"].Rows[0]["Version"] = "2";
            DataRow campo = bal.Art69.Tables["Field"].NewRow();
            campo["FieldLORVAVEX"] = "Observaciones";
            campo["TipoLORVAVEX"] = "TEXTO";
            campo["TamañoLORVAVEX"] = "100";
            campo["PosicionSAT"] = "0";
            campo["Excluir"] = "1";
            campo["ValorDefault"] = "";
            campo["Fields_Id"] = bal.Art69.Tables["Fields"].Rows[0]["Fields_Id"];
            bal.Art69.Tables["Field"].Rows.Add(campo);
            // The changed layout is written back over the test's own copy of the Article 69 layout
            // file.
            bal.Art69.WriteXml(bal.ConfigListaNegraInfo.ListArt69);
            try
            {
                string version = bal.GetVersionArt69And69BXML("A69");
                Assert.True(Convert.ToDouble(version) > Convert.ToDouble(dao.ValidateLastVersionLayoutBD("69")));
                dao.AlterTableDinamic(bal.Art69, "LN69");
                dao.InsertVersionLayout(version, "69");

                Assert.Equal(1, TestEnvironment.Contar("SELECT COUNT(*) FROM Information_Schema.Columns WHERE TABLE_NAME = 'fileFirmes' AND COLUMN_NAME = 'Observaciones'"));
                Assert.Equal("2", dao.ValidateLastVersionLayoutBD("69"));
            }
            finally
            {
                // The version rows are removed and the column dropped, only if it exists, so later
                // tests see the original schema even after a failed assert.
                Sql("DELETE FROM LayoutVesionLN WHERE Article='69';");
                if (TestEnvironment.Contar("SELECT COUNT(*) FROM Information_Schema.Columns WHERE TABLE_NAME = 'fileFirmes' AND COLUMN_NAME = 'Observaciones'") > 0)
                    Sql("ALTER TABLE fileFirmes DROP COLUMN Observaciones;");
            }
        }

        [Fact]
        public void Revision_de_ligas_del_SAT_lista_catalogos_nuevos_y_URL_que_no_coinciden()
        {
            var bal = Bal("ligas");
            var descargas = new DataSet();
            descargas.ReadXml(bal.ConfigListaNegraInfo.ListDownload);
            // With the unchanged download list, the 69B check returns an empty string: no new
            // catalog and no URL that differs.
            Assert.Equal("", bal.ValidarCatalogosSAT(bal.ConfigListaNegraInfo.URLCatalogo69B, "69B", descargas, Dao(bal)));

            // Firmes now points to a URL the page does not list, and the Eliminados row is
            // removed. The 69 check must therefore report Eliminados as new and Firmes as
            // differing from the site's URL, in HTML.
            descargas.Tables[0].Select("Catalogo='Firmes'")[0]["URL"] = "http://127.0.0.1:8089/sat/csv/Firmes_2025.csv";
            descargas.Tables[0].Select("Catalogo='Eliminados'")[0].Delete();
            string resultado = bal.ValidarCatalogosSAT(bal.ConfigListaNegraInfo.URLCatalogo69, "69", descargas, Dao(bal));

            Assert.Contains("Lista de nuevos catalogos encontrados en el Articulo 69:</b> <br /><br />* Eliminados (http://127.0.0.1:8089/sat/csv/Eliminados.csv)", resultado);
            Assert.Contains("Lista de URL que no coninciden en el Articulo 69:</b> <br /><br />* Firmes (http://127.0.0.1:8089/sat/csv/Firmes_2025.csv) no coincide con Firmes(http://127.0.0.1:8089/sat/csv/Firmes.csv)", resultado);
        }

        [Fact]
        public void Importacion_avisa_el_RFC_invalido_recorta_el_texto_largo_y_salta_el_encabezado()
        {
            var bal = Bal("importacion");
            // A 20-character Nombre forces a cut and a log line. A default of "null" on
            // FHA_CAMBIO_SAT must produce DBNull.
            bal.Art69.Tables["Field"].Select("FieldLORVAVEX='Nombre'")[0]["TamañoLORVAVEX"] = "20";
            bal.Art69.Tables["Field"].Select("FieldLORVAVEX='FHA_CAMBIO_SAT'")[0]["ValorDefault"] = "null";
            DataTable archivo = CLS_Excel.GetCSVFile69New(CsvSat("Firmes.csv"), bal.Art69, "Firmes", "69");

            DataTable carga = bal.SetTableArt69And69B(archivo, "Firmes", bal.Art69, "69", "fileFirmes");

            // One row fewer than the file: the header row is skipped, and no row keeps the literal
            // text RFC.
            Assert.Equal(archivo.Rows.Count - 1, carga.Rows.Count);
            Assert.Empty(carga.Select("RFC='RFC'"));
            DataRow invalido = carga.Select("RFC='MAR020304HN6'").Single();
            // The RFC written with spaces is stored without them, the original text is kept in
            // ValorOriginal, and Warning is set.
            Assert.Equal("MAR 020304 HN6", invalido["ValorOriginal"]);
            Assert.True(Convert.ToBoolean(invalido["Warning"]));
            DataRow valido = carga.Select("RFC='CNO0503154K2'").Single();
            Assert.False(Convert.ToBoolean(valido["Warning"]));
            // "COMERCIALIZADORA DEL NORTE" cut to 20 characters: 16 letters, a space and DEL give
            // "COMERCIALIZADORA DEL".
            Assert.Equal("COMERCIALIZADORA DEL", valido["Nombre"]);
            Assert.Equal(DBNull.Value, valido["FHA_CAMBIO_SAT"]);
            // The log is searched for under LogErrores and its subfolders, and exactly one file
            // must match.
            string log = Directory.GetFiles(bal.ConfigListaNegraInfo.LogErrores, "*Logws_Art69_Firmes*", SearchOption.AllDirectories).Single();
            Assert.Contains("Se excedio el tamaño del campo: Nombre de 20", File.ReadAllText(log));
        }

        [Fact]
        public void FormatDateStandar_toma_la_fecha_del_texto_y_sin_fecha_da_1900()
        {
            // FormatDateStandar needs no loaded settings.
            var bal = new CLS_ListanegraBAL();

            // Both day/month and month/day parse when one part is over 12: 27 can only be a day in
            // either order. The date is also found inside surrounding text, and text with no date
            // gives 1900-01-01.
            Assert.Equal(new DateTime(2018, 6, 27), bal.FormatDateStandar("27/06/2018"));
            Assert.Equal(new DateTime(2018, 6, 27), bal.FormatDateStandar("06/27/2018"));
            Assert.Equal(new DateTime(2024, 2, 12), bal.FormatDateStandar("Publicado el 12/02/2024"));
            Assert.Equal(new DateTime(1900, 1, 1), bal.FormatDateStandar("sin fecha"));
        }
    }
}
