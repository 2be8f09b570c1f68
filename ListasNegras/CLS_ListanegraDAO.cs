/*
 * Keeps the SQL Server tables for the LN69 and LN69B lists and their dynamically shaped companion
 * tables in step with layout definitions, and writes progress and errors to the BitacoraLN log
 * table. Statements are built as text and mostly run through SqlHelper on ConnectionString, with
 * SqlText, SqlName and SqlSize escaping literals, bracketing identifiers and checking column
 * sizes. Schema work reads field definitions either from a DataSet whose Catalogo, Configuracion,
 * Fields and Field tables link by Catalogo_Id and Fields_Id, or from the XML files named by
 * ListLN69Local and ListLN69BLocal. Most public methods wrap failures in a new Exception prefixed
 * with a method label, some logging to BitacoraLN first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using LORVAVEX.PROCNASA.DataAccess;
using System.Text;

public class CLS_ListanegraDAO
{
    public string ConnectionString { get; set; }

    public string DirscriptsUPDATE { get; set; }
    public string ListLN69BLocal { get; set; }
    public string ListLN69Local { get; set; }
    public CLS_ListanegraDAO()
    {
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a '...' literal, e.g. O'Brien becomes
    /// O''Brien; a null stays null and so adds nothing when concatenated.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps a value as a bracketed identifier, doubling any ] inside it; a null becomes [].
    /// </summary>
    private static string SqlName(string value)
    {
        return "[" + (value ?? string.Empty).Replace("]", "]]") + "]";
    }

    /// <summary>
    /// Lets through text that int.TryParse accepts, or MAX in any letter case, so it can be placed
    /// inside NVARCHAR(...); anything else raises FormatException, which the calling method wraps
    /// in its own exception.
    /// </summary>
    private static string SqlSize(string value)
    {
        int size;
        if (int.TryParse(value, out size) || string.Equals(value, "MAX", StringComparison.OrdinalIgnoreCase))
            return value;
        throw new FormatException("Tamaño de campo no válido: " + value);
    }

    public string InsertOrUpdateLN(string FHA_ALTA)
    {
        try
        {
            string QuerySQL = System.IO.File.ReadAllText(DirscriptsUPDATE);
            string QuerySqlSinParametros = QuerySQL.Replace("@FECHA_ALTA", "'" + SqlText(FHA_ALTA) + "'");
            DataTable DT_Result = SqlHelper.ExecuteDatatable(QuerySqlSinParametros, ConnectionString, 999);
            return DT_Result.Rows[0]["ErrMessage"].ToString();

        }
        catch (Exception ex)
        {
            InsertBitacoraLN("Proceso actualizacion de tablas LN69 y LN69B", "", "", "ERROR", ex.Message);
            throw new Exception("InsertOrUpdateLN: " + ex.Message);
        }
    }

    /// <summary>
    /// Streams every row of dt into TableName in one bulk copy with a 1000-second timeout; with no
    /// column mappings set, columns are matched by position, so dt must follow the destination
    /// table's column order.
    /// </summary>
    public void BulkIns(DataTable dt, string TableName)
    {
        using (SqlBulkCopy copy = new SqlBulkCopy(ConnectionString))
        {
            copy.DestinationTableName = TableName;
            copy.BulkCopyTimeout = 1000;
            copy.WriteToServer(dt);
            copy.Close();
        }
    }

    public void TruncateTable(string TableName)
    {
        try
        {
            // The table name goes into the statement as given, without SqlName, so callers pass a
            // ready-to-use identifier, possibly schema-qualified.
            string TruncateSQL = "truncate table " + TableName + "";
            SqlHelper.ExecuteNonQuery(TruncateSQL, ConnectionString);
        }
        catch (Exception ex)
        {
            throw new Exception("TruncateTable: " + ex.Message);
        }
    }

    /// <summary>
    /// Follows Catalogo by Nombre to its Catalogo_Id, then to the Fields row and its Field rows,
    /// and counts the database columns of BookNameP other than CVE_ENC, FHA_ALTA, Usuario and every
    /// field flagged Excluir = "1". Any failure, such as a catalog name with no row, returns 0, so
    /// 0 cannot be told apart from an error.
    /// </summary>
    public int TotalColumnasBD(string BookNameP, DataSet ds, string Catalogo)
    {
        try
        {
            int Catalogo_Id = 0;
            var rows = ds.Tables["Catalogo"].Select("Nombre='" + SqlText(Catalogo) + "'");
            Catalogo_Id = Convert.ToInt32(rows[0]["Catalogo_Id"]);
            var Fields = ds.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
            var rowFields = ds.Tables["Field"].Select(string.Format("Fields_Id={0}", Fields[0]["Fields_Id"]));

            var Excluir = ""; string SQL;
            foreach (System.Data.DataRow _DR in rowFields)
            {
                if (_DR["Excluir"].ToString() == "1")
                {
                    Excluir += "'" + SqlText(_DR["FieldLORVAVEX"].ToString()) + "',";
                }
            }
            // Turns the collected "'A','B'," into ",'A','B'" so it can follow the fixed names
            // inside the NOT IN list.
            if (!string.IsNullOrEmpty(Excluir))
                Excluir = "," + Excluir.Substring(0, Excluir.Length - 1);
            SQL = @"SELECT count(*) FROM Information_Schema.Columns WHERE TABLE_NAME = '" + SqlText(BookNameP) + "' and COLUMN_NAME not in ('CVE_ENC','FHA_ALTA','Usuario'" + Excluir + ")";
            object oDATA = SqlHelper.ExecuteScalar(SQL, ConnectionString);
            return Convert.ToInt32(oDATA);
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the Version of the newest LayoutVesionLN row for Article that has num_doc above
    /// zero, ordered by FHA_ALTA; no such row, or an empty or null Version, gives "0".
    /// </summary>
    public string ValidateLastVersionLayoutBD(string Article)
    {
        try
        {
            DataTable dt;
            string sql1 = "SELECT TOP 1 [Version] FROM LayoutVesionLN WHERE Article='" + SqlText(Article) + "' and num_doc>0 ORDER BY FHA_ALTA DESC";
            dt = SqlHelper.ExecuteDatatable(sql1, ConnectionString);
            if (dt != null && dt.Rows.Count > 0)
            {
                string Current_Version = string.IsNullOrEmpty(dt.Rows[0]["Version"].ToString()) ? "0" : dt.Rows[0]["Version"].ToString();

                return Current_Version;
            }
            return "0";
        }
        catch (Exception ex)
        {
            InsertBitacoraLN("Validar Version Layout DB", Article, "", "Error", ex.Message);
            throw new Exception("ValidarUltimaVersionLayout: " + ex.Message);
        }
    }

    /// <summary>
    /// For each catalog row it resolves the table name from Configuracion and creates the table
    /// when CheckExistingTable reports none, with the three fixed columns plus all catalog fields.
    /// It then compares the table's live columns with the catalog's Field rows and adds each
    /// missing one with ALTER TABLE in a single batch. Each creation and each batch of added
    /// columns is logged, and the method returns 0 whenever it does not throw.
    /// </summary>
    public int AlterTableDinamic(DataSet ds, string Article)
    {
        try
        {
            string TableName = string.Empty;
            int Catalogo_Id = 0;
            bool IsNewTable = false;
            DataTable ListColumns = new DataTable();
            DataTable dt = new DataTable();
            string FieldCol = string.Empty; string ListNewFields = string.Empty;
            ListColumns.Columns.Add("COLUMN_NAME", typeof(string));
            List<DataRow> ListNewColumn = new List<DataRow>();
            DataRow[] rows;
            StringBuilder st = new StringBuilder();
            if (ds != null && ds.Tables.Contains("Catalogo") && ds.Tables["Catalogo"].Rows.Count > 0)
            {
                foreach (DataRow _dr in ds.Tables["Catalogo"].Rows)
                {
                    ListNewFields = string.Empty;
                    st = new StringBuilder();
                    Catalogo_Id = Convert.ToInt32(_dr["Catalogo_Id"]);

                    if (ds != null && ds.Tables.Contains("Configuracion") && ds.Tables["Configuracion"].Rows.Count > 0)
                    {
                        var row1 = ds.Tables["Configuracion"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
                        // If Configuracion is missing or empty, TableName keeps the value from the
                        // previous catalog, or stays empty on the first.
                        TableName = row1[0]["Tabla"].ToString();
                    }

                    if (CheckExistingTable(TableName) == 0)
                    {
                        var Fields = ds.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
                        var rowFields = ds.Tables["Field"].Select(string.Format("Fields_Id={0}", Fields[0]["Fields_Id"]));
                        st = new StringBuilder();
                        // CVE_ENC is an identity column and FHA_ALTA is NOT NULL, so rows inserted
                        // later must supply FHA_ALTA while CVE_ENC is generated by the server.
                        st.AppendLine("CREATE TABLE [dbo]." + SqlName(TableName) + "([CVE_ENC] [numeric](18, 0) IDENTITY(1,1) NOT NULL,[FHA_ALTA][datetime] NOT NULL,[Usuario][varchar](50) NULL, ");
                        FieldCol = CreateTableDinamic(rowFields);
                        st.AppendFormat(FieldCol + ")  ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]");

                        if (!string.IsNullOrEmpty(st.ToString()))
                        {
                            SqlHelper.ExecuteNonQuery(st.ToString(), ConnectionString);
                            InsertBitacoraLN("Crear tabla " + TableName, Article, _dr["Nombre"].ToString(), "OK", "");
                            IsNewTable = true;
                        }
                    }

                    //Columnas actuales de la BD
                    dt = SqlHelper.ExecuteDatatable("select top(0) * from " + TableName, ConnectionString);

                    // The zero-row query above yields the table's column schema without data; the
                    // three fixed columns are left out so only catalog fields are compared.
                    foreach (DataColumn Col in dt.Columns)
                    {
                        if ((Col.ColumnName != "CVE_ENC") && (Col.ColumnName != "FHA_ALTA") && (Col.ColumnName != "Usuario"))
                        {
                            var row = ListColumns.NewRow();
                            row["COLUMN_NAME"] = Col.ColumnName;
                            ListColumns.Rows.Add(row);
                        }
                    }
                    if (ds != null && ds.Tables.Contains("Fields") && ds.Tables["Fields"].Rows.Count > 0)
                    {
                        st = new StringBuilder();
                        var Fields = ds.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
                        if (ds != null && ds.Tables.Contains("Field") && ds.Tables["Field"].Rows.Count > 0)
                        {
                            var rowFields = ds.Tables["Field"].Select(string.Format("Fields_Id={0}", Fields[0]["Fields_Id"]));

                            foreach (System.Data.DataRow _DR in rowFields)
                            {
                                // A catalog field counts as present on a name match, which
                                // DataTable.Select compares case-insensitively by default; after a
                                // fresh CREATE TABLE every field normally matches, so nothing is
                                // added.
                                rows = ListColumns.Select("COLUMN_NAME='" + SqlText(_DR["FieldLORVAVEX"].ToString()) + "'");

                                if (rows.Length == 0)
                                {
                                    if (IsNewTable)
                                    {
                                        // Only TEXTO, FECHA and BIT produce a statement; a field
                                        // with any other type adds none, but its name still enters
                                        // ListNewFields for the log.
                                        if (_DR["TipoLORVAVEX"].ToString() == "TEXTO")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " NVARCHAR(" + SqlSize(_DR["TamañoLORVAVEX"].ToString()) + ") NULL;");
                                        if (_DR["TipoLORVAVEX"].ToString() == "FECHA")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " DATETIME NULL;");
                                        if (_DR["TipoLORVAVEX"].ToString() == "BIT")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " BIT NULL;");
                                        ListNewFields += _DR["FieldLORVAVEX"].ToString() + ",";
                                    }
                                    else
                                    {
                                        if (_DR["TipoLORVAVEX"].ToString() == "TEXTO")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " NVARCHAR(" + SqlSize(_DR["TamañoLORVAVEX"].ToString()) + ") NULL;");
                                        if (_DR["TipoLORVAVEX"].ToString() == "FECHA")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " DATETIME NULL;");
                                        if (_DR["TipoLORVAVEX"].ToString() == "BIT")
                                            st.AppendLine("ALTER TABLE " + TableName + " ADD " + SqlName(_DR["FieldLORVAVEX"].ToString()) + " BIT NULL;");
                                        ListNewColumn.Add(_DR);
                                        ListNewFields += _DR["FieldLORVAVEX"].ToString() + ",";
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(ListNewFields))
                            {
                                ListNewFields = ListNewFields.Substring(0, ListNewFields.Length - 1);
                            }
                            if (!string.IsNullOrEmpty(st.ToString()))
                            {
                                SqlHelper.ExecuteNonQuery(st.ToString(), ConnectionString);
                                // Article.Replace("LN", "") logs LN69B as 69B; this log row is
                                // written only when at least one column was added.
                                InsertBitacoraLN("Crear nuevos campos", Article.Replace("LN", ""), _dr["Nombre"].ToString(), "OK", "Campos nuevos creados " + ListNewFields);
                            }
                            // Clearing ListColumns here keeps one catalog's live columns from
                            // counting as present for the next catalog.
                            ListColumns.Clear();
                        }
                        // IsNewTable is reset so the next catalog starts as an existing table
                        // unless it is created too.
                        if (IsNewTable) IsNewTable = false;
                    }
                }
            }
            return 0;
        }
        catch (Exception ex)
        {
            InsertBitacoraLN("Crear nuevos campos", Article.Replace("LN", ""), Article, "ERROR", ex.Message);
            throw new Exception("AlterTableDinamic: " + ex.Message);
        }
    }

    /// <summary>
    /// The IF guard inserts only when no row has this Version and Article pair, so a repeat call
    /// adds nothing, while the first stamps FHA_ALTA with the server's getdate().
    /// </summary>
    public void InsertVersionLayout(string VersionLayout, string Article)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("IF ((SELECT COUNT(*) FROM LayoutVesionLN WHERE [Version]='" + SqlText(VersionLayout) + "' and Article ='" + SqlText(Article) + "')=0) BEGIN");
            sb.AppendLine("    INSERT INTO LayoutVesionLN ([FHA_ALTA], [Article], [Version]) values (getdate(), '" + SqlText(Article) + "', '" + SqlText(VersionLayout) + "')");
            sb.AppendLine("END");
            SqlHelper.ExecuteNonQuery(sb.ToString(), ConnectionString);
        }
        catch (Exception ex)
        {
            throw new Exception("InsertVersionLayout: " + ex.Message);
        }
    }

    /// <summary>
    /// Produces the column list for CREATE TABLE, e.g. rows A (TEXTO, 50) and B (FECHA) give "[A]
    /// [NVARCHAR](50) NULL,[B] [DATETIME] NULL". Type is cleared after each row so one field's type
    /// cannot carry into the next. With no rows, the trailing-comma Substring gets length -1 and
    /// throws, surfacing as a CreateTableDinamic exception.
    /// </summary>
    public string CreateTableDinamic(DataRow[] ListRow)
    {
        try
        {
            string Type = string.Empty;
            string CampoCreate = string.Empty;
            foreach (DataRow _DR in ListRow)
            {
                if (_DR["TipoLORVAVEX"].ToString() == "TEXTO")
                    Type = "[NVARCHAR](" + SqlSize(_DR["TamañoLORVAVEX"].ToString()) + ")";
                if (_DR["TipoLORVAVEX"].ToString() == "FECHA")
                    Type = "[DATETIME]";
                if (_DR["TipoLORVAVEX"].ToString() == "BIT")
                    Type = "[BIT]";
                CampoCreate += SqlName(_DR["FieldLORVAVEX"].ToString()) + " " + Type + " NULL,";
                Type = string.Empty;
            }

            CampoCreate = CampoCreate.Substring(0, CampoCreate.Length - 1);
            return CampoCreate;
        }
        catch (Exception ex)
        {
            throw new Exception("CreateTableDinamic: " + ex.Message);
        }
    }

    /// <summary>
    /// Returns 1 when OBJECT_ID finds an object with the given name and 0 otherwise, including when
    /// no row comes back; the server makes the check in one batch.
    /// </summary>
    public int CheckExistingTable(string TableName)
    {
        try
        {
            DataTable dt;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("IF OBJECT_ID('" + SqlText(TableName) + "') IS NOT NULL");
            sb.AppendLine("BEGIN");
            sb.AppendLine("	SELECT 1 AS Res");
            sb.AppendLine("END");
            sb.AppendLine("ELSE BEGIN");
            sb.AppendLine("	SELECT 0 AS Res");
            sb.AppendLine("END");
            dt = SqlHelper.ExecuteDatatable(sb.ToString(), ConnectionString);
            if (dt != null && dt.Rows.Count > 0)
            {
                return Convert.ToInt32(dt.Rows[0]["Res"].ToString());
            }
            return 0;
        }
        catch (Exception ex)
        {
            throw new Exception("ValidarUltimaVersionLayout: " + ex.Message);
        }
    }

    public DataTable FullTableLN(string TableName, string CadenaSQL)
    {
        string QuerySQl = string.Empty;
        try
        {
            // CadenaSQL is a ready column list and TableName a ready identifier; only rows with
            // Descargado 1 and eliminado 0 come back, with NULL counted as 0 in both.
            QuerySQl = "select " + CadenaSQL + " from " + TableName + " where isnull(Descargado,0)=1 and ISNULL(eliminado,0)=0";

            DataTable dt = SqlHelper.ExecuteDatatable(QuerySQl, ConnectionString);
            return dt;
        }
        catch (Exception ex)
        {
            throw new Exception("FullTableLN: " + ex.Message);
        }
    }

    /// <summary>
    /// Writes one BitacoraLN row stamped with getdate(). The message has its single quotes removed
    /// rather than doubled like the other values, and a null mensaje throws before anything is
    /// sent. Callers use this inside their catch blocks, so a failure here replaces their original
    /// error.
    /// </summary>
    public void InsertBitacoraLN(string Accion, string Articulo, string Catalogo, string Estatus, string mensaje)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("INSERT INTO BitacoraLN ([FHA_ALTA], [Accion],[Articulo], [Catalogo],[Estatus],[Mensaje]) values (getdate(), '" + SqlText(Accion) + "','" + SqlText(Articulo) + "', '" + SqlText(Catalogo) + "','" + SqlText(Estatus) + "','" + mensaje.Replace("'", "") + "')");
            SqlHelper.ExecuteNonQuery(sb.ToString(), ConnectionString);
        }
        catch (Exception ex)
        {
            throw new Exception("InsertVersionLayout: " + ex.Message);
        }
    }

    /// <summary>
    /// Runs one batch that counts LN69 and LN69B rows per Tipo into #Descargados (downloaded, not
    /// deleted) and #Eliminados (other flag combinations). It then inserts an
    /// ENC_BitacoraControl_LN header with the six dates and one DET_BitacoraControl_LN row per
    /// downloaded article and Tipo. It returns the header's identity, or 1 when no ID row comes
    /// back.
    /// </summary>
    public int InsertSummaryArticles(string FHAINI, string FHAFIN, string FHA_CAMBIO_SAT_69, string FHA_CAMBIO_DOC_69, string FHA_CAMBIO_SAT_69B, string FHA_CAMBIO_DOC_69B)
    {
        try
        {
            DataTable dt;
            StringBuilder st = new StringBuilder();
            st.AppendLine("CREATE TABLE #Descargados (ArticuloWS NVARCHAR(5),TipoWS NVARCHAR(100),TotalesWS INT)");
            st.AppendLine("INSERT INTO #Descargados SELECT '69' AS ArticuloWS,Tipo AS TipoWS,COUNT(Tipo) AS TotalesWS");
            st.AppendLine("FROM LN69");
            st.AppendLine("WHERE isnull(Descargado,0) =1 and isnull(Eliminado,0) =0");
            st.AppendLine("GROUP BY Tipo");
            st.AppendLine("UNION");
            st.AppendLine("SELECT '69B' as ArticuloWS,Tipo as TipoWS,COUNT(Tipo) as TotalesWS");
            st.AppendLine("FROM LN69B");
            st.AppendLine("WHERE isnull(Descargado,0) =1 and isnull(Eliminado,0) =0");
            st.AppendLine("GROUP BY Tipo");
            st.AppendLine("");
            st.AppendLine("CREATE TABLE #Eliminados (ArticuloWS NVARCHAR(5),TipoWS NVARCHAR(100),TotalesWS INT)");
            st.AppendLine("INSERT INTO  #Eliminados SELECT '69' AS ArticuloWS,Tipo AS TipoWS,COUNT(Tipo) AS TotalesWS");
            st.AppendLine("FROM LN69");
            st.AppendLine("WHERE  (isnull(Descargado,0) =0 and isnull(Eliminado,9) =0) or(isnull(Descargado,0) =0 and isnull(Eliminado,0) =1)or(isnull(Descargado,0) =1 and isnull(Eliminado,0) =1)");
            st.AppendLine("GROUP BY Tipo");
            st.AppendLine("UNION");
            st.AppendLine("SELECT '69B' AS ArticuloWS,Tipo AS TipoWS,COUNT(Tipo) AS TotalesWS");
            st.AppendLine("FROM LN69B");
            st.AppendLine("WHERE (isnull(Descargado,0) =0 and isnull(Eliminado,9) =0) or(isnull(Descargado,0) =0 and isnull(Eliminado,0) =1)or(isnull(Descargado,0) =1 and isnull(Eliminado,0) =1)");
            st.AppendLine("GROUP BY Tipo");
            st.AppendLine("");
            st.AppendLine("INSERT INTO ENC_BitacoraControl_LN (FHA_ALTA,FHA_Inicio,FHA_Fin,FHA_CAMBIO_SAT_69,FHA_CAMBIO_DOC_69,FHA_CAMBIO_SAT_69B,FHA_CAMBIO_DOC_69B)");
            st.AppendLine("values (getdate(),'" + SqlText(FHAINI) + "','" + SqlText(FHAFIN) + "','" + SqlText(FHA_CAMBIO_SAT_69) + "','" + SqlText(FHA_CAMBIO_DOC_69) + "','" + SqlText(FHA_CAMBIO_SAT_69B) + "','" + SqlText(FHA_CAMBIO_DOC_69B) + "')");
            st.AppendLine("DECLARE @ID INT");
            // @ID captures the identity generated by the header insert so the final SELECT can
            // return it after the temporary tables are dropped.
            st.AppendLine("SET @ID =@@IDENTITY");
            st.AppendLine("INSERT INTO DET_BitacoraControl_LN(IdDet,ArticuloWS,TipoWS,Tot_DescargadoWS ,Tot_EliminadosWS,GranTotalWS)");
            // The LEFT JOIN keeps each downloaded Tipo and fills missing deletions with 0, while a
            // Tipo that only appears in #Eliminados gets no detail row; e.g. 5 downloaded and 2
            // deleted of one Tipo in LN69 give 5, 2 and a GranTotalWS of 7.
            st.AppendLine("SELECT @@IDENTITY,D.ArticuloWS,D.TipoWS, D.TotalesWS AS Tot_DescargadoWS, isnull(E.TotalesWS,0) as Tot_EliminadosWS,(D.TotalesWS+isnull(E.TotalesWS,0)) as GranTotalWS FROM #Descargados D");
            st.AppendLine("LEFT OUTER JOIN");
            st.AppendLine("#Eliminados E ON E.ArticuloWS = D.ArticuloWS AND E.TipoWS = D.TipoWS");
            st.AppendLine("DROP TABLE #Eliminados ");
            st.AppendLine("DROP TABLE #Descargados");
            st.AppendLine("SELECT  @ID AS ID");
            dt = SqlHelper.ExecuteDatatable(st.ToString(), ConnectionString, 999);
            if (dt != null && dt.Rows.Count > 0)
                return Convert.ToInt32(dt.Rows[0]["ID"].ToString());
            return 1;
        }
        catch (Exception ex)
        {
            throw new Exception("InsertSummaryArticles: " + ex.Message);
        }
    }

    /// <summary>
    /// Only LN69 and LN69B are handled; any other Article returns 0 without touching the database.
    /// The layout XML for the article is read from ListLN69BLocal or ListLN69Local. Each Field
    /// entry whose FieldName is missing from the live table is added with ALTER TABLE using
    /// FieldType and FieldSize, all in one batch that is logged when non-empty.
    /// </summary>
    public int AlterTableDinamicLN(string Article)
    {
        try
        {
            DataTable ListColumns = new DataTable();
            DataTable dt = new DataTable();
            string ListNewFields = string.Empty;
            ListColumns.Columns.Add("COLUMN_NAME", typeof(string));
            DataRow[] rows;
            StringBuilder st = new StringBuilder();

            if (Article == "LN69" || Article == "LN69B")
            {
                ListNewFields = string.Empty;
                var xs = new DataSet();
                if (Article == "LN69B")
                    xs.ReadXml(ListLN69BLocal);
                else
                    xs.ReadXml(ListLN69Local);

                //Columnas actuales de la BD
                dt = SqlHelper.ExecuteDatatable("select top(0) * from " + Article, ConnectionString);

                st = new StringBuilder();
                foreach (DataColumn Col in dt.Columns)
                {
                    if ((Col.ColumnName != "CVE_ENC") && (Col.ColumnName != "FHA_ALTA") && (Col.ColumnName != "Usuario"))
                    {
                        var row = ListColumns.NewRow();
                        row["COLUMN_NAME"] = Col.ColumnName;
                        ListColumns.Rows.Add(row);
                    }
                }

                string FieldType = string.Empty;
                foreach (DataRow _DR in xs.Tables["Field"].Rows)
                {
                    rows = ListColumns.Select("COLUMN_NAME='" + SqlText(_DR["FieldName"].ToString()) + "'");

                    if (rows.Length == 0)
                    {
                        if (_DR["FieldType"].ToString() == "TEXTO")
                            FieldType = "[NVARCHAR](" + SqlSize(_DR["FieldSize"].ToString()) + ")";
                        if (_DR["FieldType"].ToString() == "FECHA")
                            FieldType = "[DATETIME]";
                        if (_DR["FieldType"].ToString() == "BIT")
                            FieldType = "[BIT]";
                        // Article doubles as the table name here, which the check above limits to
                        // LN69 or LN69B.
                        st.AppendLine("ALTER TABLE " + Article + " ADD " + SqlName(_DR["FieldName"].ToString()) + " " + FieldType + " NULL;");
                        ListNewFields += _DR["FieldName"].ToString() + ",";
                    }
                }
                if (!string.IsNullOrEmpty(ListNewFields))
                {
                    ListNewFields = ListNewFields.Substring(0, ListNewFields.Length - 1);
                }
                if (!string.IsNullOrEmpty(st.ToString()))
                {
                    SqlHelper.ExecuteNonQuery(st.ToString(), ConnectionString);
                    InsertBitacoraLN("Crear nuevos campos " + Article.Replace("LN", ""), Article.Replace("LN", ""), Article, "OK", "Campos nuevos creados " + ListNewFields);
                }

            }
            return 0;
        }
        catch (Exception ex)
        {
            // Logs the failure with the article both without and with its LN prefix before
            // rethrowing under the AlterTableDinamic label.
            InsertBitacoraLN("Crear nuevos campos", Article.Replace("LN", ""), Article, "ERROR", ex.Message);
            throw new Exception("AlterTableDinamic: " + ex.Message);
        }
    }
}
