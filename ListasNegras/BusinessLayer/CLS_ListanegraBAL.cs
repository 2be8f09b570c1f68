/*
 * Downloads the Article 69 and 69B blacklist catalogs listed in a download XML and checks the SAT
 * catalog pages for new or changed links. It brings the database layout up to date, bulk-loads
 * each CSV into its staging table, merges the staging tables into LN69 and LN69B, exports both as
 * pipe-separated files zipped into an output folder, and emails a summary. SaveIndividual drives
 * the whole run, and GetSettingLN must run first because it builds ConfigListaNegraInfo and
 * ConnectionString, which every other method reads. Steps pass state through instance fields: the
 * layout datasets, the summary tables, the publication dates, the positions that
 * GetPositionsArt69And69B sets for SetTableArt69And69B, and the error flag and folder that the
 * email step reads.
 */
#region Using

using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System;
using System.Xml;
using System.Data.OleDb;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using System.Net;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.ValidacionWebService;
using System.Text;
using Ionic.Zip;
using LORVAVEX.PROCNASA;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Linq;
using ScrapySharp.Extensions;
#endregion

namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer
{
    /// <summary>
    /// Holds per-run state in instance fields, so one instance serves one run: EstrucuraResult69B
    /// and EstructuraTablaPruebas add fixed columns to fields created with the instance, and
    /// DataTable.Columns.Add throws on a duplicate name if SaveIndividual runs twice on the same
    /// object.
    /// </summary>
    public class CLS_ListanegraBAL
    {
        #region VARIABLES
        /// <summary>
        /// Layout dataset read from ListArt69; the code reads its Catalogo, Configuracion, Fields,
        /// Field and Layout tables, linked by Catalogo_Id and Fields_Id.
        /// </summary>
        public DataSet Art69;
        /// <summary>
        /// Layout dataset for Article 69B, read from ListArt69B, with the same table structure as
        /// Art69; ProcessFiles picks it for every Articulo other than "69".
        /// </summary>
        public DataSet Art69B;
        /// <summary>
        /// Keeps the mapped table of the most recent 69B file processed; each later 69B file
        /// replaces it.
        /// </summary>
        DataTable dt_lista69b = new DataTable();
        /// <summary>
        /// Running count of mapped rows across all files of both articles, summed in ProcessFiles.
        /// </summary>
        int Totales69 = 0;
        /// <summary>
        /// Import summary with one row per file that reaches the end of ProcessFiles; its columns
        /// come from EstrucuraResult69B, and EnviarResultadosDescargas renders it as HTML rows
        /// split by Articulo.
        /// </summary>
        DataTable Dt_Totales = new DataTable();
        /// <summary>
        /// Holds at most one randomly chosen row per imported file (file, Tipo, article, RFC),
        /// which EnviarResultadosDescargas checks against the validation web service.
        /// </summary>
        DataTable Dt_Pruebas = new DataTable();

        /// <summary>
        /// Publication text scraped from the 69B catalog page by VerificarFechaActualizaionSAT;
        /// SetTableArt69And69B writes it into columns whose ValorDefault names this field, and the
        /// email title shows it.
        /// </summary>
        public string FechaPublicacionSAT_69B = string.Empty;
        /// <summary>
        /// Same as FechaPublicacionSAT_69B, but scraped from the Article 69 catalog page.
        /// </summary>
        public string FechaPublicacionSAT_69 = string.Empty;
        /// <summary>
        /// Taken from the first line of each 69B CSV in ProcessFiles, just before that file is
        /// mapped, so its rows can copy it through ValorDefault.
        /// </summary>
        public string FechaPublicacionDOC_69B = string.Empty;
        
        /// <summary>
        /// Records the staging table name of the last 69B file processed.
        /// </summary>
        private string BookNameLista69B = "";
        public DataTable dt_Art69 = new DataTable();
        public DataTable dt_Art69B = new DataTable();
        public DataTable dt_Art69_Conf = new DataTable();
        public DataTable dt_Art69B_Conf = new DataTable();
        /// <summary>
        /// Row number (in the CSV) of the header line for the current catalog, set by
        /// GetPositionsArt69And69B; VerificarColumnasDocAndBD reads lines up to it.
        /// </summary>
        int FilaInicial = 0;
        /// <summary>
        /// Column offset read from the catalog configuration alongside FilaInicial.
        /// </summary>
        int ColumnaInicial = 0;
        /// <summary>
        /// Fields_Id of the current catalog's field group; SetTableArt69And69B filters the layout's
        /// Field rows by it for each column.
        /// </summary>
        int FieldsIdActual = 0;
        /// <summary>
        /// 1-based position of the key column (Tipo, or RFC) that decides which source rows are
        /// mapped; it keeps its last value when a catalog is not found in the layout.
        /// </summary>
        int PosicionTipo = 0;
        /// <summary>
        /// Semicolon-separated names of expected CSV files that did not exist after download; a
        /// non-empty value makes the email report an error.
        /// </summary>
        string ListExcelNoEncontrados = "";
        /// <summary>
        /// Comma-separated names of configuration files recreated from embedded defaults by
        /// CreateFileDefault; SaveIndividual trims the trailing comma before it is reported.
        /// </summary>
        string ArchivoXMLNoEncontrados = "";
        /// <summary>
        /// Timestamped folder name of the form LN-yyyyMMdd-HHmmss under LogErrores;
        /// SetTableArt69And69B writes error logs there and the email step zips it.
        /// </summary>
        public string DirErroresArt = "";
        /// <summary>
        /// Set once any SetTableArt69And69B call records an error or a truncation and never reset
        /// during the run; it switches on the error text and the zip attachment in the email.
        /// </summary>
        bool ErrorImportacion = false;
        /// <summary>
        /// Layout versions are kept as strings and compared as numbers in SaveIndividual; "0" means
        /// none was found.
        /// </summary>
        string UltimaVersionLN69B_BD = "0";
        string UltimaVersionLN69_BD = "0";
        string VersionLN69B_XML = "0";
        string VersionLN69_XML = "0";
        /// <summary>
        /// Accumulates the SQL update template with its placeholders replaced;
        /// OverwriteUpdateOrInsertLN for 69 starts it and the 69B call continues from it, before
        /// SaveIndividual writes it to disk.
        /// </summary>
        public string CadenaScripsUpdateLN = string.Empty;
        /// <summary>
        /// HTML findings from ValidarCatalogosSAT (new catalogs or changed links); a non-empty
        /// value makes the email report an error and get the alert subject.
        /// </summary>
        public string NotificacionesSAT = string.Empty;
        /// <summary>
        /// True when GetPositionsArt69And69B found an Article 69 layout whose RFC field comes
        /// before any included Tipo field; SetTableArt69And69B then filters on the RFC sentinel and
        /// clears the flag.
        /// </summary>
        Boolean SinTipo = false;

        #endregion

        #region PROPIEDADES

        /// <summary>
        /// Replaced by GetSettingLN from the configuration's Conexion section, so any value set
        /// before SaveIndividual is overwritten.
        /// </summary>
        public string ConnectionString { get; set; }
        /// <summary>
        /// Replaced with a new object by GetSettingLN; it supplies every path, URL, credential and
        /// mail setting the other methods use.
        /// </summary>
        public CLS_ConfigListasNegrasInfo ConfigListaNegraInfo { get; set; }
        #endregion

        /// <method>SaveIndividual</method>
        /// <returns>int</returns>
        /// <summary>Descarga los archivos CSV de listas negras, los importa a las tablas y genera los archivos CSV de LORVAVEX
        /// </summary>
        /// <returns></returns>
        public int SaveIndividual()
        {
            #region CREAR OBJETOS
            // Passed to EnviarResultadosDescargas and appended to the rethrown message.
            string Errores = "";
            string fechaFinal = string.Empty;
            string fecha = string.Empty;
            string CSV_Excel = string.Empty;
            // Each entry packs one download row as "FileName|TableName|Articulo|Catalogo|URL";
            // DeleteAndDownloadFiles, ProcessFiles and the import loop split it on '|' and read
            // indices 0 to 4, so a value containing '|' shifts every later field.
            List<string> ListArchivos = new List<string>();
            #endregion
            try
            {
                // Must come first: the data-access object built next and every path used below
                // come from the ConfigListaNegraInfo this call creates.
                GetSettingLN();
                // One data-access object serves logging, versioning and the final merge for the
                // whole run; other methods build their own with the same connection string.
                CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
                {
                    ConnectionString = ConnectionString,
                    DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE,
                    ListLN69BLocal = ConfigListaNegraInfo.ListLN69BLocal,
                    ListLN69Local = ConfigListaNegraInfo.ListLN69Local
                };
                #region CREACION DE DIRECTORIOS POR DEFAULT
                // Start timestamp of the run; InsertOrUpdateLN receives it as the merge date and
                // InsertSummaryArticles as the start time.
                fecha = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss.fff");
                // Each missing configuration file is recreated from an embedded resource, and
                // CreateFileDefault appends its name to ArchivoXMLNoEncontrados so the email
                // reports the restore.
                if (!File.Exists(ConfigListaNegraInfo.ListDownload))
                    CreateFileDefault(ConfigListaNegraInfo.ListDownload, "DownloadExcel.xml", Properties.Resources.DownloadExcel);
                if (!File.Exists(ConfigListaNegraInfo.ListArt69))
                    CreateFileDefault(ConfigListaNegraInfo.ListArt69, "XML_ART_69.xml", Properties.Resources.XML_ART_69);
                if (!File.Exists(ConfigListaNegraInfo.ListArt69B))
                    CreateFileDefault(ConfigListaNegraInfo.ListArt69B, "XML_ART_69B.xml", Properties.Resources.XML_ART_69B);
                if (!File.Exists(ConfigListaNegraInfo.DirscriptsUPDATE))
                    CreateFileDefault(ConfigListaNegraInfo.DirscriptsUPDATE, "UpdateOrInsertLN.sql", Properties.Resources.UpdateOrInsertLN);
                // Drops the trailing comma left by CreateFileDefault, e.g. "A.xml,B.xml," becomes
                // "A.xml,B.xml".
                if (!string.IsNullOrEmpty(ArchivoXMLNoEncontrados))
                    ArchivoXMLNoEncontrados = ArchivoXMLNoEncontrados.Substring(0, ArchivoXMLNoEncontrados.Length - 1);
                #endregion

                ListaDAL.InsertBitacoraLN("Inicia proceso de Descarga", "", "", "", "");

                #region LECTURA DE EXCEL DE DESCARGA
                DataSet DsDownLoad = new DataSet();
                // The first table of this XML supplies FileName, TableName, Articulo, Catalogo and
                // URL for each download, plus TituloSAT, which ValidarCatalogosSAT matches against
                // link texts.
                DsDownLoad.ReadXml(ConfigListaNegraInfo.ListDownload);

                //Se agrega la validacion de URL de SAT
                string Errores69 = ValidarCatalogosSAT(ConfigListaNegraInfo.URLCatalogo69, "69", DsDownLoad, ListaDAL);
                // Each result is empty when the page matches the configuration, HTML findings when
                // it does not, or a string starting with "Error la Validar CatalogosSAT" when the
                // page could not be read.
                string Errores69B = ValidarCatalogosSAT(ConfigListaNegraInfo.URLCatalogo69B, "69B", DsDownLoad, ListaDAL);
                // Findings enter NotificacionesSAT but error strings do not; for example, findings
                // for 69 together with an error for 69B leave only the 69 findings, and two empty
                // results leave it empty.
                if (!string.IsNullOrEmpty(Errores69) && !Errores69.Contains("Error la Validar CatalogosSAT"))
                {
                    if (!string.IsNullOrEmpty(Errores69B) && !Errores69B.Contains("Error la Validar CatalogosSAT"))
                        NotificacionesSAT = Errores69 + Errores69B;
                    else
                        NotificacionesSAT = Errores69;
                }
                else
                {
                    // Reached when the 69 result is empty or an error; the 69B result is used
                    // unless it is an error, and an empty 69B result leaves NotificacionesSAT
                    // empty.
                    if (!Errores69B.Contains("Error la Validar CatalogosSAT"))
                        NotificacionesSAT = Errores69B;
                }

                /// Recorriendo cada registro del DataSet
                /// se envian los parametros necesarios para realizar el proceso en el metodo ProcessFiles

                foreach (DataRow dr in DsDownLoad.Tables[0].Rows)
                {
                    // Copies the five columns by name, so a download XML row missing any of them
                    // fails here and the whole run goes to the outer catch.
                    ListArchivos.Add(string.Format("{0}|{1}|{2}|{3}|{4}", dr["FileName"], dr["TableName"], dr["Articulo"], dr["Catalogo"], dr["URL"]));
                }

                #endregion

                #region LECTURA DE XML'S DE ARTICULOS
                Art69 = new DataSet();
                // Both layout datasets are loaded before the version check because
                // AlterTableDinamic and OverwriteUpdateOrInsertLN read them.
                Art69.ReadXml(ConfigListaNegraInfo.ListArt69);
                Art69B = new DataSet();
                Art69B.ReadXml(ConfigListaNegraInfo.ListArt69B);
                // Cleared so the first OverwriteUpdateOrInsertLN call reads the SQL template file
                // again instead of reusing text from an earlier run on this instance.
                CadenaScripsUpdateLN = string.Empty;

                // Each version lookup is logged right away so a failed run still records how far
                // it got.
                UltimaVersionLN69_BD = ListaDAL.ValidateLastVersionLayoutBD("69");
                ListaDAL.InsertBitacoraLN("Validar Version Layout en DB", "69", "", "OK", UltimaVersionLN69_BD);
                UltimaVersionLN69B_BD = ListaDAL.ValidateLastVersionLayoutBD("69B");
                ListaDAL.InsertBitacoraLN("Validar Version Layout en DB", "69B", "", "OK", UltimaVersionLN69B_BD);

                // "A69" selects the Article 69 layout file; any other argument reads the 69B file,
                // and a file without a Layout table returns "0".
                VersionLN69_XML = GetVersionArt69And69BXML("A69");
                ListaDAL.InsertBitacoraLN("Validar Version Layout XML en archivo actual", "69", "", "OK", VersionLN69_XML);
                VersionLN69B_XML = GetVersionArt69And69BXML("A69B");
                ListaDAL.InsertBitacoraLN("Validar Version XML en archivo actual", "69B", "", "OK", VersionLN69B_XML);

                // Versions are parsed as doubles with the thread's current culture, so "1.10"
                // counts as 1.1 and is lower than "1.9"; tables change only when the XML version
                // is strictly higher.
                if (Convert.ToDouble(VersionLN69_XML) > Convert.ToDouble(UltimaVersionLN69_BD))
                {
                    ListaDAL.InsertBitacoraLN("Inicia proceso de actualizacion de campos y tablas", "69", "", "", "");
                    // Columns are altered before the new version is stored, so a failure here
                    // leaves the old version in place and the next run tries the alteration again.
                    ListaDAL.AlterTableDinamic(Art69, "LN69");
                    ListaDAL.InsertVersionLayout(VersionLN69_XML, "69");
                    ListaDAL.InsertBitacoraLN("Actualizar version de layout en la tabla LayoutVesionLN", "69", "", "OK", VersionLN69_XML);
                }

                if (Convert.ToDouble(VersionLN69B_XML) > Convert.ToDouble(UltimaVersionLN69B_BD))
                {
                    ListaDAL.InsertBitacoraLN("Inicia proceso de actualizacion de campos y tablas", "69B", "", "", "");
                    ListaDAL.AlterTableDinamic(Art69B, "LN69B");
                    ListaDAL.InsertVersionLayout(VersionLN69B_XML, "69B");
                    ListaDAL.InsertBitacoraLN("Actualizar version de layout en la tabla LayoutVesionLN", "69B", "", "OK", VersionLN69B_XML);
                }
                // Runs on every pass, independent of the version comparison above.
                ListaDAL.AlterTableDinamicLN("LN69");
                ListaDAL.AlterTableDinamicLN("LN69B");


                // The 69 call must run first: it reads the template from DirscriptsUPDATETMP, and
                // the 69B call then continues from the partly filled CadenaScripsUpdateLN, so one
                // script ends up with both articles' placeholders replaced.
                OverwriteUpdateOrInsertLN(Art69, "69");
                OverwriteUpdateOrInsertLN(Art69B, "69B");
                ListaDAL.InsertBitacoraLN("Actualizar UpdateOrInsertLN.sql", "", "", "OK", "");

                // The filled script overwrites the file at DirscriptsUPDATE, the same path handed
                // to the data-access object, and the field is cleared afterwards.
                if (!string.IsNullOrEmpty(CadenaScripsUpdateLN))
                {
                    CLS_FileAccess.WriteTextFile(ConfigListaNegraInfo.DirscriptsUPDATE, CadenaScripsUpdateLN);
                    CadenaScripsUpdateLN = string.Empty;
                }
                #endregion
                // Set before any import, because SetTableArt69And69B writes its error logs into
                // this folder and EnviarResultadosDescargas zips the same folder later.
                DirErroresArt = string.Format("LN-{0}{1}{2}-{3}{4}{5}",
                                                    DateTime.Now.Year,
                                                    DateTime.Now.Month.ToString("D2"),
                                                    DateTime.Now.Day.ToString("D2"),
                                                    DateTime.Now.Hour.ToString("D02"),
                                                    DateTime.Now.Minute.ToString("D2"),
                                                    DateTime.Now.Second.ToString("D2"));
                // Both summary tables need their columns before ProcessFiles adds rows to them.
                EstrucuraResult69B();
                EstructuraTablaPruebas();
                string DirectorioHistorial = ConfigListaNegraInfo.DirectorioHistorial;
                string Descargas = ConfigListaNegraInfo.Descargas;

                ListaDAL.InsertBitacoraLN("Iniciar proceso de descargar de archivos CSV", "", "", "OK", "");
                // Download failures do not stop the run: DeleteAndDownloadFiles logs its own
                // errors and this catch ignores anything else, so a failed file shows up later
                // only as a missing file.
                foreach (string file in ListArchivos)
                {
                    try
                    {
                        DeleteAndDownloadFiles(Descargas, file, ListaDAL);
                    }
                    catch { }
                }
                ListaDAL.InsertBitacoraLN("Finalizo proceso de descargar de archivos CSV", "", "", "OK", "");

                #region  FECHA DE PUBLICACION SAT
                #region FECHA 69B
                // Reads the publication dates before import, because SetTableArt69And69B can copy
                // them into rows.
                FechaPublicacionSAT_69B = VerificarFechaActualizaionSAT(ConfigListaNegraInfo.URLCatalogo69B, "Listado69B");
                // The scrape above throws if the page cannot be read or has no date marker, which
                // ends the run through the outer catch.
                ListaDAL.InsertBitacoraLN("Fechas de actualizacion de Documentos SAT", "69B", "", "OK", this.FechaPublicacionSAT_69B);
                #endregion

                #region FECHA 69
                FechaPublicacionSAT_69 = VerificarFechaActualizaionSAT(ConfigListaNegraInfo.URLCatalogo69, "Listado69");
                ListaDAL.InsertBitacoraLN("Fechas de actualizacion de Documentos SAT", "69", "", "OK", this.FechaPublicacionSAT_69);
                #endregion

                #endregion

                #region COMPRIMIR ARCHIVOS CSV
                // The history archive holds the whole Descargas directory as it is now; the file
                // name is built from the current time to the second.
                string zipFileHist = string.Format("LN-{0}{1}{2}-{3}{4}{5}.zip",
                                    DateTime.Now.Year,
                                    DateTime.Now.Month.ToString("D2"),
                                    DateTime.Now.Day.ToString("D2"),
                                    DateTime.Now.Hour.ToString("D02"),
                                    DateTime.Now.Minute.ToString("D2"),
                                    DateTime.Now.Second.ToString("D2"));
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(Descargas);
                    // DirectorioHistorial is joined by plain concatenation, so it must end with a
                    // path separator.
                    zip.Save(DirectorioHistorial + zipFileHist);
                    ListaDAL.InsertBitacoraLN("Comprimir archivo de historial de archivos CSV", "", "", "OK", DirectorioHistorial + zipFileHist);
                }
                #endregion


                #region PROCESO DE IMPORTACION DE ARCHIVOS

                // Files that exist are imported one by one; a missing file is only noted, while an
                // exception from ProcessFiles is logged and rethrown, which skips the remaining
                // files and the merge.
                foreach (string file in ListArchivos)
                {
                    #region BULK DE CSV VS TABLAS
                    try
                    {
                        string[] ArrayArchivo = file.Split('|');
                        // Descargas is also joined by concatenation and must end with a path
                        // separator.
                        string Excel = string.Format("{0}{1}", Descargas, ArrayArchivo[0]);
                        // Valida si el archivo existe o no
                        if (File.Exists(Excel))
                        {
                            ListaDAL.InsertBitacoraLN("Iniciar importacion de catalogo " + ArrayArchivo[3], ArrayArchivo[2], ArrayArchivo[3], "", "");
                            ProcessFiles(Descargas, file);
                            ListaDAL.InsertBitacoraLN("Finzalizo importacion de catalogo " + ArrayArchivo[3], ArrayArchivo[2], ArrayArchivo[3], "OK", "");

                        }
                        else
                        {
                            // Builds a semicolon list of missing files, e.g. two misses give
                            // "a.csv;b.csv".
                            if (string.IsNullOrEmpty(ListExcelNoEncontrados))
                            {
                                ListExcelNoEncontrados = ArrayArchivo[0];
                            }
                            else
                            {
                                ListExcelNoEncontrados = ListExcelNoEncontrados + ";" + ArrayArchivo[0];
                            }
                        }
                    }
                    catch (Exception w)
                    {
                        ListaDAL.InsertBitacoraLN("importacion", "", "", "ERROR", w.Message);
                        // The new exception carries only the message, and SaveIndividual's outer
                        // catch then sends the failure email.
                        throw new Exception(w.Message);
                    }
                    #endregion
                }
                ////// Insertar o Actualizar Lista negras basadas en datos traidos por el Bulk
                ListaDAL.InsertBitacoraLN("Iniciar actualizacion de tablas LN69 y LN69B", "", "", "OK", "");
                // Merges the staging tables into LN69 and LN69B using the start timestamp; a
                // non-empty returned message makes the summary email report an error.
                string mensaje = ListaDAL.InsertOrUpdateLN(fecha);

                #region CREAR CVS PARA LORVAVEX
                // The temporary export folder is emptied so the zip built below contains only this
                // run's CSV files.
                foreach (string fileTMP in System.IO.Directory.GetFiles(ConfigListaNegraInfo.Dir_CSV_NASATMP))
                    System.IO.File.Delete(fileTMP);
                // The output folder is listed before the new zip is moved in, so the cleanup loop
                // below deletes only older files and keeps the new one.
                string[] ArchivosAnteriores = Directory.GetFiles(ConfigListaNegraInfo.Dir_CSV_LORVAVEX);


                ListaDAL.InsertBitacoraLN("Iniciando generacion de archivo CSV de tabla LN69", "A69", "", "", "");
                // The returned base file name is only logged; the same variable is overwritten by
                // the 69B export.
                CSV_Excel = CSV_Excel_LN69();
                ListaDAL.InsertBitacoraLN("Finzalizo generacion de archivo CSV de tabla LN69", "A69", "", "OK", CSV_Excel);

                ListaDAL.InsertBitacoraLN("Iniciando generacion de archivo CSV de tabla LN69N", "A69B", "", "", "");
                CSV_Excel = CSV_Excel_LN69B();
                ListaDAL.InsertBitacoraLN("Finzalizo generacion de archivo CSV de tabla LN69N", "A69B", "", "OK", CSV_Excel);

                string NewFileZip = string.Format("LN-{0}{1}{2}-{3}{4}{5}.zip",
                DateTime.Now.Year,
                DateTime.Now.Month.ToString("D2"),
                DateTime.Now.Day.ToString("D2"),
                DateTime.Now.Hour.ToString("D02"),
                DateTime.Now.Minute.ToString("D2"),
                DateTime.Now.Second.ToString("D2"));
                // The new zip is saved inside the folder it archives and then moved to
                // Dir_CSV_LORVAVEX; both paths rely on the folder settings ending with a
                // separator.
                using (ZipFile zip = new ZipFile())
                {
                    zip.AddDirectory(ConfigListaNegraInfo.Dir_CSV_NASATMP);
                    zip.Save(ConfigListaNegraInfo.Dir_CSV_NASATMP + NewFileZip);
                    ListaDAL.InsertBitacoraLN("Compresion de archivos CSV de tabla LN69N", "", "", "OK", ConfigListaNegraInfo.Dir_CSV_NASATMP + NewFileZip);
                }
                File.Move(ConfigListaNegraInfo.Dir_CSV_NASATMP + NewFileZip, ConfigListaNegraInfo.Dir_CSV_LORVAVEX + NewFileZip);

                //Escribir Url para descargar
                string xmlDownload = File.ReadAllText(ConfigListaNegraInfo.URLDownloadCSVTMP);
                // The template's @URL69 marker becomes the zip file name (not a full path) and
                // @Fecha69 becomes today's short date in the current culture, then the result
                // overwrites the URLDownloadCSV file.
                xmlDownload = xmlDownload.Replace("@URL69", NewFileZip).Replace("@Fecha69", DateTime.Now.ToShortDateString());
                CLS_FileAccess.WriteTextFile(ConfigListaNegraInfo.URLDownloadCSV, xmlDownload);
                ListaDAL.InsertBitacoraLN("Actualizacion de URL de descarga de archivos CSV LORVAVEX", "", "", "OK", xmlDownload);

                // Each old file is deleted on its own; a failure is logged and the loop continues,
                // so one locked file does not stop the run.
                foreach (string FileDP in ArchivosAnteriores)
                {
                    try
                    {
                        ListaDAL.InsertBitacoraLN("Eliminar archivos anteriores " + FileDP, "", "", "OK", "");
                        File.Delete(FileDP);
                    }
                    catch (Exception w)
                    {
                        ListaDAL.InsertBitacoraLN("Eliminar archivos anteriores " + FileDP, "", "", "ERROR", w.Message);
                    }
                }

                #endregion

                #endregion

                // Resumen de Archivos descargados y procesados
                // + Se notifica a por correo con un archivo Zip las descrepancias de columnas que no se pudieron convertir.
                EnviarResultadosDescargas(mensaje, ListArchivos, ListExcelNoEncontrados, Errores, false);
                ListaDAL.InsertBitacoraLN("Envio de correo a administrador", "", "", "OK", "");

                fechaFinal = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                // The returned id comes from the data-access object's summary insert and is the
                // method's result.
                int idSummaryPublication = ListaDAL.InsertSummaryArticles(fecha, fechaFinal, this.FechaPublicacionSAT_69, "", this.FechaPublicacionSAT_69B, this.FechaPublicacionDOC_69B);

                return idSummaryPublication;
            }
            catch (Exception e)
            {
                // The failure email is sent with HasError true, which skips the tables and puts
                // the exception message in the error text; the exception is then rethrown with
                // this method's prefix.
                EnviarResultadosDescargas(e.Message, ListArchivos, ListExcelNoEncontrados, Errores, true);
                string message = "CLS_ListanegraBAL.SaveIndividual: " + e.Message + "; " + Errores;
                throw new Exception(message);
            }
        }

        /// <method>DeleteAndDownloadFiles</method>
        /// <returns>void</returns>
        /// <summary>Elimina el archivo CSV existente y lo descarga nuevamente desde la URL configurada
        public void DeleteAndDownloadFiles(string path, string file, CLS_ListanegraDAO ListaDAL)
        {
            // Split before the try so the catch can still log the catalog and URL.
            string[] ArrayArchivo = file.Split('|');
            try
            {
                string fileName = ArrayArchivo[0];
                string url = ArrayArchivo[4];
                /// Saber si existe el archivo CSV, se elimina para descargar uno nuevo
                string filePathCV = string.Format("{0}{1}", path, fileName);
                // Any earlier copy is removed first, so a failed download leaves no file and the
                // import loop reports it as missing instead of loading stale data.
                if (File.Exists(filePathCV))
                {
                    File.Delete(filePathCV);
                }
                ///OBTENER LINK DE DESCARGA
                WebClient wcClient = new WebClient();
                // WebClient.DownloadFile writes the response straight to Descargas plus the file
                // name.
                wcClient.DownloadFile(url, path + fileName);
                ListaDAL.InsertBitacoraLN("Descarga de Catalogo " + ArrayArchivo[3], ArrayArchivo[2], ArrayArchivo[3], "OK", url);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed here, so the run continues with the next file.
                ListaDAL.InsertBitacoraLN("Descarga de Catalogo " + ArrayArchivo[3] + " (" + ArrayArchivo[4] + ")", ArrayArchivo[2], ArrayArchivo[3], "Error", e.Message);
            }
        }
        /// <method>ProcessFiles</method>
        /// <returns>void</returns>
        /// <summary>Procesar archivos que fueron descagados del proceso anterior, los lee con GetCSVFile69New,
        /// los carga a la tabla correspondiente y registra el resumen de la importacion
        public void ProcessFiles(string path, string file)
        {
            // Splits the packed entry built in SaveIndividual; index 3 (Catalogo) selects the
            // layout entries and index 1 is the staging table name.
            string[] ArrayArchivo = file.Split('|');
            //Archivo|TableName|Articulo|Catalogo|URL
            string fileName = ArrayArchivo[0];
            string tableName = ArrayArchivo[1];
            string Articulo = ArrayArchivo[2];
            string fecha = "";
            // This data-access object gets no local layout paths, so it is used only for
            // truncation, bulk loads and logging.
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString,
                DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE
            };
            try
            {
                #region TRUNCATE TABLA

                // The staging table is emptied first so that only this run's rows reach the merge;
                // a failure after this leaves it empty.
                ListaDAL.TruncateTable(tableName);
                DataTable dt_file = new DataTable();
                // Every file is read as CSV through the catalog's layout, choosing the 69B dataset
                // for Articulo "69B" and the 69 dataset otherwise.
                string Excel = path + fileName;
                /// Se sabe que siempre son CSV
                DataTable dt_Data = CLS_Excel.GetCSVFile69New(Excel, Articulo == "69B" ? this.Art69B : this.Art69, ArrayArchivo[3], Articulo);
                DataRow dr;
                #endregion

                if (Articulo == "69B")
                {
                    BookNameLista69B = tableName;
                    //OBTENER FECHA DE ARTICULO 69B;
                    string[] lineas = System.IO.File.ReadAllLines(Excel);
                    // Takes the first comma-separated field of the first line and keeps everything
                    // after its first 27 characters as the document date; a shorter field makes
                    // Substring throw. It is set before mapping so this file's rows can copy it.
                    string[] linea1 = lineas[0].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    this.FechaPublicacionDOC_69B = linea1[0].Substring(27);

                    // SetTableArt69And69B also sets FilaInicial for this catalog, which
                    // VerificarColumnasDocAndBD reads further down.
                    dt_file = SetTableArt69And69B(dt_Data, ArrayArchivo[3], Art69B, "69B", tableName);
                    dt_lista69b = dt_file;
                    // An empty mapped table skips the bulk load, leaving the truncated staging
                    // table empty.
                    if (dt_file != null && dt_file.Rows.Count > 0)
                    {
                        ListaDAL.BulkIns(dt_file, tableName);
                    }
                }
                else if (Articulo == "69")
                {
                    dt_file = SetTableArt69And69B(dt_Data, ArrayArchivo[3], Art69, "69", tableName);
                    if (dt_file != null && dt_file.Rows.Count > 0)
                    {
                        ListaDAL.BulkIns(dt_file, tableName);
                    }
                }

                #region RESUMEN DE CARGAS A TABLAS
                // The summary row is created now but added only after the column check, so a
                // failure in between adds no row.
                dr = Dt_Totales.NewRow();
                // An Articulo other than "69" or "69B" leaves dt_file as the empty table created
                // above, so the file adds 0 to the totals and no sample is taken.
                Totales69 += dt_file.Rows.Count;
                if (dt_file.Rows.Count > 0)
                {
                    // Picks one row uniformly in [0, Count); for 500 rows the index is 0 to 499.
                    // That row's Tipo and RFC are later looked up through the web service.
                    Random ran = new Random();
                    int index = ran.Next(0, dt_file.Rows.Count);
                    string Estatus = dt_file.Rows[index]["Tipo"].ToString();

                    DataRow drToPrueba = Dt_Pruebas.NewRow();
                    drToPrueba["Archivo"] = fileName;
                    drToPrueba["Estatus"] = Estatus;
                    drToPrueba["Articulo"] = Articulo;
                    drToPrueba["RFC"] = dt_file.Rows[index]["RFC"].ToString();
                    drToPrueba["Respuesta"] = "";
                    drToPrueba["Resultado"] = "";

                    Dt_Pruebas.Rows.Add(drToPrueba);
                }
                // Compares the header row of the CSV with the column count the database expects;
                // the result always has four entries: database count, file count, difference and
                // extra column names.
                List<string> ParamsImport = null;
                if (Articulo == "69")
                {
                    // Only Articulo "69" uses the 69 layout here; every other value uses the 69B
                    // layout.
                    ParamsImport = VerificarColumnasDocAndBD(Excel, FilaInicial, tableName, Art69, ArrayArchivo[3]);
                    ListaDAL.InsertBitacoraLN("Verificar columnas de arhivo " + ArrayArchivo[0], Articulo, ArrayArchivo[3], "OK", "ColumnasBD:" + ParamsImport[0] + "; ColumnasDoc: " + ParamsImport[1] + "; Dif_Columnas: " + ParamsImport[2] + "; ColumExtras: " + ParamsImport[3]);
                }
                else
                {
                    ParamsImport = VerificarColumnasDocAndBD(Excel, FilaInicial, tableName, Art69B, ArrayArchivo[3]);
                    ListaDAL.InsertBitacoraLN("Verificar columnas de arhivo " + ArrayArchivo[0], Articulo, ArrayArchivo[3], "OK", "ColumnasBD:" + ParamsImport[0] + "; ColumnasDoc: " + ParamsImport[1] + "; Dif_Columnas: " + ParamsImport[2] + "; ColumExtras: " + ParamsImport[3]);
                }

                // Total and TotalIndividual both get the mapped row count, and Dif_Descargados is
                // fixed at 0; the count strings from ParamsImport are converted to the int columns
                // on assignment.
                dr["Estatus"] = tableName;
                dr["Articulo"] = Articulo;
                dr["Total"] = dt_file.Rows.Count;
                dr["TotalIndividual"] = dt_file.Rows.Count;
                dr["Dif_Descargados"] = 0;
                dr["ColumnasBD"] = ParamsImport[0];
                dr["ColumnasDoc"] = ParamsImport[1];
                dr["Dif_Columnas"] = ParamsImport[2];
                dr["ColumExtras"] = ParamsImport[3];
                Dt_Totales.Rows.Add(dr);
                #endregion
            }
            catch (Exception ex)
            {
                // Logs the failure with the catalog and rethrows with the file name; the empty
                // fecha adds nothing to the message.
                ListaDAL.InsertBitacoraLN("Importar catalogo " + ArrayArchivo[3], Articulo, ArrayArchivo[3], "ERROR", ex.Message);
                throw new Exception("Process File " + fileName + ": Fcha: " + fecha + ex.Message);
            }
        }

        /// <method>EstrucuraResult69B</method>
        /// <returns>void</returns>
        /// <summary>Contruccion del DataTable de resumen de TOTAL's de importaciones de documentos
        public void EstrucuraResult69B()
        {
            // These column names are what ProcessFiles fills and EnviarResultadosDescargas reads;
            // renaming one here means changing both.
            Dt_Totales.Columns.Add("Estatus", typeof(string));
            Dt_Totales.Columns.Add("Articulo", typeof(string));
            Dt_Totales.Columns.Add("Total", typeof(int));
            Dt_Totales.Columns.Add("TotalIndividual", typeof(int));
            Dt_Totales.Columns.Add("Dif_Descargados", typeof(int));
            Dt_Totales.Columns.Add("ColumnasBD", typeof(int));
            Dt_Totales.Columns.Add("ColumnasDoc", typeof(int));
            Dt_Totales.Columns.Add("Dif_Columnas", typeof(int));
            Dt_Totales.Columns.Add("ColumExtras", typeof(string));
        }
        /// <method>EnviarResultadosDescargas</method>
        /// <returns>void</returns>
        /// <summary>Envia correo de resumenes de importaciones y en caso de error envia archivos que no paso con errores
        public void EnviarResultadosDescargas(string Msg, List<string> ListArchivos, string cadenaExcelNoEncontrados, string Errores, bool HasError)
        {
            // Used only to log a failure of this method.
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString,
                DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE,
                ListLN69BLocal = ConfigListaNegraInfo.ListLN69BLocal,
                ListLN69Local = ConfigListaNegraInfo.ListLN69Local
            };
            try
            {
                #region VALIDACION DE ENTRADA
                DataRow[] dr69;
                DataRow[] dr69B;
                string RowsArt69 = string.Empty;
                string RowsArt69B = string.Empty;
                string RowVerificacion = string.Empty;
                StringBuilder sbFile = new StringBuilder();
                bool HasMensaje = false;
                // With HasError the three HTML row blocks stay empty, so their template
                // placeholders are replaced with nothing and only the error text shows.
                if (!HasError)
                {
                    // Obtener resumen de totales de las descargas
                    dr69 = Dt_Totales.Select("Articulo='69'");
                    dr69B = Dt_Totales.Select("Articulo='69B'");

                    foreach (DataRow dr in dr69)
                    {
                        sbFile.AppendFormat("<TR>{0}", System.Environment.NewLine);
                        // Only 69 rows drop the substring "file" from the table name, e.g.
                        // "fileCancelados" shows as "Cancelados"; 69B rows show the name
                        // unchanged.
                        sbFile.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", dr["Estatus"].ToString().Replace("file", ""), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", dr["Total"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=150>{0}</TD>{1}", dr["TotalIndividual"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=95>{0}</TD>{1}", dr["Dif_Descargados"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", dr["ColumnasBD"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", dr["ColumnasDoc"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=82>{0}</TD>{1}", dr["Dif_Columnas"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=200>{0}</TD>{1}", dr["ColumExtras"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("</TR>{0}", Environment.NewLine);

                        // Any file with a nonzero download or column difference turns on
                        // HasMensaje, which adds "Alerta " to the sender name and subject.
                        if ((dr["Dif_Descargados"].ToString() != "0" || dr["Dif_Columnas"].ToString() != "0") && !HasMensaje)
                        {
                            HasMensaje = true;
                        }
                    }

                    RowsArt69 = sbFile.ToString();
                    sbFile = new StringBuilder();

                    foreach (DataRow dr in dr69B)
                    {
                        sbFile.AppendFormat("<TR>{0}", System.Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=114>{0}</TD>{1}", dr["Estatus"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=100>{0}</TD>{1}", dr["Total"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=130>{0}</TD>{1}", dr["TotalIndividual"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=95>{0}</TD>{1}", dr["Dif_Descargados"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", dr["ColumnasBD"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=107>{0}</TD>{1}", dr["ColumnasDoc"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=82>{0}</TD>{1}", dr["Dif_Columnas"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("<TD WIDTH=200>{0}</TD>{1}", dr["ColumExtras"].ToString(), Environment.NewLine);
                        sbFile.AppendFormat("</TR>{0}", Environment.NewLine);
                        if ((dr["Dif_Descargados"].ToString() != "0" || dr["Dif_Columnas"].ToString() != "0") && !HasMensaje)
                        {
                            HasMensaje = true;
                        }
                    }

                    RowsArt69B = sbFile.ToString();

                    sbFile = new StringBuilder();
                    string resultadoANASA = string.Empty;
                    string respuestaANASA = string.Empty;
                    // Each sampled row triggers one live web-service call, so the number of calls
                    // equals the number of files that produced rows.
                    if (Dt_Pruebas.Rows.Count > 0)
                    {
                        foreach (DataRow dr in Dt_Pruebas.Rows)
                        {
                            sbFile.AppendFormat("<TR>{0}", System.Environment.NewLine);
                            sbFile.AppendFormat("<TD WIDTH=146>{0}</TD>{1}", dr["Archivo"].ToString(), Environment.NewLine);
                            sbFile.AppendFormat("<TD WIDTH=144>{0}</TD>{1}", dr["Estatus"].ToString(), Environment.NewLine);
                            sbFile.AppendFormat("<TD WIDTH=85>{0}</TD>{1}", dr["Articulo"].ToString(), Environment.NewLine);
                            sbFile.AppendFormat("<TD WIDTH=129>{0}</TD>{1}", dr["RFC"].ToString(), Environment.NewLine);
                            if (dr["Articulo"].ToString() == "69")
                            {
                                // The RFC is upper-cased before the lookup because GetArticulo69
                                // compares RFCs with exact equality.
                                respuestaANASA = GetArticulo69(dr["RFC"].ToString().ToUpper(), dr["Estatus"].ToString());
                            }
                            else
                            {
                                respuestaANASA = GetArticulo69B(dr["RFC"].ToString().ToUpper(), dr["Estatus"].ToString());
                            }
                            // Eliminados.csv is checked the other way round: a sampled RFC from it
                            // passes when the service returns nothing, while every other file
                            // passes only when the service returns a matching Tipo.
                            if (dr["Archivo"].ToString() == "Eliminados.csv")
                                resultadoANASA = (respuestaANASA.Trim() == string.Empty ? "Correcto" : "Incorrecto");
                            else
                                resultadoANASA = (respuestaANASA.Trim() != string.Empty ? "Correcto" : "Incorrecto");
                            sbFile.AppendFormat("<TD WIDTH=124>{0}</TD>{1}", respuestaANASA, Environment.NewLine);
                            sbFile.AppendFormat("<TD WIDTH=92>{0}</TD>{1}", resultadoANASA, Environment.NewLine);
                            sbFile.AppendFormat("</TR>{0}", Environment.NewLine);
                            // A failed check also turns on the alert subject.
                            if (resultadoANASA == "Incorrecto" && !HasMensaje)
                            {
                                HasMensaje = true;
                            }
                        }
                    }
                    RowVerificacion = sbFile.ToString();

                }

                string ErroresResults = "";
                // Success is reported only when the merge message, the import flag, the
                // missing-file list, the restored-file list and the catalog findings are all
                // empty.
                if (string.IsNullOrEmpty(Msg) && !ErrorImportacion && string.IsNullOrEmpty(cadenaExcelNoEncontrados) && string.IsNullOrEmpty(ArchivoXMLNoEncontrados) && string.IsNullOrEmpty(NotificacionesSAT))
                {
                    ErroresResults = "<b>Resultados de Importacion: </b> <font color='#000099'><b>Importacion Satisfactoria.</b></font>";
                }
                else
                {
                    string ProcesoErroneo = "";
                    // Each error source below adds an item starting with "*", joined with either
                    // an HTML break or a newline depending on whether earlier text exists.
                    if (!string.IsNullOrEmpty(Msg))
                        ProcesoErroneo = "*" + Msg + "<br/>";
                    if (ErrorImportacion)
                    {
                        if (!string.IsNullOrEmpty(ProcesoErroneo))
                            ProcesoErroneo += "* Se encontraron errores durante la importacion verificar archivo.ZIP.<br/> ";
                        else
                            ProcesoErroneo = "* Se encontraron errores durante la importacion verificar archivo.ZIP." + System.Environment.NewLine;
                    }
                    if (!string.IsNullOrEmpty(cadenaExcelNoEncontrados))
                    {
                        if (!string.IsNullOrEmpty(ProcesoErroneo))
                            ProcesoErroneo = ProcesoErroneo + "* Los archivos de excel<b> " + cadenaExcelNoEncontrados +
                                " <b> no fueron encontrados, verificar Link de descargar y nombre del los archivos, ene el XML DownloadExcel.XML." + System.Environment.NewLine;
                        else
                            ProcesoErroneo = "* Los archivos de excel<b> " + cadenaExcelNoEncontrados +
                                "<b> no fueron encontrados, verificar Link de descargar y nombre del los archivos, ene el XML DownloadExcel.XML." + System.Environment.NewLine;
                    }
                    // Lists the configuration files CreateFileDefault recreated during this run.
                    if (!string.IsNullOrEmpty(ArchivoXMLNoEncontrados))
                    {
                        if (!string.IsNullOrEmpty(ProcesoErroneo))
                            ProcesoErroneo = ProcesoErroneo + "* Los archivos <b> " + ArchivoXMLNoEncontrados +
                                " <b>, fueron restaurados con archivos default.<br/> ";
                        else
                            ProcesoErroneo = "* Los archivos <b> " + ArchivoXMLNoEncontrados +
                                " <b>, fueron restaurados con archivos default." + System.Environment.NewLine;
                    }
                    // Catalog findings from ValidarCatalogosSAT are already HTML, so they are
                    // appended as they are.
                    if (!string.IsNullOrEmpty(NotificacionesSAT))
                    {
                        if (!string.IsNullOrEmpty(ProcesoErroneo))
                            ProcesoErroneo = ProcesoErroneo + "<br/> " + NotificacionesSAT;
                        else
                            ProcesoErroneo = NotificacionesSAT;
                    }
                    if (string.IsNullOrEmpty(Errores))
                        ProcesoErroneo = ProcesoErroneo + "<br/> " + Errores;
                    else
                        ProcesoErroneo = Errores;
                    // Any error text marks the message as an alert, regardless of the table checks
                    // above.
                    ErroresResults = "<b>Resultados de Importacion: </b> <font color='#FF0000'> <b>Error... <br/> <br/>  " + ProcesoErroneo + "</b></font>";
                    HasMensaje = true;
                }

                // The HTML body comes from an embedded template whose @-markers are replaced one
                // by one; a marker missing from the template is simply left out.
                string HtmlResultDescarga = Properties.Resources.BodyListasNegrasResumen.Replace("@TituloEncabezado", ConfigListaNegraInfo.TitleBodyResumen);
                HtmlResultDescarga = HtmlResultDescarga.Replace("@ResImp", ErroresResults);
                HtmlResultDescarga = HtmlResultDescarga.Replace("@ErrorExcel", cadenaExcelNoEncontrados);

                // Both titles show the scraped publication dates, which are empty when the run
                // failed before the scrape.
                HtmlResultDescarga = HtmlResultDescarga.Replace("@TituloB", ConfigListaNegraInfo.TitleBodyResumen69B + "<br/><br/><i>Información actualizada al " + this.FechaPublicacionSAT_69B + "</i><br/><br/>");
                HtmlResultDescarga = HtmlResultDescarga.Replace("@Titulo69", ConfigListaNegraInfo.TitleBodyResumen69 + "<br/><br/><i>Información actualizada al " + this.FechaPublicacionSAT_69 + "</i><br/><br/>");
                HtmlResultDescarga = HtmlResultDescarga.Replace("@Row69", RowsArt69);
                HtmlResultDescarga = HtmlResultDescarga.Replace("@RowB", RowsArt69B);
                HtmlResultDescarga = HtmlResultDescarga.Replace("@RowVer", RowVerificacion);

                // Recipients are separated by ';' in AdminEmail, which GetSettingLN requires to be
                // non-empty.
                List<string> toArray = ConfigListaNegraInfo.AdminEmail.Split(';').ToList();
                List<string> ccArray = new List<string>();
                if (!string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail))
                {
                    // CC recipients are optional; when CCEmail is empty, null is passed instead of
                    // a list.
                    ccArray = ConfigListaNegraInfo.CCEmail.Split(';').ToList();
                }

                /// Enviar Zip si es que hubo errores en el Proceso
                string pathZip = "";
                List<string> Attachments = new List<string>();
                // The error folder is zipped only when ErrorImportacion is set and the folder
                // exists; the zip is saved inside that folder and then attached.
                if (ErrorImportacion)
                {
                    if (Directory.Exists(ConfigListaNegraInfo.LogErrores + DirErroresArt + "\\"))
                    {
                        pathZip = string.Format("{0}{1}\\LN-{2}{3}{4}-{5}{6}{7}.zip", ConfigListaNegraInfo.LogErrores,
                                                 DirErroresArt,
                                                 DateTime.Now.Year,
                                                 DateTime.Now.Month.ToString("D2"),
                                                 DateTime.Now.Day.ToString("D2"),
                                                 DateTime.Now.Hour.ToString("D2"),
                                                 DateTime.Now.Minute.ToString("D2"),
                                                 DateTime.Now.Second.ToString("D2"));
                        using (ZipFile zip = new ZipFile())
                        {
                            zip.AddDirectory(ConfigListaNegraInfo.LogErrores + DirErroresArt + "\\");
                            zip.Save(pathZip);
                        }
                        Attachments.Add(pathZip);
                    }
                }

                if (toArray != null && toArray.Count > 0)
                {
                    // The three calls differ only in attachments: the zip is attached when it was
                    // created and still exists, otherwise none is sent.
                    if (!string.IsNullOrEmpty(pathZip))
                    {
                        if (File.Exists(pathZip))
                            CLS_Email.SendEmailMessage(ConfigListaNegraInfo.SmtpServer, ConfigListaNegraInfo.SmtpPort,
                                                        ConfigListaNegraInfo.SmtpUserName,
                                                        ConfigListaNegraInfo.SmtpPassword,
                                                        ConfigListaNegraInfo.EmailSender,
                                                        (HasMensaje) ? "Alerta " + ConfigListaNegraInfo.DisplayFrom : ConfigListaNegraInfo.DisplayFrom, toArray,
                                                        HasMensaje ? "Alerta " + ConfigListaNegraInfo.Asunto : ConfigListaNegraInfo.Asunto, HtmlResultDescarga, false, true, Attachments, ConfigListaNegraInfo.SmtpSSL, !string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail) ? ccArray : null);
                        else
                            CLS_Email.SendEmailMessage(ConfigListaNegraInfo.SmtpServer, ConfigListaNegraInfo.SmtpPort,
                                                        ConfigListaNegraInfo.SmtpUserName,
                                                        ConfigListaNegraInfo.SmtpPassword,
                                                        ConfigListaNegraInfo.EmailSender,
                                                        (HasMensaje) ? "Alerta " + ConfigListaNegraInfo.DisplayFrom : ConfigListaNegraInfo.DisplayFrom, toArray,
                                                        HasMensaje ? "Alerta " + ConfigListaNegraInfo.Asunto : ConfigListaNegraInfo.Asunto, HtmlResultDescarga, false, true, null, ConfigListaNegraInfo.SmtpSSL, !string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail) ? ccArray : null);

                    }
                    else
                        CLS_Email.SendEmailMessage(ConfigListaNegraInfo.SmtpServer, ConfigListaNegraInfo.SmtpPort,
                                                    ConfigListaNegraInfo.SmtpUserName,
                                                    ConfigListaNegraInfo.SmtpPassword,
                                                    ConfigListaNegraInfo.EmailSender,
                                                    (HasMensaje) ? "Alerta " + ConfigListaNegraInfo.DisplayFrom : ConfigListaNegraInfo.DisplayFrom, toArray,
                                                    HasMensaje ? "Alerta " + ConfigListaNegraInfo.Asunto : ConfigListaNegraInfo.Asunto, HtmlResultDescarga, false, true, null, ConfigListaNegraInfo.SmtpSSL, !string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail) ? ccArray : null);

                }
                // File.Exists returns false for the empty path used when no zip was made, so the
                // deletion only runs after an attachment was created.
                if (File.Exists(pathZip))
                {
                    File.Delete(pathZip);

                }
                #endregion
            }
            catch (Exception e)
            {
                // Any failure in building or sending is logged, printed and rethrown; when
                // SaveIndividual calls this from its own catch, this exception replaces the
                // original one.
                ListaDAL.InsertBitacoraLN("Envio de correo a administrador", "", "", "ERROR", e.Message);
                string message = "CLS_ListanegraBAL.EnviarResultadosDescargas: " + e.Message+";";
                Console.WriteLine(message);
                throw new Exception(message);
            }
        }
        /// <method>VerificarFechaActualizaionSAT</method>
        /// <summary>Obtiene la ultima fecha de actualizacion publicada por el SAT en la pagina del catalogo
        public string VerificarFechaActualizaionSAT(string URL, string Articulo)
        {
            // Fetches the catalog page and extracts the publication text after "Información
            // actualizada al".
            WebClient web = new WebClient();
            string Fecha = string.Empty;
            //información actualizada al 12 de junio de 2019.
            string URLCatalogo = URL.Replace("vinculo.html?page=", "");
            // The whole page is downloaded as a string; a network failure throws out of this
            // method and out of SaveIndividual.
            string downloadString = web.DownloadString(URLCatalogo);
            // The page is written to Descargas as "<Articulo>.txt" so it can be scanned line by
            // line, and it is deleted again before the history zip is made.
            string filePathCV = ConfigListaNegraInfo.Descargas + Articulo + ".txt";

            if (File.Exists(filePathCV))
            {
                File.Delete(filePathCV);
            }
            using (StreamWriter create = File.CreateText(filePathCV))
            {
                create.WriteLine(downloadString);
            }

            using (StreamReader getFecha = new StreamReader(filePathCV))
            {
                bool flag;
                string line;
                flag = false;
                // Keeps reading until the marker is found. If the page lacks it, ReadLine returns null
                // at the end and Contains throws, so the run fails here; the reader is closed either way.
                while (!flag)
                {
                    line = getFecha.ReadLine();
                    // The marker line must contain both a td element with class auto-style2 and
                    // the capitalised text; only the first matching line is used.
                    if (line.Contains("<td class=\"auto-style2\" ") && line.Contains("Información actualizada"))
                    {
                        flag = true;
                        // Splitting on '>' drops empty pieces, so data[1] is the text after the
                        // opening td tag, e.g. "Información actualizada al X.</td" gives "X" once
                        // the prefix, every period and "</td" are removed.
                        string[] data = line.Split(new[] { '>' }, StringSplitOptions.RemoveEmptyEntries);
                        Fecha = data[1].Replace("Información actualizada al ", "").Replace(".", "").Replace("</td", "");
                    }
                }
                getFecha.Close();
            }
            if (File.Exists(filePathCV))
            {
                File.Delete(filePathCV);
            }

            // Returns an empty string only if the marker was found with nothing after the prefix;
            // a missing marker throws instead.
            return Fecha;

        }

        /// <method>VerificarColumnasDocAndBD</method>
        /// <summary>Verifica las columnas con la que cuenta el archivo, comparado con los campos esperados en la configuracion
        /// de columnas, y devuelve los totales y las columnas extras encontradas.
        public List<string> VerificarColumnasDocAndBD(string FilePath, int Fila, string BookNameP, DataSet ds, string Catalogo)
        {
            // Counts the non-empty fields on the header line of the CSV and compares them with the
            // column count the database expects for this table and catalog.
            int difColumnas, totalColumnasDoc = 0, totalColueBD = 0;
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString,
                DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE
            };
            List<string> ParamsImport = new List<string>();
            // The file is read with the Windows-1252 code page, and only the lines up to the
            // header row are read.
            System.IO.StreamReader reader = new System.IO.StreamReader(FilePath, System.Text.Encoding.GetEncoding(1252));
            string[] arrayLine = new string[] { "" };
            string ColumExtras = "";
            if (Fila == 1)
            {
                arrayLine = reader.ReadLine().Split(',');
                foreach (string item in arrayLine)
                {
                    if (!string.IsNullOrEmpty(item))
                        totalColumnasDoc++;
                }
            }
            else
            {
                for (int m = 1; m <= Fila; m++)
                {
                    arrayLine = reader.ReadLine().Split(',');
                    if (Fila == m)
                    {
                        foreach (string item in arrayLine)
                        {
                            if (!string.IsNullOrEmpty(item))
                                totalColumnasDoc++;
                        }
                        totalColumnasDoc--;
                    }
                }
            }
            reader.Close();
            // Total de columnas que cuenta la tabla
            totalColueBD = ListaDAL.TotalColumnasBD(BookNameP, ds, Catalogo);
            // A positive difference means the file has extra columns, e.g. 12 in the file against
            // 10 in the database gives 2.
            difColumnas = totalColumnasDoc - totalColueBD;

            ParamsImport.Add(totalColueBD.ToString());
            ParamsImport.Add(totalColumnasDoc.ToString());
            ParamsImport.Add(difColumnas.ToString());
            if (difColumnas > 0)
            {
                // Extra names are read from positions totalColueBD to totalColumnasDoc-1 of the
                // raw split, which still contains empty fields; positions past its end are skipped
                // by the empty catch.
                for (int i = totalColueBD; i <= totalColumnasDoc - 1; i++)
                {
                    try
                    {
                        ColumExtras = ColumExtras + RemoveSpecialCharacters(arrayLine[i]) + ";";
                    }
                    catch { }
                }
                // Drops the trailing ';' from the joined names.
                ColumExtras = ColumExtras.Substring(0, ColumExtras.Length - 1);
            }
            // Callers read the entries by index: 0 database count, 1 file count, 2 difference, 3
            // extra column names.
            ParamsImport.Add(ColumExtras);
            return ParamsImport;
        }

        /// <method>RemoveSpecialCharacters</method>
        /// <returns>string</returns>
        /// <summary>Eliminar los caracteres especiales porque si no en el bulk rompe por caractateres
        public string RemoveSpecialCharacters(string Str)
        {
            try
            {
                // Null, empty or whitespace-only input returns "" without running the regex.
                if (!string.IsNullOrWhiteSpace(Str))
                {
                    // The text is encoded as ISO-8859-8 and the bytes are decoded as UTF-8 before
                    // filtering.
                    byte[] byteStr = Encoding.GetEncoding("ISO-8859-8").GetBytes(Str);
                    string utf8Str = Encoding.UTF8.GetString(byteStr);
                    // Keeps only ASCII letters, digits and underscores, e.g. "Columna Extra 1"
                    // becomes "ColumnaExtra1".
                    Regex rgx = new Regex("[^a-zA-Z0-9_]");
                    return rgx.Replace(utf8Str, string.Empty);
                }
                else
                    return "";
            }
            catch (Exception ex)
            {
                // Wraps any encoding failure with the method name.
                throw new Exception(string.Format("RemoveSpecialCharacters: {0}", ex.Message));
            }
        }


        #region TESTAR WS Y ENVIAR CORREOS A LORVAVEX
        /// <method>EstructuraTablaPruebas</method>
        /// <summary>
        /// Contruccion de tabla de Pruebas
        /// Archivo,Estatus,Articulo,RFC,Respuesta,Resultado
        /// </summary>
        public void EstructuraTablaPruebas()
        {
            // ProcessFiles fills these columns for each sampled row and EnviarResultadosDescargas
            // reads them, so the names must match in all three places.
            Dt_Pruebas.Columns.Add("Archivo", typeof(string));
            Dt_Pruebas.Columns.Add("Estatus", typeof(string));
            Dt_Pruebas.Columns.Add("Articulo", typeof(string));
            Dt_Pruebas.Columns.Add("RFC", typeof(string));
            Dt_Pruebas.Columns.Add("Respuesta", typeof(string));
            Dt_Pruebas.Columns.Add("Resultado", typeof(string));
        }
        /// <method>GetArticulo69</method>
        /// <summary>Consulta articulo 69
        /// <param name="RFC"></param>
        /// <param name="Tipo"></param>
        /// <returns></returns>
        public string GetArticulo69(string RFC, string Tipo)
        {
            try
            {
                // Returns the service's Tipo for the first result row whose RFC equals the
                // argument exactly and whose Tipo matches ignoring case, or "" when none does.
                DataTable dt_result = new DataTable();
                ValidacionWebService.ValidacionWebService service = new ValidacionWebService.ValidacionWebService();
                AuthSoapHd soapHeader = new AuthSoapHd();
                // Credentials come from the configuration's UsuarioWS section loaded by
                // GetSettingLN.
                soapHeader.UserName = ConfigListaNegraInfo.UserName;
                soapHeader.Password = ConfigListaNegraInfo.UserPass;
                service.AuthSoapHdValue = soapHeader;
                XmlDocument doc = new XmlDocument();
                // The request is a small dataset XML holding a single RFC, built by XMLStructure.
                doc.LoadXml(XMLStructure(RFC));
                dt_result = service.ValidateListArticle69_V2(doc);

                if (dt_result != null && dt_result.Rows.Count > 0)
                {
                    foreach (DataRow item in dt_result.Rows)
                    {
                        // RFC comparison is case-sensitive, which is why the caller upper-cases
                        // the RFC first.
                        if (item["RFC"].ToString() == RFC && (item["Tipo"].ToString().ToUpper() == Tipo.ToUpper()))
                        {
                            return item["Tipo"].ToString();
                        }
                    }
                }
                return "";
            }
            catch (Exception e)
            {
                // The new exception carries the full text of the original, stack trace included.
                throw new Exception(e.ToString());
            }

        }
        /// <method>GetArticulo69B</method>
        /// <summary>Consulta articulo 69B
        /// <param name="RFC"></param>
        /// <param name="Tipo"></param>
        /// <returns></returns>
        public string GetArticulo69B(string RFC, string Tipo)
        {
            try
            {
                DataTable dt_result = new DataTable();
                ValidacionWebService.ValidacionWebService service = new ValidacionWebService.ValidacionWebService();
                AuthSoapHd soapHeader = new AuthSoapHd();
                soapHeader.UserName = ConfigListaNegraInfo.UserName;
                soapHeader.Password = ConfigListaNegraInfo.UserPass;
                service.AuthSoapHdValue = soapHeader;
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(XMLStructure(RFC));
                dt_result = service.ValidateListArticle69B_V2(doc);

                if (dt_result != null && dt_result.Rows.Count > 0)
                {
                    foreach (DataRow item in dt_result.Rows)
                    {
                        // Unlike GetArticulo69, a row also matches when the requested Tipo is
                        // contained in the service's Tipo ignoring case, e.g. "ABC" matches both
                        // "abc" and "XABCY".
                        if ((item["RFC"].ToString() == RFC && (item["Tipo"].ToString().ToUpper() == Tipo.ToUpper())) ||
                             (item["RFC"].ToString() == RFC && (item["Tipo"].ToString().ToUpper().Contains(Tipo.ToUpper()))))
                        {
                            return item["Tipo"].ToString();
                        }
                    }
                }
                // "" means no row matched, which the email step reads as not found.
                return "";
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

        }
        #endregion


        #region OBTENER ARCHIVOS

        /// <method>SetTableArt69And69B</method>
        /// <returns>Dt_A69_B</returns>
        /// <summary>Obtiene los datos organizados de acuerdo a la tabla de descargar_layout_lis_neg
        public DataTable SetTableArt69And69B(DataTable dtFile, string catalogo, DataSet Ds_A, string Articulo, string tableName)
        {
            // Collects per-cell exceptions and truncation notes for the whole file; if anything is
            // collected it is written to a log file and ErrorImportacion is set.
            StringBuilder sbErrores = new StringBuilder();
            try
            {
                CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
                {
                    ConnectionString = ConnectionString,
                    DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE,
                    ListLN69BLocal = ConfigListaNegraInfo.ListLN69BLocal,
                    ListLN69Local = ConfigListaNegraInfo.ListLN69Local
                };
                DataTable Dt_A69_B = new DataTable();

                // Must run before mapping: it sets FieldsIdActual, PosicionTipo, FilaInicial and
                // SinTipo for this catalog, which the loop below reads.
                GetPositionsArt69And69B(Ds_A, catalogo, Articulo);

                // Generar tabla principal
                Dt_A69_B = SqlHelper.ExecuteDatatable("SELECT TOP(0) * FROM " + tableName, ConnectionString);

                DataRow dr;
                // Rows whose key column is empty or equals this sentinel are skipped: "SUPUESTO"
                // for Article 69, "RFC" for 69B or for a 69 layout without an included Tipo.
                string tipo = Articulo == "69" ? "SUPUESTO" : "RFC";
                // Relies on SinTipo from the GetPositionsArt69And69B call above; it is cleared
                // after the loop so the next catalog starts without it.
                if (SinTipo) tipo = "RFC";
                string valorOriginal = string.Empty;
                Boolean UserOK = false;
                foreach (DataRow dr_archivo in dtFile.Rows)
                {
                    // PosicionTipo is 1-based; when it was never set (0), this index is -1 and the
                    // exception leaves through the outer catch, aborting the file.
                    if (!string.IsNullOrEmpty(dr_archivo[PosicionTipo - 1].ToString()) && dr_archivo[PosicionTipo - 1].ToString() != tipo)
                    {
                        dr = Dt_A69_B.NewRow();
                        DataRow[] drFieldc;
                        // The staging table's own columns drive the mapping, so the TOP(0) query
                        // fixes which columns are filled and in what order; each column's failure
                        // is caught separately.
                        foreach (DataColumn dc in Dt_A69_B.Columns)
                        {
                            try
                            {
                                // CVE_ENC is never assigned here, so it keeps the table's default
                                // in the new row.
                                if (dc.ColumnName != "CVE_ENC")
                                {
                                    if (dc.ColumnName == "FHA_ALTA")
                                    {
                                        // The short date string is converted to the column's type
                                        // on assignment; the same happens for the other string
                                        // values below.
                                        dr["FHA_ALTA"] = DateTime.Now.ToShortDateString();
                                    }
                                    else
                                    {
                                        if (dc.ColumnName == "Usuario")
                                        {
                                            // Usuario gets a fixed literal rather than a layout
                                            // value.
                                            dr["Usuario"] = "LORVAVEX";
                                        }
                                        else
                                        {
                                            // Layout lookup for the current column. PosicionSAT is
                                            // 1-based, hence the "- 1" wherever it indexes the
                                            // source row. If no layout entry exists, indexing
                                            // drFieldc[0] throws; the catch below records that
                                            // as a row error and moves on to the next column.
                                            drFieldc = Ds_A.Tables["Field"].Select(string.Format("Fields_Id={0} and FieldLORVAVEX='{1}'", FieldsIdActual, dc.ColumnName));
                                            #region VALIDAR RFC
                                            if (dc.ColumnName == "RFC")
                                            {
                                                // A value passing either RFC pattern is kept with
                                                // apostrophes removed. A value failing both is
                                                // cleaned of quotes, commas, spaces and semicolons,
                                                // its raw text is kept in valorOriginal and UserOK
                                                // is set; columns processed after RFC in the same
                                                // row can read both through the ValorOriginal and
                                                // Warning defaults.
                                                if (CLS_RegEx.IsRFCValid(dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString()) || CLS_RegEx.IsRFCValid2(dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString()))
                                                {
                                                    dr[dc.ColumnName] = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", "");
                                                    valorOriginal = string.Empty;
                                                    UserOK = false;
                                                }
                                                else
                                                {
                                                    dr[dc.ColumnName] = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", "").Replace("\"", "").Replace(",", "").Replace(" ","").Replace(";", "");
                                                    valorOriginal = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString();
                                                    UserOK = true;
                                                }
                                            }
                                            #endregion
                                            #region Validar Tipo
                                            //ANTICIPO | NINGUNO | CREDITO FISCAL,  CREDITOS FISCALES | SUPUESTOS
                                            else
                                            {
                                                // Tipo with Excluir "0" or empty takes the source
                                                // text stripped of apostrophes, periods, hyphens,
                                                // double quotes, commas and underscores; with
                                                // Excluir "1" it takes ValorDefault only when that
                                                // is non-empty.
                                                if (dc.ColumnName == "Tipo")
                                                {
                                                    // Colocar si no tiene valor en default le le mando uno por default
                                                    if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                    {
                                                        dr[dc.ColumnName] = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", "").Replace(".", "").Replace("-", "").Replace("\"", "").Replace(",", "").Replace("_", "");
                                                    }
                                                    else if (drFieldc[0]["Excluir"].ToString() == "1")
                                                    {
                                                        // An empty ValorDefault leaves Tipo unset, and the
                                                        // check after the column loop then drops the whole
                                                        // row.
                                                        if (drFieldc[0]["ValorDefault"].ToString() != "")
                                                        {
                                                            dr[dc.ColumnName] = drFieldc[0]["ValorDefault"].ToString();

                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    #region Validar TIPO de campo
                                                    // Texto
                                                    if (drFieldc.Length != 0)
                                                    {
                                                        // The type name is compared ignoring case for TEXTO
                                                        // and BIT but exactly for FECHA below.
                                                        if (drFieldc[0]["TipoLORVAVEX"].ToString().ToUpper() == "TEXTO")
                                                        {
                                                            if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                            {
                                                                // "MAX" as the size turns off the length check and
                                                                // the value is copied whole.
                                                                if (drFieldc[0]["TamañoLORVAVEX"].ToString().ToUpper() != "MAX")
                                                                {
                                                                    // A text value longer than TamañoLORVAVEX is cut to
                                                                    // that size rather than rejected, and the cut is
                                                                    // logged. Example: size 10 with a 14-character name
                                                                    // keeps 10 characters and adds one error line, which
                                                                    // later sets ErrorImportacion.
                                                                    if (dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Length <= Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()))
                                                                    {
                                                                        dr[dc.ColumnName] = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", "");
                                                                    }
                                                                    else
                                                                    {
                                                                        // StringLimit cuts the value to the configured size;
                                                                        // each cut adds one line to the error log, so a
                                                                        // column that overflows in every row logs once per
                                                                        // row.
                                                                        dr[dc.ColumnName] = Funciones.StringLimit(dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", ""),
                                                                                                                                Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()), "");
                                                                        sbErrores.AppendLine("Se excedio el tamaño del campo: " + dc.ColumnName + " de " + drFieldc[0]["TamañoLORVAVEX"].ToString());
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    dr[dc.ColumnName] = dr_archivo[Convert.ToInt32(drFieldc[0]["PosicionSAT"]) - 1].ToString().Replace("'", "");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Excluir "1" fills the column from ValorDefault
                                                                // instead of the file; any other Excluir value
                                                                // leaves the column unset.
                                                                if (drFieldc[0]["Excluir"].ToString() == "1")
                                                                {
                                                                    // These two columns are forced to null whatever
                                                                    // their ValorDefault says.
                                                                    if (dc.ColumnName == "FechaEliminacion" || dc.ColumnName == "FHA_CAMBIO")
                                                                    {
                                                                        dr[dc.ColumnName] = DBNull.Value;
                                                                    }
                                                                    else
                                                                    {
                                                                        // The three named defaults copy the instance's
                                                                        // publication dates, which must be set before
                                                                        // mapping: the SAT dates are scraped in
                                                                        // SaveIndividual and the 69B document date is set in
                                                                        // ProcessFiles just before this call.
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "FechaPublicacionSAT_69")
                                                                        {
                                                                            if (drFieldc[0]["TamañoLORVAVEX"].ToString().ToUpper() != "MAX")
                                                                            {
                                                                                if (FechaPublicacionSAT_69.Length <= Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()))
                                                                                {
                                                                                    dr[dc.ColumnName] = FechaPublicacionSAT_69.Replace("'", "").Replace("\"", "");
                                                                                }
                                                                                else
                                                                                {

                                                                                    dr[dc.ColumnName] = Funciones.StringLimit(FechaPublicacionSAT_69.Replace("'", ""), Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()), "");
                                                                                    sbErrores.AppendLine("Se excedio el tamaño del campo: " + dc.ColumnName + " de " + drFieldc[0]["TamañoLORVAVEX"].ToString());
                                                                                }

                                                                            }
                                                                            else
                                                                            {
                                                                                dr[dc.ColumnName] = FechaPublicacionSAT_69.Replace("'", "");
                                                                            }
                                                                        }
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "FechaPublicacionSAT_69B")
                                                                        {
                                                                            if (drFieldc[0]["TamañoLORVAVEX"].ToString().ToUpper() != "MAX")
                                                                            {
                                                                                if (FechaPublicacionSAT_69B.Length <= Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()))
                                                                                {
                                                                                    dr[dc.ColumnName] = FechaPublicacionSAT_69B.Replace("'", "");
                                                                                }
                                                                                else
                                                                                {
                                                                                    dr[dc.ColumnName] = Funciones.StringLimit(FechaPublicacionSAT_69B.Replace("'", ""), Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()), "");
                                                                                    sbErrores.AppendLine("Se excedio el tamaño del campo: " + dc.ColumnName + " de " + drFieldc[0]["TamañoLORVAVEX"].ToString());
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                dr[dc.ColumnName] = FechaPublicacionSAT_69B.Replace("'", "");
                                                                            }
                                                                        }
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "FechaPublicacionDOC_69B")
                                                                        {
                                                                            if (drFieldc[0]["TamañoLORVAVEX"].ToString().ToUpper() != "MAX")
                                                                            {
                                                                                if (FechaPublicacionDOC_69B.Length <= Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()))
                                                                                {
                                                                                    dr[dc.ColumnName] = FechaPublicacionDOC_69B.Replace("'", "");
                                                                                }
                                                                                else
                                                                                {
                                                                                    dr[dc.ColumnName] = Funciones.StringLimit(FechaPublicacionDOC_69B.Replace("'", ""), Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()), "");
                                                                                    sbErrores.AppendLine("Se excedio el tamaño del campo: " + dc.ColumnName + " de " + drFieldc[0]["TamañoLORVAVEX"].ToString());
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                dr[dc.ColumnName] = FechaPublicacionDOC_69B.Replace("'", "");
                                                                            }
                                                                        }

                                                                        // ValorOriginal is "" when this row's RFC passed
                                                                        // validation, and holds the raw RFC text otherwise.
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "ValorOriginal")
                                                                        {
                                                                            dr[dc.ColumnName] = valorOriginal;
                                                                        }

                                                                        // An empty ValorDefault writes an empty string,
                                                                        // while the literal "null" below writes a database
                                                                        // null.
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "")
                                                                        {
                                                                            dr[dc.ColumnName] = "";
                                                                        }
                                                                        if (drFieldc[0]["ValorDefault"].ToString() == "null")
                                                                        {
                                                                            dr[dc.ColumnName] = DBNull.Value;
                                                                        }
                                                                        // Any other non-empty default is written literally,
                                                                        // after the named defaults above.
                                                                        if (drFieldc[0]["ValorDefault"].ToString() != "" && drFieldc[0]["ValorDefault"].ToString() != "null" && drFieldc[0]["ValorDefault"].ToString() != "FechaPublicacionDOC_69B" && drFieldc[0]["ValorDefault"].ToString() != "FechaPublicacionSAT_69B" && drFieldc[0]["ValorDefault"].ToString() != "FechaPublicacionSAT_69" && drFieldc[0]["ValorDefault"].ToString() != "ValorOriginal" && drFieldc[0]["ValorDefault"].ToString() != "FechaCorregida")
                                                                        {
                                                                            if (drFieldc[0]["TamañoLORVAVEX"].ToString().ToUpper() != "MAX")
                                                                            {
                                                                                if (drFieldc[0]["ValorDefault"].ToString().Length <= Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()))
                                                                                {
                                                                                    dr[dc.ColumnName] = drFieldc[0]["ValorDefault"].ToString();
                                                                                }
                                                                                else
                                                                                {
                                                                                    dr[dc.ColumnName] = Funciones.StringLimit(drFieldc[0]["ValorDefault"].ToString(), Convert.ToInt32(drFieldc[0]["TamañoLORVAVEX"].ToString()), "");
                                                                                    sbErrores.AppendLine("Se excedio el tamaño del campo: " + dc.ColumnName + " de " + drFieldc[0]["TamañoLORVAVEX"].ToString());
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                dr[dc.ColumnName] = drFieldc[0]["ValorDefault"].ToString();
                                                                            }                                                                           
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        // FECHA columns get no value from the file in this
                                                        // branch; with Excluir "1", "null" or empty writes
                                                        // null and "GETDATE" writes today's date, and any
                                                        // other default leaves the column unset.
                                                        if (drFieldc[0]["TipoLORVAVEX"].ToString() == "FECHA")
                                                        {
                                                            if (drFieldc[0]["Excluir"].ToString() == "1")
                                                            {
                                                                if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "NULL" || drFieldc[0]["ValorDefault"].ToString() == "")
                                                                {
                                                                    dr[dc.ColumnName] = DBNull.Value;
                                                                }
                                                                if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "GETDATE")
                                                                {
                                                                    dr[dc.ColumnName] = DateTime.Now.ToShortDateString();
                                                                }
                                                            }
                                                            // The two corrected-date columns read source columns
                                                            // by name ("fhasatpresunto" and "FechaIni"), so the
                                                            // file's table must have those names; otherwise the
                                                            // cell error is logged and the column stays unset.
                                                            if (dc.ColumnName.ToUpper() == "FECHASATPRESUNTOCORREGIDA")
                                                            {
                                                                dr[dc.ColumnName] = FormatDateStandar(dr_archivo["fhasatpresunto"].ToString());
                                                            }
                                                            if (dc.ColumnName.ToUpper() == "FECHAINICIALCORREGIDA")
                                                            {
                                                                dr[dc.ColumnName] = FormatDateStandar(dr_archivo["FechaIni"].ToString());
                                                                
                                                            }
                                                        }
                                                        // BIT columns follow the same pattern: Excluir "0"
                                                        // or empty writes false; Excluir "1" maps
                                                        // "TRUE"/"FALSE" ignoring case and empty to false,
                                                        // and other values leave the column unset.
                                                        if (drFieldc[0]["TipoLORVAVEX"].ToString().ToUpper() == "BIT")
                                                        {
                                                            if (dc.ColumnName == "Descargado")
                                                            {
                                                                if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                                {
                                                                    dr[dc.ColumnName] = false;
                                                                }
                                                                else if (drFieldc[0]["Excluir"].ToString() == "1")
                                                                {
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "FALSE")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "TRUE")
                                                                    {
                                                                        dr[dc.ColumnName] = true;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString() == "")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                }
                                                            }
                                                            else if (dc.ColumnName == "Eliminado")
                                                            {
                                                                if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                                {
                                                                    dr[dc.ColumnName] = false;
                                                                }
                                                                else if (drFieldc[0]["Excluir"].ToString() == "1")
                                                                {
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "FALSE")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "TRUE")
                                                                    {
                                                                        dr[dc.ColumnName] = true;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString() == "")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                }
                                                            }
                                                            else if (dc.ColumnName == "Warning")
                                                            {
                                                                if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                                {
                                                                    dr[dc.ColumnName] = false;
                                                                }
                                                                else if (drFieldc[0]["Excluir"].ToString() == "1")
                                                                {
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "FALSE")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "TRUE")
                                                                    {
                                                                        dr[dc.ColumnName] = true;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString() == "")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                    // Only Warning accepts the special default
                                                                    // "Warning", which copies UserOK, so the flag is
                                                                    // true when this row's RFC failed validation,
                                                                    // provided RFC comes before Warning in the table.
                                                                    if (drFieldc[0]["ValorDefault"].ToString() == "Warning")
                                                                    {
                                                                        dr[dc.ColumnName] = UserOK;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {

                                                                if (drFieldc[0]["Excluir"].ToString() == "0" || drFieldc[0]["Excluir"].ToString() == "")
                                                                {
                                                                    dr[dc.ColumnName] = false;
                                                                }
                                                                else if (drFieldc[0]["Excluir"].ToString() == "1")
                                                                {
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "FALSE")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString().ToUpper() == "TRUE")
                                                                    {
                                                                        dr[dc.ColumnName] = true;
                                                                    }
                                                                    if (drFieldc[0]["ValorDefault"].ToString() == "")
                                                                    {
                                                                        dr[dc.ColumnName] = false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    #endregion
                                                }
                                            }
                                            #endregion
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Each failed cell is logged to the database and to the error
                                // text, and the loop moves on, so a row can still be added with
                                // some columns unset.
                                ListaDAL.InsertBitacoraLN("Validando documento", "", "", "ERROR", ex.Message);
                                sbErrores.AppendLine(ex.ToString());
                            }
                        }
                        // A row is kept only if its RFC is not the twelve-X placeholder and its
                        // Tipo ended up non-empty.
                        if (dr["RFC"].ToString().Trim() != "XXXXXXXXXXXX" && !string.IsNullOrEmpty(dr["Tipo"].ToString()))
                        {
                            Dt_A69_B.Rows.Add(dr);
                        }
                    }
                }
                // GetPositionsArt69And69B only ever sets SinTipo to true, so clearing it here
                // keeps it from carrying over to the next catalog.
                if (SinTipo) SinTipo = false;

                if (!string.IsNullOrEmpty(sbErrores.ToString()))
                {
                    // The flag stays set for the rest of the run, so one file with errors marks
                    // the whole summary email as failed.
                    ErrorImportacion = true;
                    if (!Directory.Exists(ConfigListaNegraInfo.LogErrores + DirErroresArt + "\\"))
                        Directory.CreateDirectory(ConfigListaNegraInfo.LogErrores + DirErroresArt + "\\");

                    // The log name joins the article, catalog and the time of writing; month and
                    // day are not zero-padded while hour, minute and second are.
                    string pathFullFile = string.Format(@"{0}{1}\Logws_Art{2}_{3}{4}{5}{6}{7}{8}{9}.txt",
                                                         ConfigListaNegraInfo.LogErrores,
                                                         DirErroresArt,
                                                         Articulo,
                                                         catalogo,
                                                         DateTime.Now.Date.Year,
                                                         DateTime.Now.Date.Month,
                                                         DateTime.Now.Date.Day,
                                                         DateTime.Now.Hour.ToString("D2"),
                                                         DateTime.Now.Minute.ToString("D2"),
                                                         DateTime.Now.Second.ToString("D2"));
                    CLS_FileAccess.WriteTextFile(pathFullFile, sbErrores.ToString());

                }

                return Dt_A69_B;

            }
            catch (Exception ex)
            {
                // Only the message is kept when rethrowing, and ProcessFiles adds the file name.
                throw new Exception(ex.Message);
            }

        }
        /// <method>GetPositionsArt69And69B</method>
        /// <returns>void</returns>
        /// <summary>Obtiene la fila y columna inicial, el grupo de campos y la posicion del tipo del catalogo indicado
        public void GetPositionsArt69And69B(DataSet ds, string Catalogo, string Articulo)
        {
            try
            {
                // Every lookup is guarded; when the catalog name is not in the layout nothing is
                // reset, and FilaInicial, FieldsIdActual and PosicionTipo keep the previous
                // catalog's values.
                if (ds != null && ds.Tables.Contains("Catalogo") && ds.Tables["Catalogo"].Rows.Count > 0)
                {
                    // The name is quoted inside the filter expression, so a catalog name
                    // containing an apostrophe breaks the filter and the wrapped exception ends
                    // the file.
                    DataRow[] drC = ds.Tables["Catalogo"].Select("Nombre='" + Catalogo + "'");
                    if (drC.Length != 0)
                    {
                        // Reset only once the catalog is found, so a catalog without Configuracion
                        // or Fields rows gets zeros.
                        ColumnaInicial = 0; FilaInicial = 0; FieldsIdActual = 0;
                        if (ds != null && ds.Tables.Contains("Configuracion") && ds.Tables["Configuracion"].Rows.Count > 0)
                        {
                            DataRow[] drConf = ds.Tables["Configuracion"].Select(string.Format("Catalogo_Id={0}", drC[0]["Catalogo_Id"]));
                            // Uses the first configuration row of the catalog; if there is none,
                            // indexing [0] throws and the error is wrapped below.
                            ColumnaInicial = Convert.ToInt32(drConf[0]["ColumnaInicialExcel"]);
                            FilaInicial = Convert.ToInt32(drConf[0]["FilaInicialExcel"]);
                        }
                        if (ds != null && ds.Tables.Contains("Fields") && ds.Tables["Fields"].Rows.Count > 0)
                        {
                            DataRow[] drfs = ds.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", drC[0]["Catalogo_Id"]));
                            if (ds != null && ds.Tables.Contains("Field") && ds.Tables["Field"].Rows.Count > 0)
                            {
                                // Only the first field group of the catalog is used, both here and
                                // in SetTableArt69And69B.
                                FieldsIdActual = Convert.ToInt32(drfs[0]["Fields_Id"]);
                                DataRow[] drCampos = ds.Tables["Field"].Select(string.Format("Fields_Id={0}", drfs[0]["Fields_Id"]));
                                // Field rows are scanned in layout order and the scan stops at the
                                // first hit, so the order of entries in the XML decides which
                                // position is used.
                                foreach (DataRow item in drCampos)
                                {
                                    // For 69B the key is the RFC field with Excluir "0"; an RFC
                                    // marked excluded is passed over.
                                    if (Articulo == "69B")
                                    {
                                        if (item["FieldLORVAVEX"].ToString() == "RFC" && item["Excluir"].ToString() == "0")
                                        {
                                            PosicionTipo = Convert.ToInt32(item["PosicionSAT"].ToString());
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // For 69, an included Tipo stops the scan; if an RFC entry
                                        // of any Excluir value comes first, its position is used
                                        // and SinTipo is set, e.g. order RFC, Tipo gives the RFC
                                        // position even though Tipo exists.
                                        if (item["FieldLORVAVEX"].ToString() == "Tipo" && item["Excluir"].ToString() == "0")
                                        {
                                            PosicionTipo = Convert.ToInt32(item["PosicionSAT"].ToString());
                                            break;
                                        }
                                        else if (item["FieldLORVAVEX"].ToString() == "RFC")
                                        {
                                            PosicionTipo = Convert.ToInt32(item["PosicionSAT"].ToString());
                                            SinTipo = true;
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Wraps any lookup failure with the method name; SetTableArt69And69B then rethrows
                // it.
                throw new Exception("GetPositionsArt69And69B: " + e.Message);
            }
        }

        #endregion

        #region Archivos

        /// <summary>
        /// Writes Content to FullFile, creating or overwriting it, and records FileName for the
        /// email; the target directory must already exist.
        /// </summary>
        public void CreateFileDefault(string FullFile, string FileName, string Content)
        {
            // Each name gets a trailing comma, which SaveIndividual trims before the list is
            // reported.
            ArchivoXMLNoEncontrados = ArchivoXMLNoEncontrados + FileName + ",";
            StreamWriter sw = new StreamWriter(FullFile);
            sw.Write(Content);
            sw.Close();
        }

        #endregion

        #region OBTENER VERSION
        /// <method>GetVersionArt69And69BXML</method>
        /// <returns>string</returns>
        /// <summary>Obtiene la version del layout del XML del articulo indicado
        public string GetVersionArt69And69BXML(string Article)
        {
            try
            {
                DataSet ds_aux = new DataSet();
                string FilePath = string.Empty;
                string Version_Float = string.Empty;
                // Only "A69" selects the Article 69 layout; any other argument reads the 69B file.
                if (Article == "A69")
                    FilePath = ConfigListaNegraInfo.ListArt69;
                else
                    FilePath = ConfigListaNegraInfo.ListArt69B;
                ds_aux.ReadXml(FilePath);
                // The version is the first Layout row's Version value as text; a file without a
                // Layout table yields "0".
                if (ds_aux != null && ds_aux.Tables.Contains("Layout") && ds_aux.Tables["Layout"].Rows.Count > 0)
                {
                    Version_Float = ds_aux.Tables["Layout"].Rows[0]["Version"].ToString();
                    return Version_Float;
                }
                return "0";
            }
            catch (Exception e)
            {
                throw new Exception("GetVersionArt69And69B: " + e.Message);
            }
        }
        #endregion
        #region CREAR DINAMICO SCRIPT

        /// <summary>
        /// Builds three comma lists per catalog (layout field names, insert values, update
        /// assignments) and substitutes them into the SQL template at @&lt;Tabla&gt;XML,
        /// @&lt;Tabla&gt;DB and @&lt;Tabla&gt;UPDATE; for example fields RFC, Nombre, Tipo,
        /// Descargado of a 69 catalog give "RFC,Nombre,Descargado", "F.RFC,F.Nombre,1" and
        /// "ln.[RFC] = f.[RFC],ln.[Nombre] = f.[Nombre],ln.[Descargado] = 1".
        /// </summary>
        public void OverwriteUpdateOrInsertLN(DataSet ds, string Article)
        {
            try
            {
                int Catalogo_Id = 0;
                string Tabla = string.Empty;
                string ScriptUpdateSQL;
                // The first call of a run reads the template; the later call continues from the
                // already filled text, so both articles' replacements build up in one string.
                if (string.IsNullOrEmpty(CadenaScripsUpdateLN))
                    ScriptUpdateSQL = File.ReadAllText(ConfigListaNegraInfo.DirscriptsUPDATETMP);
                else
                    ScriptUpdateSQL = CadenaScripsUpdateLN;
                string NameFieldAux = string.Empty;
                string NameFieldInLN = string.Empty;
                string UpdateLN = string.Empty;
                if (ds != null && ds.Tables.Contains("Catalogo") && ds.Tables["Catalogo"].Rows.Count > 0)
                {
                    // Each catalog of the layout fills its own placeholder set, keyed by the Tabla
                    // of its configuration row.
                    foreach (DataRow item in ds.Tables["Catalogo"].Rows)
                    {
                        Catalogo_Id = Convert.ToInt32(item["Catalogo_Id"]);
                        if (ds != null && ds.Tables.Contains("Configuracion") && ds.Tables["Configuracion"].Rows.Count > 0)
                        {
                            DataRow[] drConf = ds.Tables["Configuracion"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
                            // Tabla names the placeholders, e.g. "fileEliminados" gives
                            // @fileEliminadosXML, and it also selects the Eliminados rules below.
                            Tabla = drConf[0]["Tabla"].ToString();
                        }
                        if (ds != null && ds.Tables.Contains("Fields") && ds.Tables["Fields"].Rows.Count > 0)
                        {
                            DataRow[] drfs = ds.Tables["Fields"].Select(string.Format("Catalogo_Id={0}", Catalogo_Id));
                            if (ds != null && ds.Tables.Contains("Field") && ds.Tables["Field"].Rows.Count > 0)
                            {
                                DataRow[] drCampos = ds.Tables["Field"].Select(string.Format("Fields_Id={0}", drfs[0]["Fields_Id"]));
                                NameFieldAux = string.Empty;
                                NameFieldInLN = string.Empty;
                                UpdateLN = string.Empty;
                                foreach (DataRow item2 in drCampos)
                                {
                                    // Tipo appears in none of the three lists.
                                    if (item2["FieldLORVAVEX"].ToString() != "Tipo")
                                    {
                                        // The field-name list leaves out Eliminado for 69B but
                                        // includes every non-Tipo field for 69.
                                        if (Article == "69B" && item2["FieldLORVAVEX"].ToString() != "Eliminado")
                                            NameFieldAux = NameFieldAux + item2["FieldLORVAVEX"].ToString() + ",";
                                        if (Article == "69")
                                            NameFieldAux = NameFieldAux + item2["FieldLORVAVEX"].ToString() + ",";

                                        // These bookkeeping fields get computed values instead of
                                        // a copy from the staging table; for 69B only Descargado,
                                        // FHA_CAMBIO and the two FHA_CAMBIO_* fields add entries,
                                        // so Eliminado and FechaEliminacion add nothing there.
                                        if ((item2["FieldLORVAVEX"].ToString() == "Descargado" ||
                                            item2["FieldLORVAVEX"].ToString() == "Eliminado" ||
                                            item2["FieldLORVAVEX"].ToString() == "FechaEliminacion" ||
                                            item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO" ||
                                            item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_SAT") || item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_DOC")
                                        {
                                            if (Article == "69")
                                            {
                                                if (item2["FieldLORVAVEX"].ToString() == "Descargado")
                                                {
                                                    NameFieldInLN += "1" + ",";
                                                    UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = 1" + ",";
                                                }
                                                if (item2["FieldLORVAVEX"].ToString() == "Eliminado")
                                                {
                                                    // Rows of the fileEliminados catalog are inserted or
                                                    // updated as deleted with the download date, while
                                                    // other catalogs insert 0 and null and copy the
                                                    // staging values on update.
                                                    if (Tabla == "fileEliminados")
                                                    {
                                                        NameFieldInLN += "1" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = 1" + ",";
                                                    }
                                                    else
                                                    {
                                                        NameFieldInLN += "0" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = f.[" + item2["FieldLORVAVEX"].ToString() + "],";
                                                    }
                                                }
                                                if (item2["FieldLORVAVEX"].ToString() == "FechaEliminacion")
                                                {
                                                    if (Tabla == "fileEliminados")
                                                    {
                                                        NameFieldInLN += "@FECHADESCARGAR" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = @FECHADESCARGAR" + ",";
                                                    }
                                                    else
                                                    {
                                                        NameFieldInLN += "null" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = f.[" + item2["FieldLORVAVEX"].ToString() + "],";
                                                    }
                                                }
                                                // FHA_CAMBIO inserts null and updates to
                                                // @FECHADESCARGAR in both branches.
                                                if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO")
                                                {
                                                    if (Tabla == "fileEliminados")
                                                    {
                                                        NameFieldInLN += "null" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = @FECHADESCARGAR" + ",";
                                                    }
                                                    else
                                                    {
                                                        NameFieldInLN += "null" + ",";
                                                        UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = @FECHADESCARGAR" + ",";
                                                    }
                                                }
                                                if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_SAT")
                                                {
                                                    NameFieldInLN += "F." + item2["FieldLORVAVEX"].ToString() + ",";
                                                    UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = @FHA_SAT" + ",";
                                                }
                                                //FHA_CAMBIO_DOC
                                                if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_DOC")
                                                {
                                                    NameFieldInLN += "F." + item2["FieldLORVAVEX"].ToString() + ",";
                                                    UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = @FHA_DOC" + ",";
                                                }

                                            }
                                            //69B
                                            if (Article == "69B")
                                            {
                                                // 69B assignments use the T1 alias instead of ln,
                                                // matching a different statement shape in the
                                                // template.
                                                if (item2["FieldLORVAVEX"].ToString() == "Descargado" ||
                                                    item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO")
                                                {
                                                    if (item2["FieldLORVAVEX"].ToString() == "Descargado")
                                                    {
                                                        NameFieldInLN += "1" + ",";
                                                        UpdateLN = UpdateLN + "T1.[" + item2["FieldLORVAVEX"].ToString() + "] = 1" + ",";
                                                    }
                                                    if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO")
                                                    {
                                                        NameFieldInLN += "null" + ",";
                                                        UpdateLN = UpdateLN + "T1.[" + item2["FieldLORVAVEX"].ToString() + "] = @FECHADESCARGAR" + ",";
                                                    }
                                                }

                                                //69B
                                                if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_SAT")
                                                {
                                                    NameFieldInLN += "F." + item2["FieldLORVAVEX"].ToString() + ",";
                                                    UpdateLN = UpdateLN + "T1.[" + item2["FieldLORVAVEX"].ToString() + "] = @FHA_SAT" + ",";
                                                }
                                                //FHA_CAMBIO_DOC
                                                if (item2["FieldLORVAVEX"].ToString() == "FHA_CAMBIO_DOC")
                                                {
                                                    NameFieldInLN += "F." + item2["FieldLORVAVEX"].ToString() + ",";
                                                    UpdateLN = UpdateLN + "T1.[" + item2["FieldLORVAVEX"].ToString() + "] = @FHA_DOC" + ",";
                                                }


                                            }
                                        }
                                        else
                                        {
                                            // Ordinary fields copy from the staging row:
                                            // "F.<field>" in the insert list, and "T1.[x] =
                                            // T2.[x]" for 69B or "ln.[x] = f.[x]" for 69 in the
                                            // update list.
                                            NameFieldInLN = NameFieldInLN + "F." + item2["FieldLORVAVEX"].ToString() + ",";
                                            if (Article == "69B")
                                                UpdateLN = UpdateLN + "T1.[" + item2["FieldLORVAVEX"].ToString() + "] = T2.[" + item2["FieldLORVAVEX"].ToString() + "],";

                                            else
                                                UpdateLN = UpdateLN + "ln.[" + item2["FieldLORVAVEX"].ToString() + "] = f.[" + item2["FieldLORVAVEX"].ToString() + "],";

                                        }
                                    }
                                }

                                // Each list loses its trailing comma before substitution.
                                NameFieldAux = NameFieldAux.Substring(0, NameFieldAux.Length - 1);
                                NameFieldInLN = NameFieldInLN.Substring(0, NameFieldInLN.Length - 1);
                                UpdateLN = UpdateLN.Substring(0, UpdateLN.Length - 1);

                                // string.Replace substitutes every occurrence of each marker in
                                // the template.
                                ScriptUpdateSQL = ScriptUpdateSQL.Replace("@" + Tabla + "XML", NameFieldAux);
                                ScriptUpdateSQL = ScriptUpdateSQL.Replace("@" + Tabla + "DB", NameFieldInLN);
                                ScriptUpdateSQL = ScriptUpdateSQL.Replace("@" + Tabla + "UPDATE", UpdateLN);
                                // Saving after each catalog lets the next catalog, and the next
                                // article's call, continue from the text filled so far.
                                CadenaScripsUpdateLN = ScriptUpdateSQL;
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("OverwriteUpdateOrInsertLN: {0}", e.Message));
            }
        }
        #endregion

        #region VALIDAR LNK DE DESCARGA

        /// <summary>
        /// Compares the anchor links on the SAT catalog page with the download XML: titles not
        /// configured are reported as new catalogs, and configured titles whose href differs from
        /// the stored URL are reported as changed.
        /// </summary>
        public string ValidarCatalogosSAT(string URL, string Articulo, DataSet DsLink, CLS_ListanegraDAO ListaDAL)
        {
            try
            {
                string Result = string.Empty;
                string ResultCatalogo = string.Empty;
                string ResultURL = string.Empty;
                // Removing "vinculo.html?page=" turns the configured link into the catalog page
                // address, e.g. a URL ending in "vinculo.html?page=Lista.html" ends in
                // "Lista.html".
                string URLCatalogo = URL.Replace("vinculo.html?page=", "");
                HtmlAgilityPack.HtmlWeb linkWeb = new HtmlAgilityPack.HtmlWeb();
                // HtmlAgilityPack loads the page and ScrapySharp's CssSelect("a") returns every
                // anchor in it.
                HtmlAgilityPack.HtmlDocument document = linkWeb.Load(URLCatalogo);
                foreach (HtmlAgilityPack.HtmlNode link in document.DocumentNode.CssSelect("a"))
                {
                    // These two link texts are skipped and never reported.
                    if (link.InnerHtml != "Listado Completo" && link.InnerHtml != "Documento técnico y normativo")
                    {
                        // The link's inner HTML is matched exactly against TituloSAT inside a
                        // filter expression; an apostrophe in it makes Select throw, which sends
                        // the method to its error return.
                        DataRow[] drLinkActual = DsLink.Tables[0].Select(string.Format("TituloSAT='{0}'", link.InnerHtml));
                        if (drLinkActual.Length > 0)
                        {
                            // The href must equal the stored URL character for character to pass.
                            if (drLinkActual[0]["URL"].ToString() != link.GetAttributeValue("href"))
                            {
                                ResultURL = ResultURL + "* " + drLinkActual[0]["Catalogo"].ToString() + " (" + drLinkActual[0]["URL"].ToString() + ") no coincide con " + link.InnerHtml + "(" + link.GetAttributeValue("href") + ") <br />";
                            }
                        }
                        else
                        {
                            ResultCatalogo = ResultCatalogo + "* " + link.InnerHtml + " (" + link.GetAttributeValue("href") + ") <br />";
                        }
                    }
                }

                // New catalogs are listed first, then changed URLs, each block with its own bold
                // heading.
                if (!string.IsNullOrEmpty(ResultCatalogo))
                {
                    Result = "<br/> <b>Lista de nuevos catalogos encontrados en el Articulo " + Articulo + ":</b> <br /><br />" + ResultCatalogo;
                }
                if (!string.IsNullOrEmpty(ResultURL))
                {
                    if (!string.IsNullOrEmpty(Result))
                        Result = Result + "<br/> <br /><b>Lista de URL que no coninciden en el Articulo " + Articulo + ":</b> <br /><br />" + ResultURL;
                    else
                        Result = "<br/> <br /><b>Lista de URL que no coninciden en el Articulo " + Articulo + ":</b> <br /><br />" + ResultURL;
                }

                // An OK entry is logged only when nothing was found; findings are not logged here
                // and appear only in the email.
                if (string.IsNullOrEmpty(Result))
                    ListaDAL.InsertBitacoraLN("Validar CatalogosSAT", Articulo, "", "OK", "");


                return Result;
            }
            catch (Exception e)
            {
                // The returned text begins with the marker that SaveIndividual checks to keep
                // errors out of NotificacionesSAT.
                ListaDAL.InsertBitacoraLN("Validar CatalogosSAT", Articulo, "", "ERROR", "Error la Validar CatalogosSAT(" + e.Message + ")");
                return "Error la Validar CatalogosSAT " + e.Message;
            }

        }
        #endregion

        #region CREAR CSV PARA LISTAS NEGRAS DE LORVAVEX
        /// <summary>
        /// Crea un archivo CSV con los datos de la tabla LN69 en la codificacion por defecto y separados por |
        /// </summary>
        /// <returns></returns>
        public string CSV_Excel_LN69()
        {
            //Nombrar el archivo de acuerdo a la fecha
            string Archivo = string.Format("LN69_{0}-{1}-{2}-{3}-{4}-{5}",
                                                            DateTime.Now.Year,
                                                            DateTime.Now.Month.ToString("D2"),
                                                            DateTime.Now.Day.ToString("D2"),
                                                            DateTime.Now.Hour.ToString("D2"),
                                                            DateTime.Now.Minute.ToString("D2"),
                                                            DateTime.Now.Second.ToString("D2"));
            // The export folder is joined by concatenation and must end with a separator; the file
            // name carries the time down to the second.
            string PathFile = ConfigListaNegraInfo.Dir_CSV_NASATMP + Archivo + ".csv";
            // Filled from LN69 with the field list from FieldsLN69AndLN69B, where date fields
            // arrive already formatted as yyyy/MM/dd text.
            DataTable tbl_NASATMP;
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString
            };
            try
            {
                //Obtener campos de XML de layout
                string fieldscancat = FieldsLN69AndLN69B("LN69");
                //Obtener tabla completa LN69 normalizada con .format(date, "yyyy/MM/dd
                tbl_NASATMP = ListaDAL.FullTableLN("LN69", fieldscancat);

                //Creamos el archivo, seobreescibe    
                System.IO.StreamWriter sw = new System.IO.StreamWriter(PathFile, false, System.Text.Encoding.Default);
                //Obtenemos el numero de columnas  
                int icolcount = tbl_NASATMP.Columns.Count;
                // Primero escribimos los nombres de las columnas  
                for (int i = 0; i < icolcount; i++)
                {
                    // A DataColumn written as text gives its name, so the first line is the column
                    // names separated by '|'.
                    sw.Write(tbl_NASATMP.Columns[i]);
                    if (i < icolcount - 1)
                    {
                        //Escribimos un | para separar las columnas  
                        sw.Write("|");
                    }
                }
                // Escribimos un cambio de línea  
                sw.Write(sw.NewLine);

                // A continuación escribimos los datos  
                foreach (DataRow drRow in tbl_NASATMP.Rows)
                {
                    for (int i = 0; i < icolcount; i++)
                    {
                        // Database nulls are written as nothing, e.g. three columns with a null in
                        // the middle give "A||C"; values are not quoted, so a '|' inside a value
                        // adds a field.
                        if (!System.Convert.IsDBNull(drRow[i]))
                        {
                            sw.Write(drRow[i].ToString());
                        }
                        if (i < icolcount - 1)
                        {
                            sw.Write("|");
                        }
                    }
                    // The writer uses the system default encoding and its own newline string, and
                    // appends one after every line including the last.
                    sw.Write(sw.NewLine);
                }
                //Cerramos el archivo y liberamos recursos  
                sw.Close();
                // Returns the base name without ".csv"; the caller only logs it.
                return Archivo;
            }
            catch (Exception ex)
            {
                // The error is logged under article A69 and rethrown with the method name, which
                // ends the run in SaveIndividual.
                ListaDAL.InsertBitacoraLN("generacion de archivo CSV de tabla LN69", "A69", "", "ERROR", ex.Message);
                throw new Exception("CSV_Excel_LN69: " + ex.Message);

            }
        }

        /// <summary>
        /// Crea un archivo CSV con los datos de la tabla LN69B en la codificacion por defecto y separados por |
        /// </summary>
        /// <returns></returns>
        public string CSV_Excel_LN69B()
        {
            //Nombrar el archivo de acuerdo a la fecha  
            string Archivo = string.Format("LN69B_{0}-{1}-{2}-{3}-{4}-{5}",
                                                            DateTime.Now.Year,
                                                            DateTime.Now.Month.ToString("D2"),
                                                            DateTime.Now.Day.ToString("D2"),
                                                            DateTime.Now.Hour.ToString("D2"),
                                                            DateTime.Now.Minute.ToString("D2"),
                                                            DateTime.Now.Second.ToString("D2"));
            // Same export as LN69, reading LN69B with its own layout and writing an "LN69B_" file
            // into the same temporary folder.
            string PathFile = ConfigListaNegraInfo.Dir_CSV_NASATMP + Archivo + ".csv";
            DataTable tbl_NASATMP;
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString
            };
            try
            {
                //Obtener campos de XML de layout
                string fieldscancat = FieldsLN69AndLN69B("LN69B");
                //Obtener tabla completa LN69B normalizada con .format(date, "yyyy/MM/dd 
                tbl_NASATMP = ListaDAL.FullTableLN("LN69B", fieldscancat);

                //Creamos el archivo, seobreescibe    
                System.IO.StreamWriter sw = new System.IO.StreamWriter(PathFile, false, System.Text.Encoding.Default);
                //Obtenemos el numero de columnas  
                int icolcount = tbl_NASATMP.Columns.Count;
                // Primero escribimos los nombres de las columnas  
                for (int i = 0; i < icolcount; i++)
                {
                    // The header and row format are the same as the LN69 export: '|' separators
                    // and empty text for nulls.
                    sw.Write(tbl_NASATMP.Columns[i]);
                    if (i < icolcount - 1)
                    {
                        //Escribimos un | para separar las columnas  
                        sw.Write("|");
                    }
                }
                // Escribimos un cambio de línea  
                sw.Write(sw.NewLine);

                // A continuación escribimos los datos  
                foreach (DataRow drRow in tbl_NASATMP.Rows)
                {
                    for (int i = 0; i < icolcount; i++)
                    {
                        if (!System.Convert.IsDBNull(drRow[i]))
                        {
                            sw.Write(drRow[i].ToString());
                        }
                        if (i < icolcount - 1)
                        {
                            sw.Write("|");
                        }
                    }
                    sw.Write(sw.NewLine);
                }
                //Cerramos el archivo y liberamos recursos  
                sw.Close();

                // Returns the base name without the extension.
                return Archivo;
            }
            catch (Exception ex)
            {
                // Logged under article A69B and rethrown with the method name.
                ListaDAL.InsertBitacoraLN("Generacion de archivo CSV de tabla LN69B", "A69B", "", "ERROR", ex.Message);
                throw new Exception("CSV_Excel_LN69B: " + ex.Message);

            }
        }
        /// <summary>
        /// Obtiene los campos a exportar de las tablas de layout de estructura
        /// </summary>
        /// <param name="Article"></param>
        public string FieldsLN69AndLN69B(string Article)
        {
            // Builds the select list for the CSV export from the local layout XML's Field table,
            // one entry per field in file order.
            string NameFieldInLN = string.Empty;
            try
            {
                string NameFieldAux = string.Empty;
                DataSet ds_aux = new DataSet();
                // Only "LN69B" selects the 69B local layout; any other argument reads the 69 file.
                if (Article == "LN69B")
                    ds_aux.ReadXml(ConfigListaNegraInfo.ListLN69BLocal);
                else
                    ds_aux.ReadXml(ConfigListaNegraInfo.ListLN69Local);
                foreach (DataRow item2 in ds_aux.Tables["Field"].Rows)
                {
                    // FECHA fields become formatted text, e.g. FieldName FHA_ALTA gives
                    // "format(convert(date ,FHA_ALTA),'yyyy/MM/dd') AS FHA_ALTA"; other fields are
                    // listed by name.
                    if (item2["FieldType"].ToString() == "FECHA")
                        NameFieldAux = NameFieldAux + "format(convert(date ," + item2["FieldName"].ToString() + "),'yyyy/MM/dd') AS " + item2["FieldName"].ToString() + ",";
                    else
                        NameFieldAux = NameFieldAux + item2["FieldName"].ToString() + ",";
                }
                //Se elimina la ultima coma
                NameFieldInLN = NameFieldAux.Substring(0, NameFieldAux.Length - 1);
                // Field names go into SQL as they appear in the XML, so the layout file decides
                // the exported columns and their order.
                return NameFieldInLN;
            }
            catch (Exception ex)
            {
                throw new Exception("FieldsLN69AndLN69B: " + ex.Message);
            }
        }
        #endregion


        #region FORMAT DATE STANDARS DATE
        /// <summary>
        /// Turns loosely written date text into a DateTime, reading day/month/year separated by
        /// '/', and returns January 1, 1900 whenever parsing fails.
        /// </summary>
        public DateTime FormatDateStandar(string Fecha)
        {
            //27/06/2018
            try
            {
                // Only the first space-separated piece containing '/' or '-' is used, so trailing
                // time text is ignored.
                var datesDats = Fecha.Split(' ');
                var sNumberDate = "";
                foreach (var item in datesDats)
                {
                    if (item.Contains("/") || item.Contains("-"))
                    {
                        sNumberDate = item;
                        break;
                    }
                }
                // The chosen piece is split on '/' only.
                var Format = sNumberDate.Split('/');
                // With no piece containing a separator, the split gives one empty part, and a
                // numeric Fecha above 1900 is read as a bare year, which becomes January 1 of that
                // year.
                int Day = 0, Month = 0, Year = 0, i = 0;
                //06-08-18 SE AGREGO ESTO POR QUE VIENEN VACIOS LOS VALORE DE LA FECHA
                if ((Format[0] == "" || Format[0] == " ") && Format.Length == 1)
                {
                    if (Convert.ToInt32(Fecha) > 1900) Year = Convert.ToInt32(Fecha);
                }
                else
                {
                    foreach (var item in Format)
                    {
                        // At most four parts are examined.
                        if (i > 3) break;
                        // The first part from 1 to 31 becomes Day, the next part up to 12 becomes
                        // Month, and a later part of 1900 or more becomes Year, so dd/mm/yyyy is
                        // read directly.
                        if (Day == 0 && Convert.ToInt32(item) <= 31 && Convert.ToInt32(item) > 0)
                        {
                            Day = Convert.ToInt32(item);
                        }
                        else if (Month == 0 && Convert.ToInt32(item) <= 12 && Day != 0 && i <= 3)
                        {
                            Month = Convert.ToInt32(item);
                        }
                        else if (Day != 0 && Month == 0 && Convert.ToInt32(item) > 12 && Convert.ToInt32(item) <= 31 && i <= 3)
                        {
                            // When the second part is 13 to 31, the parts are swapped so
                            // mm/dd/yyyy is also read; when both are 12 or less, the first is
                            // taken as the day.
                            Month = Day;
                            Day = Convert.ToInt32(item);
                        }
                        else if (Day != 0 && Month != 0 && Convert.ToInt32(item) >= 1900 && i <= 3)
                        {
                            Year = Convert.ToInt32(item);
                        }
                        i++;
                    }
                }
                // A missing day or month defaults to 1, while a missing year stays 0 and makes the
                // constructor throw, which returns the fallback.
                if (Day == 0) Day = 1; if (Month == 0) Month = 1;
                return new DateTime(Year, Month, Day);
            }
            catch
            {
                // Any non-numeric part or impossible date ends here with January 1, 1900.
                return new DateTime(1900, 1, 1);
            }
        }
        #endregion
        #region XML LectualSetting
        /// <method>GetSettingLN</method>
        /// <summary>Obtiene las rutas y lectura de parametros para adquirir los parametros configurados en XML
        public void GetSettingLN()
        {
            try
            {
                // A new settings object is created on every call, so values from an earlier call
                // do not carry over.
                ConfigListaNegraInfo = new CLS_ConfigListasNegrasInfo();
                // The configuration file is looked up in the process's current directory, not in
                // the folder of the executable.
                string ConfigListaNegrasPath = System.Environment.CurrentDirectory + @"\ConfigListasNegrasLORVAVEX.xml";
                // A missing file is recreated from the embedded default, already encrypted, and
                // its name is reported in the run email.
                if (!File.Exists(ConfigListaNegrasPath)) CreateFileDefault(ConfigListaNegrasPath, "ConfigListasNegrasLORVAVEX.xml", CLS_Encryption.AES256_Encrypt(Properties.Resources.ConfigListasNegrasLORVAVEX));

                // Base64 content is decrypted; plain XML is used as is for this run and written
                // back encrypted, so a file edited in plain text becomes encrypted on its next
                // read.
                string TextConfigListaNegras = File.ReadAllText(ConfigListaNegrasPath);
                //Se lee XML que contiene los datos y se convierte en DataSet  
                if (Funciones.IsBase64String(TextConfigListaNegras))
                {
                    TextConfigListaNegras = CLS_Encryption.AES256_Decrypt(TextConfigListaNegras);
                }
                else
                {
                    string Encrypt = CLS_Encryption.AES256_Encrypt(TextConfigListaNegras);
                    File.WriteAllText(ConfigListaNegrasPath, Encrypt);
                }
                StringReader stringReader = new StringReader(TextConfigListaNegras);
                DataSet ds_ConfigListaNegras = new DataSet();
                // Each section is read from the first row of its table, and every section checked
                // below is required: a missing section or empty required value throws with its
                // name.
                ds_ConfigListaNegras.ReadXml(stringReader);

                //Se inyectan valores de usuario WS
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("UsuarioWS") && ds_ConfigListaNegras.Tables["UsuarioWS"].Rows.Count > 0)
                {
                    // The web-service credentials are not checked for empty values, only for the
                    // section being present.
                    ConfigListaNegraInfo.UserName = ds_ConfigListaNegras.Tables["UsuarioWS"].Rows[0]["UserName"].ToString();
                    ConfigListaNegraInfo.UserPass = ds_ConfigListaNegras.Tables["UsuarioWS"].Rows[0]["UserPass"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"UsuarioWS\" o no contienen valores.");
                }
                //Inyecta valores de conexion a la base de datos
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("Conexion") && ds_ConfigListaNegras.Tables["Conexion"].Rows.Count > 0)
                {
                    // The connection string is taken as is, without an empty check.
                    this.ConnectionString = ds_ConfigListaNegras.Tables["Conexion"].Rows[0]["ConnectionString"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"Conexion\" o no contienen valores.");
                }

                //Se inyectan valores de correo electronico para envio
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("ConfiguracionCorreo") && ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpServer"].ToString()))
                        throw new Exception("No se encuentra el valor de \"SmtpServer\", favor de capturarlo.");
                    ConfigListaNegraInfo.SmtpServer = ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpServer"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpPort"].ToString()))
                        throw new Exception("No se encuentra el valor de \"SmtpPort\", favor de capturarlo.");
                    // The port must be an integer string, otherwise Convert.ToInt32 throws and the
                    // run stops.
                    ConfigListaNegraInfo.SmtpPort = Convert.ToInt32(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpPort"].ToString());
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpUserName"].ToString()))
                        throw new Exception("No se encuentra el valor de \"SmtpUserName\", favor de capturarlo.");
                    ConfigListaNegraInfo.SmtpUserName = ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpUserName"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpPassword"].ToString()))
                        throw new Exception("No se encuentra el valor de \"SmtpPassword\", favor de capturarlo.");
                    ConfigListaNegraInfo.SmtpPassword = ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpPassword"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["EmailSender"].ToString()))
                        throw new Exception("No se encuentra el valor de \"EmailSender\", favor de capturarlo.");
                    ConfigListaNegraInfo.EmailSender = ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["EmailSender"].ToString();

                    // SmtpSSL is optional: empty means false, "FALSE" in any case means false, and
                    // any other text means true.
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpSSL"].ToString()))
                    {
                        ConfigListaNegraInfo.SmtpSSL = false;
                    }
                    else
                    {
                        if (ds_ConfigListaNegras.Tables["ConfiguracionCorreo"].Rows[0]["SmtpSSL"].ToString().ToUpper() == "FALSE")
                            ConfigListaNegraInfo.SmtpSSL = false;
                        else
                            ConfigListaNegraInfo.SmtpSSL = true;
                    }
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"ConfiguracionCorreo\" o no contienen valores.");
                }

                //Se inyectan los destinatarios de correo
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("DirectorioCorreos") && ds_ConfigListaNegras.Tables["DirectorioCorreos"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioCorreos"].Rows[0]["AdminEmail"].ToString()))
                        throw new Exception("No se encuentra el valor de \"AdminEmail\", favor de capturarlo.");
                    ConfigListaNegraInfo.AdminEmail = ds_ConfigListaNegras.Tables["DirectorioCorreos"].Rows[0]["AdminEmail"].ToString();
                    // CCEmail is optional and stored as "" when empty; the send methods then pass
                    // no CC list.
                    ConfigListaNegraInfo.CCEmail = (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioCorreos"].Rows[0]["CCEmail"].ToString())) ? "" : ds_ConfigListaNegras.Tables["DirectorioCorreos"].Rows[0]["CCEmail"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"DirectorioCorreos\" o no contienen valores.");
                }
                //Se inyectan valores de la plantilla de correo
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("ConfiguracionPlantilla") && ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen"].ToString()))
                        throw new Exception("No se encuentra el valor de \"TitleBodyResumen\", favor de capturarlo.");
                    ConfigListaNegraInfo.TitleBodyResumen = ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen69"].ToString()))
                        throw new Exception("No se encuentra el valor de \"TitleBodyResumen69\", favor de capturarlo.");
                    ConfigListaNegraInfo.TitleBodyResumen69 = ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen69"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen69B"].ToString()))
                        throw new Exception("No se encuentra el valor de \"TitleBodyResumen69B\", favor de capturarlo.");
                    ConfigListaNegraInfo.TitleBodyResumen69B = ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["TitleBodyResumen69B"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["DisplayFrom"].ToString()))
                        throw new Exception("No se encuentra el valor de \"DisplayFrom\", favor de capturarlo.");
                    ConfigListaNegraInfo.DisplayFrom = ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["DisplayFrom"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["Asunto"].ToString()))
                        throw new Exception("No se encuentra el valor de \"Asunto\", favor de capturarlo.");
                    ConfigListaNegraInfo.Asunto = ds_ConfigListaNegras.Tables["ConfiguracionPlantilla"].Rows[0]["Asunto"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"ConfiguracionPlantilla\" o no contienen valores.");
                }

                // Both catalog page URLs are required; VerificarFechaActualizaionSAT and
                // ValidarCatalogosSAT read them.
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("DireccionesCatalogos") && ds_ConfigListaNegras.Tables["DireccionesCatalogos"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DireccionesCatalogos"].Rows[0]["URLCatalogo69"].ToString()))
                        throw new Exception("No se encuentra el valor de \"URLCatalogo69\", favor de capturarlo.");
                    ConfigListaNegraInfo.URLCatalogo69 = ds_ConfigListaNegras.Tables["DireccionesCatalogos"].Rows[0]["URLCatalogo69"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DireccionesCatalogos"].Rows[0]["URLCatalogo69B"].ToString()))
                        throw new Exception("No se encuentra el valor de \"URLCatalogo69B\", favor de capturarlo.");
                    ConfigListaNegraInfo.URLCatalogo69B = ds_ConfigListaNegras.Tables["DireccionesCatalogos"].Rows[0]["URLCatalogo69B"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"DireccionesCatalogos\" o no contienen valores.");

                }

                // Every directory setting is later joined by plain concatenation, so each value
                // must end with a path separator.
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("DirectorioDescarga") && ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Descargas"].ToString()))
                        throw new Exception("No se encuentra el valor de \"Descargas\", favor de capturarlo.");
                    ConfigListaNegraInfo.Descargas = ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Descargas"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["DirectorioHistorial"].ToString()))
                        throw new Exception("No se encuentra el valor de \"DirectorioHistorial\", favor de capturarlo.");
                    ConfigListaNegraInfo.DirectorioHistorial = ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["DirectorioHistorial"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["LogErrores"].ToString()))
                        throw new Exception("No se encuentra el valor de \"LogErrores\", favor de capturarlo.");
                    ConfigListaNegraInfo.LogErrores = ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["LogErrores"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Dir_CSV_LORVAVEX"].ToString()))
                        throw new Exception("No se encuentra el valor de \"Dir_CSV_LORVAVEX\", favor de capturarlo.");
                    ConfigListaNegraInfo.Dir_CSV_LORVAVEX = ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Dir_CSV_LORVAVEX"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Dir_CSV_NASATMP"].ToString()))
                        throw new Exception("No se encuentra el valor de \"Dir_CSV_NASATMP\", favor de capturarlo.");
                    ConfigListaNegraInfo.Dir_CSV_NASATMP = ds_ConfigListaNegras.Tables["DirectorioDescarga"].Rows[0]["Dir_CSV_NASATMP"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"DirectorioDescarga\" o no contienen valores.");
                }

                // These paths point at the template and layout files that SaveIndividual restores
                // from embedded resources when they are missing.
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("ArchivosConfiguracion") && ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows.Count > 0)
                {
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["URLDownloadCSVTMP"].ToString()))
                        throw new Exception("No se encuentra el valor de \"URLDownloadCSVTMP\", favor de capturarlo.");
                    ConfigListaNegraInfo.URLDownloadCSVTMP = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["URLDownloadCSVTMP"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["URLDownloadCSV"].ToString()))
                        throw new Exception("No se encuentra el valor de \"URLDownloadCSV\", favor de capturarlo.");
                    ConfigListaNegraInfo.URLDownloadCSV = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["URLDownloadCSV"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListDownload"].ToString()))
                        throw new Exception("No se encuentra el valor de \"ListDownload\", favor de capturarlo.");
                    ConfigListaNegraInfo.ListDownload = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListDownload"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListLN69Local"].ToString()))
                        throw new Exception("No se encuentra el valor de \"ListLN69Local\", favor de capturarlo.");
                    ConfigListaNegraInfo.ListLN69Local = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListLN69Local"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListLN69BLocal"].ToString()))
                        throw new Exception("No se encuentra el valor de \"ListLN69BLocal\", favor de capturarlo.");
                    ConfigListaNegraInfo.ListLN69BLocal = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListLN69BLocal"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListArt69"].ToString()))
                        throw new Exception("No se encuentra el valor de \"ListArt69\", favor de capturarlo.");
                    ConfigListaNegraInfo.ListArt69 = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListArt69"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListArt69B"].ToString()))
                        throw new Exception("No se encuentra el valor de \"ListArt69B\", favor de capturarlo.");
                    ConfigListaNegraInfo.ListArt69B = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["ListArt69B"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["DirscriptsUPDATE"].ToString()))
                        throw new Exception("No se encuentra el valor de \"DirscriptsUPDATE\", favor de capturarlo.");
                    ConfigListaNegraInfo.DirscriptsUPDATE = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["DirscriptsUPDATE"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["DirscriptsUPDATETMP"].ToString()))
                        throw new Exception("No se encuentra el valor de \"DirscriptsUPDATETMP\", favor de capturarlo.");
                    ConfigListaNegraInfo.DirscriptsUPDATETMP = ds_ConfigListaNegras.Tables["ArchivosConfiguracion"].Rows[0]["DirscriptsUPDATETMP"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"ArchivosConfiguracion\" o no contienen valores.");
                }

                //Validador de Disco Duro
                if (ds_ConfigListaNegras != null && ds_ConfigListaNegras.Tables.Contains("EspacioDisco") && ds_ConfigListaNegras.Tables["EspacioDisco"].Rows.Count > 0)
                {
                    // FreeSpace and Type are required here even though only the settings object
                    // receives them.
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["EspacioDisco"].Rows[0]["FreeSpace"].ToString()))
                        throw new Exception("No se encuentra el valor de \"FreeSpace\", favor de capturarlo.");
                    ConfigListaNegraInfo.FreeSpace = ds_ConfigListaNegras.Tables["EspacioDisco"].Rows[0]["FreeSpace"].ToString();
                    if (string.IsNullOrEmpty(ds_ConfigListaNegras.Tables["EspacioDisco"].Rows[0]["Type"].ToString()))
                        throw new Exception("No se encuentra el valor de \"Type\", favor de capturarlo.");
                    ConfigListaNegraInfo.Type = ds_ConfigListaNegras.Tables["EspacioDisco"].Rows[0]["Type"].ToString();
                }
                else
                {
                    throw new Exception("No se encuentra la seccion \"EspacioDisco\" o no contienen valores.");
                }

            }
            catch (Exception e)
            {
                // Only the message is kept, so a missing-section error reaches SaveIndividual's
                // catch with its text intact.
                throw new Exception(e.Message);
            }
        }
        #endregion
        #region Check Space

        /// <method>EmailResultCheckFreeSpace</method>
        /// <returns>void</returns>
        /// <summary>Envia correo de resumenes de espacio en disco
        public void EmailResultCheckFreeSpace(string Error, ref CLS_ListanegraBAL ListasBAL)
        {
            // Used for the connection details only; the send below is the method's only work.
            CLS_ListanegraDAO ListaDAL = new CLS_ListanegraDAO
            {
                ConnectionString = ConnectionString,
                DirscriptsUPDATE = ConfigListaNegraInfo.DirscriptsUPDATE,
                ListLN69BLocal = ConfigListaNegraInfo.ListLN69BLocal,
                ListLN69Local = ConfigListaNegraInfo.ListLN69Local
            };
            try
            {
                // A null error becomes an empty body.
                string MensajeError = Error == null ? "" : Error;
                // Recipients are split on ';' the same way as in EnviarResultadosDescargas.
                List<string> toArray = ConfigListaNegraInfo.AdminEmail.Split(';').ToList();
                List<string> ccArray = new List<string>();
                if (!string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail))
                {
                    ccArray = ConfigListaNegraInfo.CCEmail.Split(';').ToList();
                }


                if (toArray != null && toArray.Count > 0)
                {
                    // Sends a fixed sender name and subject with the error text as the body and no
                    // attachments.
                    CLS_Email.SendEmailMessage(ConfigListaNegraInfo.SmtpServer, ConfigListaNegraInfo.SmtpPort, ConfigListaNegraInfo.SmtpUserName, ConfigListaNegraInfo.SmtpPassword, ConfigListaNegraInfo.EmailSender,
               "Verificacion de espacio en disco duro.", toArray,
               "Verificacion de espacio en disco duro, para descarga de listas negras.", MensajeError, false, true, null, ConfigListaNegraInfo.SmtpSSL, !string.IsNullOrEmpty(ConfigListaNegraInfo.CCEmail) ? ccArray : null);
                }
            }
            catch (Exception e)
            {
                // Keeps only the message of a send failure.
                throw new Exception(e.Message);
            }
        }
        #endregion
        #region WEBSERVICES

        /// <summary>
        /// Returns a small dataset XML with one RFCS row holding the RFC, the request shape the
        /// validation service expects.
        /// </summary>
        public string XMLStructure(string RFC)
        {
            try
            {
                StringBuilder XMLStruct = new StringBuilder();
                XMLStruct.AppendLine("<NewDataSet>");
                XMLStruct.AppendLine("\t<RFCS>");
                // The RFC is concatenated as is, so a value containing '<' or '&' makes the
                // callers' LoadXml throw.
                XMLStruct.AppendLine("\t<RFC>" + RFC + "</RFC>");
                XMLStruct.AppendLine("\t</RFCS>");
                XMLStruct.AppendLine("</NewDataSet>");
                return XMLStruct.ToString();
            }
            catch (Exception e)
            {
                // Rethrows with the message only.
                throw new Exception(e.Message);
            }
        }

        #endregion
    }
}
