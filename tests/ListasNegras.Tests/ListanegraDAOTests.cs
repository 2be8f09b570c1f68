/*
 * Exercises the data-access object's T-SQL against the test database at
 * TestEnvironment.ConnectionString, one table operation per test. Helpers read back what the
 * object wrote: Consulta runs ad hoc queries, Columnas lists a table's columns in order and Campo
 * builds one Field element of a catalog layout. Names built from the per-instance suffix keep
 * articles, tables, types and columns apart from leftovers of earlier runs. Tests that alter
 * shared tables such as LN69 undo their changes in a finally block.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using LORVAVEX.PROCNASA.DataAccess;
using Xunit;

namespace ListasNegras.Tests
{
    /// <summary>CLS_ListanegraDAO's T-SQL on the database stand-in. Needs `bash stubs/services.sh start`.</summary>
    public class ListanegraDAOTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own data-access
        /// object and its own suffix below.
        /// </summary>
        private readonly CLS_ListanegraDAO dao = new CLS_ListanegraDAO { ConnectionString = TestEnvironment.ConnectionString };
        /// <summary>
        /// Six hex characters of a fresh GUID, appended to article, table, type and column names so
        /// reruns do not collide with rows or columns left behind.
        /// </summary>
        private readonly string sufijo = Guid.NewGuid().ToString("N").Substring(0, 6);

        private static DataTable Consulta(string sql, params SqlParameter[] parametros)
        {
            return SqlHelper.ExecuteDatatable(sql, TestEnvironment.ConnectionString, parametros);
        }

        private static string[] Columnas(string tabla)
        {
            // TOP(0) returns the schema with no rows, so the names come back in the table's column
            // order and can be compared as ordered arrays.
            return Consulta("SELECT TOP(0) * FROM " + tabla).Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
        }

        private static string Campo(string nombre, string tipo, string tamaño)
        {
            // Every generated field has position 1, is not excluded and has an empty default; only
            // name, type and size vary between calls.
            return "<Field><FieldLORVAVEX>" + nombre + "</FieldLORVAVEX><TipoLORVAVEX>" + tipo + "</TipoLORVAVEX><TamañoLORVAVEX>" + tamaño
                + "</TamañoLORVAVEX><PosicionSAT>1</PosicionSAT><Excluir>0</Excluir><ValorDefault /></Field>";
        }

        [Fact]
        public void InsertVersionLayout_registra_la_version_una_vez_y_ValidateLastVersionLayoutBD_la_devuelve()
        {
            string articulo = "T" + sufijo;
            // The suffixed article has no registered version yet, so the first lookup must give
            // "0".
            Assert.Equal("0", dao.ValidateLastVersionLayoutBD(articulo));

            dao.InsertVersionLayout("2.1", articulo);
            // Registering the same version twice checks that the second call adds no row; the
            // count below expects exactly one.
            dao.InsertVersionLayout("2.1", articulo);

            Assert.Equal("2.1", dao.ValidateLastVersionLayoutBD(articulo));
            Assert.Single(Consulta("SELECT num_doc FROM LayoutVesionLN WHERE Article=@Articulo", new SqlParameter("@Articulo", articulo)).Rows);
        }

        [Fact]
        public void CheckExistingTable_indica_si_la_tabla_existe()
        {
            // LN69 must already exist in the test database, while the suffixed name must not.
            Assert.Equal(1, dao.CheckExistingTable("LN69"));
            Assert.Equal(0, dao.CheckExistingTable("NoExiste" + sufijo));
        }

        [Fact]
        public void AlterTableDinamic_crea_la_tabla_del_catalogo_y_despues_le_agrega_campos()
        {
            string tabla = "filePrueba" + sufijo;
            // Wraps the given fields in a whole layout document; ReadXml infers the Catalogo,
            // Configuracion and Field tables from it, and the Tabla value names the table to
            // create or alter.
            Func<string, DataSet> layout = campos =>
            {
                var ds = new DataSet();
                ds.ReadXml(new StringReader("<Layout><Version>1</Version><Catalogo><Nombre>Prueba</Nombre><Configuracion><Tabla>" + tabla
                    + "</Tabla></Configuracion><Fields>" + campos + "</Fields></Catalogo></Layout>"));
                return ds;
            };
            // Snapshot taken before any change, to prove that altering the catalog table leaves
            // LN69's columns as they were.
            string[] columnasLN69 = Columnas("LN69");
            try
            {
                // The first call creates the table from two fields; the second repeats RFC and
                // adds two more, so only the two new ones should be appended.
                dao.AlterTableDinamic(layout(Campo("RFC", "TEXTO", "13") + Campo("MontoPrueba", "TEXTO", "MAX")), "LN69");
                dao.AlterTableDinamic(layout(Campo("RFC", "TEXTO", "13") + Campo("FechaPrueba", "FECHA", "") + Campo("Activo", "BIT", "")), "LN69");

                // Three fixed columns lead, then the fields in the order they first appeared, with
                // RFC only once.
                Assert.Equal(new[] { "CVE_ENC", "FHA_ALTA", "Usuario", "RFC", "MontoPrueba", "FechaPrueba", "Activo" }, Columnas(tabla));
                Assert.Equal(columnasLN69, Columnas("LN69"));
                // Exactly one successful creation entry in the log shows that the second call
                // altered the table rather than creating it again.
                Assert.Single(Consulta("SELECT * FROM BitacoraLN WHERE Accion=@Accion AND Estatus='OK'", new SqlParameter("@Accion", "Crear tabla " + tabla)).Rows);
                // With no excluded field every catalog column counts.
                Assert.Equal(4, dao.TotalColumnasBD(tabla, layout(Campo("RFC", "TEXTO", "13")), "Prueba"));
            }
            finally
            {
                // Runs even when an assertion fails: drops the test table and, in case it reached
                // LN69, the MontoPrueba column, so later tests see LN69 unchanged.
                SqlHelper.ExecuteNonQuery("DROP TABLE IF EXISTS " + tabla + "; ALTER TABLE LN69 DROP COLUMN IF EXISTS MontoPrueba", TestEnvironment.ConnectionString);
            }
        }

        [Fact]
        public void AlterTableDinamicLN_agrega_a_LN69_los_campos_nuevos_de_su_lista()
        {
            // Prepare also makes the run folder the current directory; the field list is written
            // into its Config folder.
            string lista = Path.Combine(TestEnvironment.Prepare("alter-ln69"), "Config", "ListLN69Prueba.xml");
            string[] nuevos = { "Texto" + sufijo, "Fecha" + sufijo, "Bit" + sufijo };
            // RFC already exists in LN69, so only the three suffixed fields are new: a text of
            // size 20, a date and a bit.
            File.WriteAllText(lista, "<ListLN69Local><Field><FieldName>RFC</FieldName><FieldType>TEXTO</FieldType><FieldSize>13</FieldSize></Field>"
                + "<Field><FieldName>" + nuevos[0] + "</FieldName><FieldType>TEXTO</FieldType><FieldSize>20</FieldSize></Field>"
                + "<Field><FieldName>" + nuevos[1] + "</FieldName><FieldType>FECHA</FieldType><FieldSize /></Field>"
                + "<Field><FieldName>" + nuevos[2] + "</FieldName><FieldType>BIT</FieldType><FieldSize /></Field></ListLN69Local>");
            dao.ListLN69Local = lista;
            try
            {
                dao.AlterTableDinamicLN("LN69");

                // New columns go at the end of LN69 in list order, so the last three names must
                // equal the suffixed ones.
                Assert.Equal(nuevos, Columnas("LN69").Skip(Columnas("LN69").Length - 3));
                // The log message joins the created names with commas and no spaces, and RFC is
                // absent from it because it was not new.
                Assert.Single(Consulta("SELECT * FROM BitacoraLN WHERE Accion='Crear nuevos campos 69' AND Mensaje=@Mensaje", new SqlParameter("@Mensaje", "Campos nuevos creados " + string.Join(",", nuevos))).Rows);
            }
            finally
            {
                // Joining with ", DROP COLUMN " yields one statement for all three, e.g. "DROP
                // COLUMN Textoab12cd, DROP COLUMN Fechaab12cd, DROP COLUMN Bitab12cd".
                SqlHelper.ExecuteNonQuery("ALTER TABLE LN69 DROP COLUMN " + string.Join(", DROP COLUMN ", nuevos), TestEnvironment.ConnectionString);
            }
        }

        [Fact]
        public void TruncateTable_y_BulkIns_cargan_la_tabla_en_orden_de_columnas()
        {
            // An empty table with fileFirmes' schema, so new rows carry its columns; CVE_ENC and
            // Warning stay unset.
            DataTable dt = Consulta("SELECT TOP(0) * FROM fileFirmes");
            foreach (string rfc in new[] { "AAA010101AAA", "BBB020202BBB" })
            {
                DataRow dr = dt.NewRow();
                dr["FHA_ALTA"] = DateTime.Now.ToShortDateString();
                dr["Usuario"] = "LORVAVEX";
                dr["Tipo"] = "Firmes";
                dr["RFC"] = rfc;
                // A backslash and non-ASCII letters check that the bulk load keeps the text
                // unchanged.
                dr["Nombre"] = "Compañía \\ Ñandú";
                dr["Descargado"] = true;
                dr["Eliminado"] = false;
                dt.Rows.Add(dr);
            }

            // Load, truncate, load again: if the truncate left rows or the key counter behind, the
            // keys below would not restart at 1 and the count would be 4.
            dao.BulkIns(dt, "fileFirmes");
            dao.TruncateTable("fileFirmes");
            dao.BulkIns(dt, "fileFirmes");

            DataTable cargada = Consulta("SELECT CVE_ENC, FHA_ALTA, RFC, Nombre, Descargado, Eliminado, Warning FROM fileFirmes ORDER BY CVE_ENC");
            // The key reads back as a long and the bits as unsigned longs; the short date string
            // reads back as today's date and the unset Warning as DBNull.
            Assert.Equal(new object[] { 1L, DateTime.Today, "AAA010101AAA", "Compañía \\ Ñandú", 1UL, 0UL, DBNull.Value }, cargada.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2L, "BBB020202BBB" }, new[] { cargada.Rows[1]["CVE_ENC"], cargada.Rows[1]["RFC"] });
            Assert.Equal(2, cargada.Rows.Count);
        }

        [Fact]
        public void InsertSummaryArticles_registra_el_resumen_por_articulo_y_tipo()
        {
            string tipo = "Prueba" + sufijo;
            // Two rows of a unique type, both downloaded and one of them deleted, for the summary
            // to count.
            SqlHelper.ExecuteNonQuery("INSERT INTO LN69 ([FHA_ALTA], [Tipo], [RFC], [Descargado], [Eliminado]) VALUES (getdate(), @Tipo, 'AAA010101AAA', 1, 0);"
                + "INSERT INTO LN69 ([FHA_ALTA], [Tipo], [RFC], [Descargado], [Eliminado]) VALUES (getdate(), @Tipo, 'BBB020202BBB', 1, 1);", TestEnvironment.ConnectionString, new SqlParameter("@Tipo", tipo));
            try
            {
                // Of the six text arguments, the assertions below read back the first, third and
                // sixth in the header's three date columns.
                int id = dao.InsertSummaryArticles("2024-05-01 9:00:00.000", "", "01/05/2024", "", "02/05/2024", "03/05/2024");

                DataTable enc = Consulta("SELECT FHA_Inicio, FHA_CAMBIO_SAT_69, FHA_CAMBIO_DOC_69B FROM ENC_BitacoraControl_LN WHERE id=@Id", new SqlParameter("@Id", id));
                Assert.Equal(new object[] { "2024-05-01 9:00:00.000", "01/05/2024", "03/05/2024" }, enc.Rows[0].ItemArray);
                DataTable det = Consulta("SELECT ArticuloWS, Tot_DescargadoWS, Tot_EliminadosWS, GranTotalWS FROM DET_BitacoraControl_LN WHERE IdDet=@Id AND TipoWS=@Tipo", new SqlParameter("@Id", id), new SqlParameter("@Tipo", tipo));
                // With one of the two rows deleted, article 69 shows 1 downloaded, 1 deleted and 2
                // in all.
                Assert.Equal(new object[] { "69", 1, 1, 2 }, det.Rows[0].ItemArray);
            }
            finally
            {
                // Removes only this run's rows, selected by their unique type.
                SqlHelper.ExecuteNonQuery("DELETE FROM LN69 WHERE Tipo=@Tipo", TestEnvironment.ConnectionString, new SqlParameter("@Tipo", tipo));
            }
        }
    }
}
