/*
 * Runs a black-list job for articles 69 and 69B: it loads settings, checks disk space, validates
 * and downloads SAT catalogs, imports them, updates tables and scripts, rebuilds the CSV export
 * zip, mails results and writes a summary log. The constructors build or copy the process
 * settings, wire the background callback and optionally connect to ServerZero. Start, Start2 and
 * CheckFreeSpaceLN run Download, Download2 or CheckFreeSpace, either on a thread handed to the
 * callback when FORM is set, or inline followed by filling strResult. Step methods take a ref bool
 * result and a shared ListasBAL/ListaDAL pair; on failure they record text through AddError and
 * set result false instead of throwing. ProcesoActual and IDProcesoActual track the current step
 * for ServerZero queries. Download, Download2 and CheckFreeSpace each end in StopByError or
 * Finish.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Threading;
    using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects.Process;
    using LORVAVEX.PROCNASA.BackgroundTask;
    using LORVAVEX.PROCNASA.BusinessLayer;
    using Ionic.Zip;

    /// <summary>
    /// Holds the settings, error list and step markers for a single run. Callers construct it,
    /// optionally adjust flags through the Set methods, then call one of the Start entry points.
    /// </summary>
    public class DownloadLN_LORVAVEX
    {
        /// <summary>
        /// Signature of OnCallback handlers; sender is this instance and e is the response carried
        /// by the background callback.
        /// </summary>
        public delegate void Callback(object sender, CLS_BackgroundResponseInfo e);

        /// <summary>
        /// Raised from Callback_GralCallBack only while FORM is true, with every response except
        /// CONTROLARDESDEAQUI.
        /// </summary>
        public event Callback OnCallback;

        /// <summary>
        /// Null until SetThread runs; StopByError, Finish, the Start methods and every step that
        /// reports progress dereference it.
        /// </summary>
        protected CLS_BackgroundCallBack callback;

        /// <summary>
        /// Filled by GetProcess (only while null) or SetProcess (field by field). SERVER0 decides
        /// whether ServerZero is used, and FORM decides whether work runs on a thread.
        /// </summary>
        public virtual CLS_LorvavexProcess_Info LorvavexProcess { get; set; }

        /// <summary>
        /// Created only by ConnectToServer0 when SERVER0 is true; StopByError and Finish disconnect
        /// it, and Client_OnResquest replies through it.
        /// </summary>
        public virtual CLS_ServerZeroClient S0Client { get; set; }

        /// <summary>
        /// Created lazily by AddError or StopByError. Entries are joined with no separator when
        /// they go into strResult, the SHOWERROR message and the failure mail.
        /// </summary>
        public List<string> ErrorList { get; set; }

        /// <summary>
        /// Set to true by AddError and by the catch blocks of Download, Download2 and
        /// CheckFreeSpace; no code in this class sets it back to false.
        /// </summary>
        public virtual bool HasError { get; set; }

        /// <summary>
        /// Filled only on the inline (non-FORM) paths as "id|true|OK|||||||" or
        /// "id|false|errors|||||||"; for example IdBitacoras 12 with no errors gives
        /// "12|true|OK|||||||".
        /// </summary>
        public string strResult { get; set; }

        /// <summary>
        /// Written by DownloadLN from SaveIndividual, by CheckFreeSpace as 1 and by CloseBitacora
        /// from InsertSummaryArticles, so its final value depends on which of these ran last; it
        /// leads strResult.
        /// </summary>
        public int IdBitacoras { get; set; }

        /// <summary>
        /// Text label of the step now running; each step overwrites it, and Client_OnResquest
        /// returns it for ValuesProcess requests.
        /// </summary>
        public string ProcesoActual = string.Empty;
        /// <summary>
        /// Dotted step number matching ProcesoActual, such as "5.3" or "7.2"; it is also sent as
        /// the response Data.
        /// </summary>
        public string IDProcesoActual = string.Empty;
        /// <summary>
        /// Receives the notification text ValidateCatalogs returns during Download2; the same text
        /// is also stored on ListasBAL.NotificacionesSAT.
        /// </summary>
        private string NotificacionesSAT = string.Empty;

        /// <summary>
        /// Builds default settings from IDProcess through GetProcess, so supplying a non-empty id
        /// is also what turns the ServerZero connection on.
        /// </summary>
        public DownloadLN_LORVAVEX(string IDProcess)
        {
            // Order matters here. The process info must exist before SetThread and
            // ConnectToServer0, because StopByError and the connection both read LorvavexProcess
            // and the callback.
            this.GetProcess(IDProcess);
            this.SetThread();
            // Does nothing unless SERVER0 ended up true.
            this.ConnectToServer0();
        }

        /// <summary>
        /// Copies caller-supplied settings instead of using built-in defaults; a non-empty
        /// IDProcess replaces their PROCESSID and forces SERVER0 on.
        /// </summary>
        public DownloadLN_LORVAVEX(CLS_LorvavexProcess_Info _LorvavexProcess, string IDProcess)
        {
            this.SetProcess(_LorvavexProcess, IDProcess);
            this.SetThread();
            this.ConnectToServer0();
        }

        /// <summary>
        /// Connects only when settings exist and SERVER0 is true. The status and request handlers
        /// are attached before Connect is called, using the host and port from the settings.
        /// </summary>
        public virtual void ConnectToServer0()
        {
            try
            {
                if (this.LorvavexProcess != null && this.LorvavexProcess.SERVER0)
                {
                    // Identity sent to ServerZero, taken straight from the process settings.
                    var client_Info = new CLS_ServerZeroClient.Client_Info
                    {
                        Id = this.LorvavexProcess.PROCESSID,
                        Module = this.LorvavexProcess.MODULE,
                        Name = this.LorvavexProcess.NAME,
                        Description = this.LorvavexProcess.DESCRIPTION
                    };
                    this.S0Client = new CLS_ServerZeroClient(client_Info);
                    this.S0Client.OnServerZeroConnection += new CLS_ServerZeroClient.ServerConnectionHandler(this.Client_OnServerZeroConnection);
                    this.S0Client.OnResquest += new CLS_ServerZeroClient.ServerZeroRequestHandler(this.Client_OnResquest);
                    this.S0Client.Connect(this.LorvavexProcess.SERVER0IP, this.LorvavexProcess.SERVER0PORT, 1000);
                }
            }
            catch (Exception ex)
            {
                // Records the failure and reports it; if the client was already created,
                // StopByError also disconnects it.
                this.AddError($"ConnectToServer0:{ex.Message}");
                this.StopByError();
            }
        }

        /// <summary>
        /// Fills defaults only when no settings exist yet, so settings assigned earlier (for
        /// example by a subclass) are kept. With an empty IDProcess it uses a built-in process id
        /// and leaves SERVER0 false; with an id it uses that id and sets SERVER0 true. FORM false
        /// means the Start methods run inline and fill strResult; ServerZero is expected at
        /// localhost:3578.
        /// </summary>
        public virtual void GetProcess(string IDProcess)
        {
            try
            {
                if (this.LorvavexProcess == null)
                {
                    this.LorvavexProcess = new CLS_LorvavexProcess_Info
                    {
                        Id = 1,
                        PROCESSID = string.IsNullOrEmpty(IDProcess) ? "9f4085dd-1ccf-4bfe-814b-fc3456cb38AC" : IDProcess,
                        MODULE = "ListasNegras",
                        NAME = "DescargaListas",
                        DESCRIPTION = "Descarga las listas negras 69 y 69B desde el servidor de Lorvavex",
                        ISAUTO = true,
                        SERVER0 = !string.IsNullOrEmpty(IDProcess),
                        FORM = false,
                        SERVER0IP = "localhost",
                        SERVER0PORT = 3578
                    };
                }
            }
            catch (Exception ex)
            {
                this.AddError("GetProcess:" + ex.Message);
                this.StopByError();
            }
        }

        /// <summary>
        /// Copies each field into this instance's own settings object rather than keeping the
        /// caller's object. When _LorvavexProcess is null, only an empty settings object is
        /// created.
        /// </summary>
        public virtual void SetProcess(CLS_LorvavexProcess_Info _LorvavexProcess, string IDProcess)
        {
            if (this.LorvavexProcess == null)
            {
                this.LorvavexProcess = new CLS_LorvavexProcess_Info();
            }
            if (_LorvavexProcess != null)
            {
                this.LorvavexProcess.Id = _LorvavexProcess.Id;
                // For example, IDProcess "" keeps the argument's PROCESSID and SERVER0, while
                // IDProcess "abc" gives PROCESSID "abc" and SERVER0 true.
                this.LorvavexProcess.PROCESSID = (string.IsNullOrEmpty(IDProcess) ? _LorvavexProcess.PROCESSID : IDProcess);
                this.LorvavexProcess.MODULE = _LorvavexProcess.MODULE;
                this.LorvavexProcess.NAME = _LorvavexProcess.NAME;
                this.LorvavexProcess.DESCRIPTION = _LorvavexProcess.DESCRIPTION;
                this.LorvavexProcess.ISAUTO = _LorvavexProcess.ISAUTO;
                this.LorvavexProcess.SERVER0 = (string.IsNullOrEmpty(IDProcess) ? _LorvavexProcess.SERVER0 : true);
                this.LorvavexProcess.FORM = _LorvavexProcess.FORM;
                this.LorvavexProcess.SERVER0IP = _LorvavexProcess.SERVER0IP;
                this.LorvavexProcess.SERVER0PORT = _LorvavexProcess.SERVER0PORT;
            }
        }

        /// <summary>
        /// Creates a new callback object and routes its GralCallBack event to
        /// Callback_GralCallBack, which forwards responses to OnCallback when FORM is set.
        /// </summary>
        public virtual void SetThread()
        {
            this.callback = new CLS_BackgroundCallBack();
            this.callback.GralCallBack += new EventHandler<CLS_BackgroundResponse>(this.Callback_GralCallBack);
        }

        /// <summary>
        /// Ignored when no settings exist; ISAUTO is stored but not read anywhere in this class.
        /// </summary>
        public virtual void SetIsAuto(bool _IsAuto)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.ISAUTO = _IsAuto;
            }
        }

        /// <summary>
        /// Ignored when no settings exist. Changing SERVER0 after construction does not connect or
        /// disconnect by itself, but it does change whether StopByError and Finish call Disconnect.
        /// </summary>
        public virtual void SetWithServer0(bool _Withserver0)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.SERVER0 = _Withserver0;
            }
        }

        /// <summary>
        /// Ignored when no settings exist; FORM decides whether the Start methods run on a thread
        /// through the callback or inline with strResult filled.
        /// </summary>
        public virtual void SetWithForm(bool _WithForm)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.FORM = _WithForm;
            }
        }

        /// <summary>
        /// Appends a message and marks the run as failed; messages usually carry a "Method:" prefix
        /// so the joined text shows where each failure happened.
        /// </summary>
        public virtual void AddError(string _error)
        {
            if (this.ErrorList == null)
            {
                this.ErrorList = new List<string>();
            }
            this.ErrorList.Add(_error);
            this.HasError = true;
        }

        /// <summary>
        /// Ends a failed run. It disconnects from ServerZero when used, then fires HIDELOADING and
        /// then SHOWERROR with all errors joined, for example "LoadConfig:aCloseBitacora:b".
        /// </summary>
        public virtual void StopByError()
        {
            if (this.ErrorList == null)
            {
                this.ErrorList = new List<string>();
            }
            // LorvavexProcess is dereferenced here without a null check, so this path assumes the
            // process info is set whenever S0Client exists.
            if (this.S0Client != null && this.LorvavexProcess.SERVER0)
            {
                this.S0Client.Disconnect();
            }
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "HIDELOADING"
            });
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "SHOWERROR",
                MssgGral = string.Concat(this.ErrorList)
            });
        }

        /// <summary>
        /// Ends a successful run the same way StopByError does, except the second event is SHOWMSSG
        /// carrying _mssg instead of the error list.
        /// </summary>
        public virtual void Finish(string _mssg)
        {
            if (this.S0Client != null && this.LorvavexProcess.SERVER0)
            {
                this.S0Client.Disconnect();
            }
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "HIDELOADING"
            });
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "SHOWMSSG",
                MssgGral = _mssg
            });
        }

        // Entra el proceso Descarga Listas
        public virtual void Start()
        {
            // Does nothing without settings. With FORM set, it hands the callback a new thread
            // running Download and returns at once, leaving strResult untouched; otherwise
            // Download runs on the calling thread.
            if (this.LorvavexProcess != null)
            {
                if (this.LorvavexProcess.FORM)
                {
                    this.callback.RunMethod(new Thread(new ThreadStart(() => this.Download())));
                    return;
                }
                Download();
                // Built only after Download has returned, so HasError and IdBitacoras reflect the
                // finished run.
                this.strResult = string.Format("{0}|{1}|{2}|||||||", this.IdBitacoras, this.HasError ? "false" : "true", this.HasError ? string.Concat(this.ErrorList) : "OK");
            }
        }

        /// <summary>
        /// Same dispatch as Start, but runs the full Download2 pipeline.
        /// </summary>
        public virtual void Start2()
        {
            if (this.LorvavexProcess != null)
            {
                if (this.LorvavexProcess.FORM)
                {
                    this.callback.RunMethod(new Thread(new ThreadStart(() => this.Download2())));
                    return;
                }
                this.Download2();
                this.strResult = string.Format("{0}|{1}|{2}|||||||", this.IdBitacoras, this.HasError ? "false" : "true", this.HasError ? string.Concat(this.ErrorList) : "OK");
            }
        }

        /// <summary>
        /// Same dispatch as Start, but runs only the settings load and disk-space check.
        /// </summary>
        public virtual void CheckFreeSpaceLN()
        {
            if (this.LorvavexProcess != null)
            {
                if (this.LorvavexProcess.FORM)
                {
                    this.callback.RunMethod(new Thread(new ThreadStart(() => this.CheckFreeSpace())));
                    return;
                }
                this.CheckFreeSpace();
                this.strResult = string.Format("{0}|{1}|{2}|||||||", this.IdBitacoras, this.HasError ? "false" : "true", this.HasError ? string.Concat(this.ErrorList) : "OK");
            }
        }

        /// <summary>
        /// Short run: it fires SHOWLOADING, then only calls DownloadLN, which saves one record and
        /// keeps its id. The thrown exception carries no message; the details come from the
        /// ErrorList entry DownloadLN added. The finally block always reports the outcome.
        /// </summary>
        public virtual void Download()
        {
            try
            {
                bool result = true;
                this.callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Descargando listas",
                    MssgGral = "Por favor espere..."
                });
                // Step label and number for ServerZero status queries.
                ProcesoActual = "Descarga listas negras.";
                IDProcesoActual = "1";
                this.DownloadLN(ref result);
                if (!result)
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                this.HasError = true;
            }
            finally
            {
                if (this.HasError)
                {
                    this.StopByError();
                }
                else
                {
                    this.Finish("Proceso finalizado correctamente");
                }
            }
        }

        /// <summary>
        /// Full pipeline, steps 1 to 11, in dependency order. LoadConfig builds the DAO used by
        /// every later step, ValidateCatalogs fills ds for UploadFiles, UploadFiles fills Archivos
        /// for downloading and importing, LoadXML fills the layouts ValidateAndUpdateTables
        /// compares, and structureAndDirectories supplies Path and PathHistorial. A false result is
        /// turned into an exception so the remaining steps are skipped.
        /// </summary>
        public virtual void Download2()
        {
            CLS_ListanegraBAL listasBAL = new CLS_ListanegraBAL();
            CLS_ListanegraDAO listaDAL = new CLS_ListanegraDAO();
            string FHAINI = string.Empty;
            string FechaPublicacionSAT_69B = string.Empty;
            string FechaPublicacionSAT_69 = string.Empty;
            List<string> Archivos = new List<string>();
            string Fallo = string.Empty;
            bool result = true;
            try
            {
                // Start timestamp with milliseconds, passed to RunUpdateScripts and to
                // CloseBitacora as the summary start.
                FHAINI = DateTime.Now.ToString("yyyy-MM-dd H:mm:ss.fff"); // Fecha Inicio del Proceso
                string ResultUpdateOrInsertLN = string.Empty;
                // Name follows the pattern LN-yyyyMMdd-HHmmss, built from the current local time.
                string Carpeta_nombre = string.Format("LN-{0}{1}{2}-{3}{4}{5}", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"), DateTime.Now.Hour.ToString("D02"), DateTime.Now.Minute.ToString("D2"), DateTime.Now.Second.ToString("D2")); //carpeta creada con la fecha en que se hizo la descarga
                DataSet ds = new DataSet();
                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Cargando datos de configuracion.",
                    MssgGral = "Por favor espere..."
                });

                ProcesoActual = "Cargando datos de configuracion."; IDProcesoActual = "1";
                LoadConfig(ref result, ref listasBAL, ref listaDAL);
                // Assigned before the result check, so it is set even when LoadConfig failed.
                listasBAL.DirErroresArt = Carpeta_nombre;
                if (!result) { throw new Exception(); }

                // Runs the disk check before anything is downloaded; too little space stops the
                // run here.
                CheckFreeSpace(ref result, ref listasBAL);
                if (!result) { throw new Exception(); }


                //VALIDAR SI FECHA DE PUBLICACION DE VERSION CAMBIO
                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Validar catalogos del SAT.",
                    MssgGral = "Por favor espere..."
                });
                //ValidateCatalogs
                ProcesoActual = "Validar catalogos del SAT."; IDProcesoActual = "2";
                // Reads the catalog list file at ListDownload into ds and compares the SAT
                // publication data for both articles.
                NotificacionesSAT = ValidateCatalogs(listasBAL.ConfigListaNegraInfo.ListDownload, listasBAL.ConfigListaNegraInfo.URLCatalogo69, listasBAL.ConfigListaNegraInfo.URLCatalogo69B, ref result, ref listasBAL, ref listaDAL, ref ds);
                if (!result) { throw new Exception(); }


                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Cargar catalogos del SAT.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Cargar catalogos del SAT."; IDProcesoActual = "3";
                //UploadFiles
                UploadFiles(ref result, ref ds, ref Archivos);
                // Archivos is appended to, not replaced, so it must start empty for each run.
                if (!result) { throw new Exception(); }

                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Cargar Xml de layout articulos.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Cargar Xml de layout articulos."; IDProcesoActual = "4";
                //LoadXML
                LoadXML(ref result, ref listasBAL);
                // Loads the article 69 and 69B layout files into ListasBAL.Art69 and Art69B.
                if (!result) { throw new Exception(); }

                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Actualizar versiones y campos de tablas LN69 y LN69B.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Actualizar versiones y campos de tablas LN69 y LN69B."; IDProcesoActual = "5";
                // Must follow LoadXML because it compares and applies the layouts just loaded.
                ValidateAndUpdateTables(ref result, ref listasBAL, ref listaDAL);
                if (!result) { throw new Exception(); }

                string PathHistorial = string.Empty;
                string Path = string.Empty;
                string ExcelNoEncontrados = string.Empty;
                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Obtener estructura y carpetas de descarga e historial.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Obtener estructura y carpetas de descarga e historial."; IDProcesoActual = "6";
                //estructureAndDirectories
                structureAndDirectories(ref result, ref listasBAL, ref PathHistorial, ref Path);
                // Path is the download folder and PathHistorial the backup folder; both are later
                // joined to file names by plain concatenation.
                if (!result) { throw new Exception(); }


                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Descargando archivos CSV SAT.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Descargando archivos CSV SAT."; IDProcesoActual = "7";
                //DeleteAndDownloadFiles
                DeleteAndDownloadFiles(ref result, ref listasBAL, ref listaDAL, ref Archivos, ref FechaPublicacionSAT_69B, ref FechaPublicacionSAT_69, Path, PathHistorial);
                // Individual download failures do not stop the run; only a failure in the date
                // lookup or the backup zip does.
                if (!result) { throw new Exception(); }


                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Importando Archivos SAT.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Importando Archivos SAT."; IDProcesoActual = "8";
                //ImportLN
                ImportLN(ref result, ref listasBAL, ref listaDAL, Path, ref Archivos, ref ExcelNoEncontrados);
                // ExcelNoEncontrados collects the listed files that were not on disk and is
                // reported in the result mail.
                if (!result) { throw new Exception(); }


                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Ejecutar scripts para actualizar tablas LN69 y LN69B.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Ejecutar scripts para actualizar tablas LN69 y LN69B."; IDProcesoActual = "9";
                //RunUpdateScripts
                ResultUpdateOrInsertLN = RunUpdateScripts(ref result, ref listaDAL, FHAINI);
                // The script output text is kept and becomes the body of the result mail.
                if (!result) { throw new Exception(); }


                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Eliminar y generar archivos CSV.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Eliminar y generar archivos CSV."; IDProcesoActual = "10";
                //DeleteAndGenerateCSVFiles
                DeleteAndGenerateCSVFiles(ref result, ref listasBAL, ref listaDAL);
                // Rebuilds the published CSV zip only after the tables have been updated by the
                // scripts.
                if (!result) { throw new Exception(); }

                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Enviar resultados descarga.",
                    MssgGral = "Por favor espere..."
                });
                ProcesoActual = "Enviar resultados descarga."; IDProcesoActual = "11";
                //EnviarResultadosDescargas
                EnviarResultadosDescargas(ref result, ResultUpdateOrInsertLN, Archivos, ExcelNoEncontrados, Fallo, false, ref listasBAL, ref listaDAL);
                // Success mail: HasError false, with the script output, the file list and the
                // missing-file names.
                if (!result) { throw new Exception(); }
            }
            catch (Exception)
            {
                // Any failed step lands here. The failure mail carries every collected error; if
                // the mail itself fails, one more error is added.
                this.HasError = true;
                ProcesoActual = "Enviar resultados descarga."; IDProcesoActual = "11";
                EnviarResultadosDescargas(ref result, string.Concat(ErrorList), Archivos, "", Fallo, true, ref listasBAL, ref listaDAL);
            }
            finally
            {
                // Runs on success and on failure, after the mail and before the final report, so
                // an error it records still reaches StopByError.
                CloseBitacora(ref result, ref listasBAL, ref listaDAL, FHAINI);

                if (this.HasError)
                    this.StopByError();
                else
                {
                    this.Finish("Proceso finalizado correctamente");
                }
            }
        }

        /// <summary>
        /// Reduced run that loads settings and checks disk space. On failure it mails the joined
        /// errors before the finally block reports.
        /// </summary>
        public virtual void CheckFreeSpace()
        {
            CLS_ListanegraBAL listasBAL = new CLS_ListanegraBAL();
            CLS_ListanegraDAO listaDAL = new CLS_ListanegraDAO();
            bool result = true;
            try
            {
                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Cargando datos de configuracion.",
                    MssgGral = "Por favor espere..."
                });

                ProcesoActual = "Cargando datos de configuracion."; IDProcesoActual = "1";
                LoadConfig(ref result, ref listasBAL, ref listaDAL);
                if (!result) { throw new Exception(); }

                callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Verificando espacio en disco",
                    MssgGral = "Por favor espere..."
                });
                CheckFreeSpace(ref result, ref listasBAL);
                if (!result) { throw new Exception(); }

            }
            catch (Exception)
            {
                HasError = true;
                // Labels the mail step with number "2", unlike Download2, which uses "11" for its
                // mail step.
                ProcesoActual = "Enviar resultados descarga."; IDProcesoActual = "2";
                EmailResultCheckFreeSpace(ref result, ref listasBAL, string.Concat(ErrorList));
                // If the error mail itself fails, EmailResultCheckFreeSpace adds that error too and
                // the finally block reports both through StopByError.
            }
            finally
            {



                if (this.HasError)
                    this.StopByError();
                else
                {
                    this.Finish("Proceso finalizado correctamente");
                }
            }
        }

        /// <summary>
        /// Saves one record through a fresh ListanegraBAL and keeps the returned id for strResult.
        /// </summary>
        public virtual void DownloadLN(ref bool _result)
        {
            try
            {
                CLS_ListanegraBAL listasBAL = new CLS_ListanegraBAL();

                this.IdBitacoras = listasBAL.SaveIndividual();
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"DownloadLN:{ex.Message}");
            }
        }

        /// <summary>
        /// GetSettingLN loads the settings onto ListasBAL, then the caller's DAO is replaced
        /// through ref by one built from them, so later steps use the configured connection and
        /// paths. The first log row marks the start of the run.
        /// </summary>
        public virtual void LoadConfig(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL)
        {
            try
            {

                ListasBAL.GetSettingLN();

                ListaDAL = new CLS_ListanegraDAO
                {
                    ConnectionString = ListasBAL.ConnectionString,
                    DirscriptsUPDATE = ListasBAL.ConfigListaNegraInfo.DirscriptsUPDATE,
                    ListLN69BLocal = ListasBAL.ConfigListaNegraInfo.ListLN69BLocal,
                    ListLN69Local = ListasBAL.ConfigListaNegraInfo.ListLN69Local
                };
                ListaDAL.InsertBitacoraLN("Inicia proceso de Descarga", "", "", "", "");
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"LoadConfig:{ex.Message}");
            }
        }

        /// <summary>
        /// Replaces ds through ref with the catalog list read from ListDownload, then validates
        /// each article's SAT catalog and combines their texts. A text containing the marker "Error
        /// la Validar CatalogosSAT" counts as a failure and is left out.
        /// </summary>
        public virtual string ValidateCatalogs(string ListDownload, string URLCatalogo69, string URLCatalogo69B, ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL, ref DataSet ds)
        {
            try
            {
                string ContenidoNoty = string.Empty;
                ds = new DataSet();
                // Se carga en el dataset
                ds.ReadXml(ListDownload);
                //VALIDAR SI FECHA DE PUBLICACION DE VERSION CAMBIO
                string Escritura69 = ListasBAL.ValidarCatalogosSAT(URLCatalogo69, "69", ds, ListaDAL);
                //VALIDAR SI FECHA DE PUBLICACION DE VERSION CAMBIO
                string Escritura69B = ListasBAL.ValidarCatalogosSAT(URLCatalogo69B, "69B", ds, ListaDAL);
                // For example, "A" and "B" give "AB"; "A" with an empty or failed 69B gives "A";
                // an empty or failed 69 with "B" gives "B"; if both fail the result is empty.
                if (!string.IsNullOrEmpty(Escritura69) && !Escritura69.Contains("Error la Validar CatalogosSAT"))
                {
                    if (!string.IsNullOrEmpty(Escritura69B) && !Escritura69B.Contains("Error la Validar CatalogosSAT"))
                        ContenidoNoty = Escritura69 + Escritura69B;
                    else
                        ContenidoNoty = Escritura69 ?? "";
                }
                else
                {
                    if (!Escritura69B.Contains("Error la Validar CatalogosSAT"))
                        ContenidoNoty = Escritura69B;
                }
                // The combined text is stored on ListasBAL and also returned to Download2.
                ListasBAL.NotificacionesSAT = ContenidoNoty;
                _result = true;
                return ContenidoNoty;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"ValidateCatalogs:{ex.Message}"); return "";
            }
        }

        /// <summary>
        /// Turns each row of the first table into "FileName|TableName|Articulo|Catalogo|URL". Later
        /// steps split on '|' and read index 0 as the file name, 2 as the article and 3 as the
        /// catalog. A dataset with no tables ends in the catch with result false.
        /// </summary>
        public virtual void UploadFiles(ref bool _result, ref DataSet ds, ref List<string> Archivos)
        {
            try
            {
                //Asignar a un array las filas del data set para descargar los archivos
                foreach (DataRow drArticulo in ds.Tables[0].Rows)
                {
                    //LN_12_74_NoFirmadoLds_v1.2.xls|LN69N_SAT|69|69B|Catalogos/
                    Archivos.Add(string.Format("{0}|{1}|{2}|{3}|{4}", drArticulo["FileName"], drArticulo["TableName"], drArticulo["Articulo"], drArticulo["Catalogo"], drArticulo["URL"]));
                }
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"UploadFiles:{ex.Message}");
            }
        }

        /// <summary>
        /// Replaces both layout datasets and reads them from the configured ListArt69 and
        /// ListArt69B files; if either read fails, the step fails.
        /// </summary>
        public virtual void LoadXML(ref bool _result, ref CLS_ListanegraBAL ListasBAL)
        {
            try
            {
                ListasBAL.Art69 = new DataSet();
                ListasBAL.Art69.ReadXml(ListasBAL.ConfigListaNegraInfo.ListArt69);
                ListasBAL.Art69B = new DataSet();
                ListasBAL.Art69B.ReadXml(ListasBAL.ConfigListaNegraInfo.ListArt69B);
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"LoadXML:{ex.Message}");
            }
        }

        /// <summary>
        /// For each article it reads the layout version stored in the DB and the version in the
        /// loaded XML, logging both. Only a strictly higher XML version alters the table and
        /// records that version. The additional-field updates and script regeneration run every
        /// time.
        /// </summary>
        public virtual void ValidateAndUpdateTables(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL)
        {
            try
            {
                //Validar Version del Layout en la base de datos 
                ProcesoActual = "Validar Version Layout LN69 en DB."; IDProcesoActual = "5.1";
                string VersionLayout69 = ListaDAL.ValidateLastVersionLayoutBD("69");
                ListaDAL.InsertBitacoraLN("Validar Version Layout en DB", "69", "", "OK", VersionLayout69);
                ProcesoActual = "Validar Version Layout LN69B en DB."; IDProcesoActual = "5.2";
                string VersionLayout69B = ListaDAL.ValidateLastVersionLayoutBD("69B");
                ListaDAL.InsertBitacoraLN("Validar Version Layout en DB", "69B", "", "OK", VersionLayout69B);

                //Validar si la version es mayor que la de la base de datos 
                ProcesoActual = "Validar Version Layout XML LN69."; IDProcesoActual = "5.3";
                string UltimaVersion69 = ListasBAL.GetVersionArt69And69BXML("A69");
                ListaDAL.InsertBitacoraLN("Validar Version Layout XML en archivo actual", "69", "", "OK", UltimaVersion69);
                ProcesoActual = "Validar Version Layout XML LN69B."; IDProcesoActual = "5.4";
                string UltimaVersion69B = ListasBAL.GetVersionArt69And69BXML("A69B");
                ListaDAL.InsertBitacoraLN("Validar Version XML en archivo actual", "69B", "", "OK", UltimaVersion69B);


                //Actualizar las entidades y la tabla de resultados
                if (Convert.ToDouble(UltimaVersion69) > Convert.ToDouble(VersionLayout69))
                {
                    ProcesoActual = "Inicia proceso de actualizacion de campos y tablas articulo 69."; IDProcesoActual = "5.5";
                    ListaDAL.InsertBitacoraLN("Inicia proceso de actualizacion de campos y tablas", "69", "", "", "");
                    ListaDAL.AlterTableDinamic(ListasBAL.Art69, "LN69"); //Actualizar campos en la DB
                    ProcesoActual = "Actualizar version de layout en la tabla LayoutVesionLN articulo 69."; IDProcesoActual = "5.6";
                    ListaDAL.InsertVersionLayout(UltimaVersion69, "69"); //Actualizar version en la tabla 
                    ListaDAL.InsertBitacoraLN("Actualizar version de layout en la tabla LayoutVesionLN", "69", "", "OK", UltimaVersion69);
                }
                if (Convert.ToDouble(UltimaVersion69B) > Convert.ToDouble(VersionLayout69B))
                {
                    ListaDAL.InsertBitacoraLN("Inicia proceso de actualizacion de campos y tablas", "69B", "", "", "");
                    ProcesoActual = "Actualizar version de layout en la tabla LayoutVesionLN articulo 69b."; IDProcesoActual = "5.7";
                    ListaDAL.AlterTableDinamic(ListasBAL.Art69B, "LN69B"); //Actualizar campos en la DB
                    ListaDAL.InsertVersionLayout(UltimaVersion69B, "69B");
                    ListaDAL.InsertBitacoraLN("Actualizar version de layout en la tabla LayoutVesionLN", "69B", "", "OK", UltimaVersion69B);
                }
                ProcesoActual = "Actualizar campos LN69."; IDProcesoActual = "5.8";
                ListaDAL.AlterTableDinamicLN("LN69"); //actualiza campos adicionales LN69 la base de datos
                ProcesoActual = "Actualizar campos LN69b."; IDProcesoActual = "5.9";
                ListaDAL.AlterTableDinamicLN("LN69B"); //actualiza campos adicionales LN69b la base de datos

                //Respaldar scripts UpdateOrInsertLN.sql
                ListasBAL.OverwriteUpdateOrInsertLN(ListasBAL.Art69, "69");
                ListasBAL.OverwriteUpdateOrInsertLN(ListasBAL.Art69B, "69B");
                ProcesoActual = "Actualizar UpdateOrInsertLN.sql."; IDProcesoActual = "5.10";
                ListaDAL.InsertBitacoraLN("Actualizar UpdateOrInsertLN.sql", "", "", "OK", "");

                // The script file is written only when text was produced, and the buffer is then
                // cleared so that text is not written twice.
                if (!string.IsNullOrEmpty(ListasBAL.CadenaScripsUpdateLN))
                {
                    //Escritura de dll UpdateOrInsertLN.sql
                    CLS_FileAccess.WriteTextFile(ListasBAL.ConfigListaNegraInfo.DirscriptsUPDATE, ListasBAL.CadenaScripsUpdateLN);
                    ListasBAL.CadenaScripsUpdateLN = string.Empty;
                }
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"ValidateAndUpdateTables:{ex.Message}");
            }
        }

        /// <summary>
        /// Prepares the result structures on ListasBAL and returns the history and download folders
        /// through ref.
        /// </summary>
        public virtual void structureAndDirectories(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref string PathHistorial, ref string Path)
        {
            try
            {
                //Estructura resultado
                ListasBAL.EstrucuraResult69B();
                ListasBAL.EstructuraTablaPruebas();
                //obtener ubicacion de directorio historial y de descargas
                PathHistorial = ListasBAL.ConfigListaNegraInfo.DirectorioHistorial;
                Path = ListasBAL.ConfigListaNegraInfo.Descargas;
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"structureAndDirectories:{ex.Message}");
            }
        }

        /// <summary>
        /// Downloads each listed file, fetches the SAT publication dates and zips the download
        /// folder into the history folder. Step numbers count up per file; with three files,
        /// downloads are 7.1 to 7.3, the date lookup is 7.4 and the zip is 7.5.
        /// </summary>
        public virtual void DeleteAndDownloadFiles(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL, ref List<string> Archivos, ref string FechaPublicacionSAT_69B, ref string FechaPublicacionSAT_69, string Path, string PathHistorial)
        {
            try
            {
                //Descargar cada uno de los archivos
                ListaDAL.InsertBitacoraLN("Iniciar proceso de descargar de archivos CSV", "", "", "OK", "");
                int NumeroProceso = 0;
                foreach (string ArchivoEntidad in Archivos)
                {
                    NumeroProceso++;
                    string[] arrayDatoArticulo = ArchivoEntidad.Split('|');
                    ProcesoActual = "Descargando publicacion " + arrayDatoArticulo[3] + "."; IDProcesoActual = string.Format("7.{0}", NumeroProceso);
                    // A failed download is swallowed, so that file only shows up later as missing
                    // in ImportLN.
                    try
                    {
                        ListasBAL.DeleteAndDownloadFiles(Path, ArchivoEntidad, ListaDAL);
                    }
                    catch
                    {
                    }
                }
                ListaDAL.InsertBitacoraLN("Finalizo proceso de descargar de archivos CSV", "", "", "OK", "");

                NumeroProceso++;
                ProcesoActual = "Obteniendo Fecha de actualizacion sat de las listas negras desde la pagina."; IDProcesoActual = string.Format("7.{0}", NumeroProceso);
                ListasBAL.FechaPublicacionSAT_69B = ListasBAL.VerificarFechaActualizaionSAT(ListasBAL.ConfigListaNegraInfo.URLCatalogo69B, "Listado69B");
                // The fetched dates are stored on ListasBAL and logged from there.
                ListaDAL.InsertBitacoraLN("Fechas de actualizacion de Documentos SAT", "69B", "", "OK", ListasBAL.FechaPublicacionSAT_69B);
                ListasBAL.FechaPublicacionSAT_69 = ListasBAL.VerificarFechaActualizaionSAT(ListasBAL.ConfigListaNegraInfo.URLCatalogo69, "Listado69");
                ListaDAL.InsertBitacoraLN("Fechas de actualizacion de Documentos SAT", "69", "", "OK", ListasBAL.FechaPublicacionSAT_69);

                //Comprimir la carpeta descargada
                NumeroProceso++;
                ProcesoActual = "Comprimir archivos descargados para bakup."; IDProcesoActual = string.Format("7.{0}", NumeroProceso);
                // Follows the LN-yyyyMMdd-HHmmss pattern with a .zip extension.
                string ComprimirCarpeta = string.Format("LN-{0}{1}{2}-{3}{4}{5}.zip", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"), DateTime.Now.Hour.ToString("D02"), DateTime.Now.Minute.ToString("D2"), DateTime.Now.Second.ToString("D2"));
                //Comprimir archivos CSV
                using (ZipFile zip = new ZipFile())
                {
                    // Adds the whole download folder to the zip.
                    zip.AddDirectory(Path);

                    // PathHistorial is joined by plain concatenation, so it must end with a
                    // directory separator.
                    zip.Save(PathHistorial + ComprimirCarpeta);
                    ListaDAL.InsertBitacoraLN("Comprimir archivo de historial de archivos CSV", "", "", "OK", PathHistorial + ComprimirCarpeta);
                }
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"DeleteAndDownloadFiles:{ex.Message}");
            }
        }

        /// <summary>
        /// Imports each listed file that exists under Path and collects the names of missing ones.
        /// Any import error is logged and rethrown with only its message, which stops the remaining
        /// files and fails the step.
        /// </summary>
        public virtual void ImportLN(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL, string Path, ref List<string> Archivos, ref string ListExcelNoEncontrados)
        {
            try
            {
                int NumeroProceso = 0;

                //Importar archivos Excel a las tablas de LN 69 y 69B
                foreach (string ArchivoEntidad in Archivos)
                {
                    string RutaArchivo = string.Empty; //solo si encuentra archivo loque esta en la bd
                    NumeroProceso++;
                    try
                    {
                        string[] arrayDatoArticulo = ArchivoEntidad.Split('|');
                        // Path is joined by plain concatenation, so it must end with a directory
                        // separator.
                        RutaArchivo = string.Format("{0}{1}", Path, arrayDatoArticulo[0]);
                        ProcesoActual = "Importando publicacion " + arrayDatoArticulo[3] + "."; IDProcesoActual = "8." + NumeroProceso.ToString();
                        if (System.IO.File.Exists(RutaArchivo))
                        {
                            ListaDAL.InsertBitacoraLN("Iniciar importacion de catalogo " + arrayDatoArticulo[3], arrayDatoArticulo[2], arrayDatoArticulo[3], "", "");
                            ListasBAL.ProcessFiles(Path, ArchivoEntidad);
                            ListaDAL.InsertBitacoraLN("Finzalizo importacion de catalogo " + arrayDatoArticulo[3], arrayDatoArticulo[2], arrayDatoArticulo[3], "OK", "");
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(ListExcelNoEncontrados))
                            {
                                ListExcelNoEncontrados = arrayDatoArticulo[0];
                            }
                            else
                                ListExcelNoEncontrados = ListExcelNoEncontrados + ";" + arrayDatoArticulo[0];
                        }
                    }
                    catch (Exception ex)
                    {
                        ListaDAL.InsertBitacoraLN("importacion", "", "", "ERROR", ex.Message);
                        throw new Exception(ex.Message);
                    }
                }
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"ImportLN:{ex.Message}");
            }
        }

        /// <summary>
        /// Runs the insert/update scripts stamped with the run start time. It returns their output
        /// text, or the exception message on failure, so the caller always gets some text.
        /// </summary>
        public virtual string RunUpdateScripts(ref bool _result, ref CLS_ListanegraDAO ListaDAL, string FHAINI)
        {
            try
            {
                ListaDAL.InsertBitacoraLN("Iniciar actualizacion de tablas LN69 y LN69B", "", "", "OK", "");
                string ResultUpdateOrInsertLN = ListaDAL.InsertOrUpdateLN(FHAINI); //String de la excucion del Scrit 
                _result = true;
                return ResultUpdateOrInsertLN;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"RunUpdateScripts:{ex.Message}");
                return ex.Message;
            }
        }

        /// <summary>
        /// Empties the temp folder, takes a snapshot of the files already in the main CSV folder,
        /// generates both exports, zips the temp folder, moves the zip into the main folder,
        /// rewrites the download XML and finally deletes the snapshot files. The snapshot is taken
        /// before the move, so the new zip is never among the deleted files.
        /// </summary>
        public virtual void DeleteAndGenerateCSVFiles(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL)
        {
            try
            {
                //Vaciar Carpeta temporal Descargas/LNSATTMP/
                ProcesoActual = "Vaciar Carpeta temporal."; IDProcesoActual = "10.1";
                string[] archivostmp = Directory.GetFiles(ListasBAL.ConfigListaNegraInfo.Dir_CSV_NASATMP);
                foreach (string s in archivostmp)
                    File.Delete(s);

                ProcesoActual = "Verificar archivos existente de carpeta CSV."; IDProcesoActual = "10.2";
                // These are the previous files that the last loop removes.
                string[] Archivos = Directory.GetFiles(ListasBAL.ConfigListaNegraInfo.Dir_CSV_LORVAVEX);

                ProcesoActual = "Generar aerchivos de Excel para descarga LN69."; IDProcesoActual = "10.3";
                ListaDAL.InsertBitacoraLN("Iniciando generacion de archivo CSV de tabla LN69", "A69", "", "", "");
                string CadenaDescarga69 = ListasBAL.CSV_Excel_LN69();
                ListaDAL.InsertBitacoraLN("Finzalizo generacion de archivo CSV de tabla LN69", "A69", "", "OK", CadenaDescarga69);

                ProcesoActual = "Generar aerchivos de Excel para descarga LN69B."; IDProcesoActual = "10.4";
                ListaDAL.InsertBitacoraLN("Iniciando generacion de archivo CSV de tabla LN69N", "A69B", "", "", "");
                string CadenaDescarga69B = ListasBAL.CSV_Excel_LN69B();
                ListaDAL.InsertBitacoraLN("Finzalizo generacion de archivo CSV de tabla LN69N", "A69B", "", "OK", CadenaDescarga69B);

                ProcesoActual = "Comprimir Csv de listas negras."; IDProcesoActual = "10.5";
                // Follows the LN-yyyyMMdd-HHmmss pattern with a .zip extension; only the file name
                // goes into the download XML.
                string CarpetaZip = string.Format("LN-{0}{1}{2}-{3}{4}{5}.zip", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"), DateTime.Now.Hour.ToString("D02"), DateTime.Now.Minute.ToString("D2"), DateTime.Now.Second.ToString("D2"));
                //Comprimir archivos CSV a tmp
                using (ZipFile zip = new ZipFile())//Colocar las carpetas|archivos de Zip
                {
                    zip.AddDirectory(ListasBAL.ConfigListaNegraInfo.Dir_CSV_NASATMP);
                    zip.Save(ListasBAL.ConfigListaNegraInfo.Dir_CSV_NASATMP + CarpetaZip);
                    ListaDAL.InsertBitacoraLN("Compresion de archivos CSV de tabla LN69N", "", "", "OK", ListasBAL.ConfigListaNegraInfo.Dir_CSV_NASATMP + CarpetaZip);
                }

                //Mover CSV de TMP a principal
                ProcesoActual = "Mover de carpeta TMP a principal."; IDProcesoActual = "10.6";
                // Both folder settings are joined by plain concatenation, so they must end with a
                // separator.
                System.IO.File.Move(ListasBAL.ConfigListaNegraInfo.Dir_CSV_NASATMP + CarpetaZip, ListasBAL.ConfigListaNegraInfo.Dir_CSV_LORVAVEX + CarpetaZip);


                //Actualizar URLDownloadCSVdel plugin
                ProcesoActual = "Actualizar XML de descargar CSV LORVAVEX."; IDProcesoActual = "10.7";
                var xmlDownload = File.ReadAllText(ListasBAL.ConfigListaNegraInfo.URLDownloadCSVTMP);
                // Fills the template's @URL69 placeholder with the zip file name and @Fecha69 with
                // today's short date, then writes the result to the live download XML path.
                xmlDownload = xmlDownload.Replace("@URL69", CarpetaZip).Replace("@Fecha69", DateTime.Now.ToShortDateString());
                CLS_FileAccess.WriteTextFile(ListasBAL.ConfigListaNegraInfo.URLDownloadCSV, xmlDownload);
                ListaDAL.InsertBitacoraLN("Actualizacion de URL de descarga de archivos CSV LORVAVEX", "", "", "OK", xmlDownload);

                //Eliminar archivos anteriores
                ProcesoActual = "*Eliminar arhivos CSV anteriores."; IDProcesoActual = "10.8";
                foreach (string ArchivoDelete in Archivos)
                {
                    // A file that cannot be deleted is logged as ERROR and skipped, so the step
                    // still succeeds.
                    try
                    {
                        ListaDAL.InsertBitacoraLN("Eliminar archivos anteriores " + ArchivoDelete, "", "", "OK", "");
                        System.IO.File.Delete(ArchivoDelete);
                    }
                    catch (Exception ex)
                    {
                        ListaDAL.InsertBitacoraLN("Eliminar archivos anteriores " + ArchivoDelete, "", "", "ERROR", ex.Message);
                    }
                }
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"DeleteAndGenerateCSVFiles:{ex.Message}");
            }
        }

        /// <summary>
        /// Sends the result mail through ListasBAL, then logs the send as ERROR or OK according to
        /// HasError. When the mail fails, the step records an error and sets result false.
        /// </summary>
        public virtual void EnviarResultadosDescargas(ref bool _result, string Msg, List<string> ListArchivos, string cadenaExcelNoEncontrados, string Errores, bool HasError, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL)
        {
            try
            {
                ListasBAL.EnviarResultadosDescargas(Msg, ListArchivos, cadenaExcelNoEncontrados, Errores, HasError);
                // The detail text is written only when Msg is not empty. On success this method
                // never sets result to true and leaves its existing value unchanged.
                ListaDAL.InsertBitacoraLN("Envio de correo a administrador", "", "", HasError ? "ERROR" : "OK", string.IsNullOrEmpty(Msg) ? "" : Msg);
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"EnviarResultadosDescargas:{ex.Message}");
            }
        }

        /// <summary>
        /// Writes the run summary with start and end times and the publication dates held on
        /// ListasBAL, and stores the returned id. It never sets result to true.
        /// </summary>
        public virtual void CloseBitacora(ref bool _result, ref CLS_ListanegraBAL ListasBAL, ref CLS_ListanegraDAO ListaDAL, string FHAINI)
        {
            try
            {
                //Cerrar bitacora
                ProcesoActual = "Cerrando bitacora."; IDProcesoActual = "12";
                // End time has no milliseconds, unlike the start time.
                string FHAFIN = System.DateTime.Now.ToString("yyyy-MM-dd H:mm:ss");
                //Insertar la bitacora en la bd
                this.IdBitacoras = ListaDAL.InsertSummaryArticles(FHAINI, FHAFIN, ListasBAL.FechaPublicacionSAT_69, "", ListasBAL.FechaPublicacionSAT_69B, ListasBAL.FechaPublicacionDOC_69B);
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"CloseBitacora:{ex.Message}");
            }
        }

        /// <summary>
        /// Finds the ready drive whose name equals the root of the download folder, for example
        /// "C:\", and converts its free space to the configured unit. If no drive matches, nothing
        /// is checked and the step passes.
        /// </summary>
        public virtual void CheckFreeSpace(ref bool _result, ref CLS_ListanegraBAL ListasBAL)
        {
            try
            {
                //Validando espacio en disco
                ProcesoActual = "Validar espacio en disco."; IDProcesoActual = "1.1";
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                DirectoryInfo info = new DirectoryInfo(ListasBAL.ConfigListaNegraInfo.Descargas);
                string RuteDownload = info.Root.ToString(); //Descargas/LNSAT.2018-01-01_09-29-44/LN69N_2018-01-01_09-29-44.xls

                foreach (var drive in allDrives)
                {
                    if (drive.IsReady && drive.Name == RuteDownload)
                    {
                        decimal FreeSpace = 0.0M;
                        // Only these spellings select MB, and the next branch selects GB; any
                        // other Type leaves FreeSpace at 0, so any positive requirement fails.
                        if (ListasBAL.ConfigListaNegraInfo.Type == "MB" || ListasBAL.ConfigListaNegraInfo.Type == "mb" || ListasBAL.ConfigListaNegraInfo.Type == "Mb") // Calcula en MB
                        {
                            FreeSpace = (drive.TotalFreeSpace / (decimal)(1024.0 * 1024.0));
                        }
                        else
                        {
                            if (ListasBAL.ConfigListaNegraInfo.Type == "GB" || ListasBAL.ConfigListaNegraInfo.Type == "gb" || ListasBAL.ConfigListaNegraInfo.Type == "Gb")// Calcula en GB
                            {
                                FreeSpace = (drive.TotalFreeSpace / (decimal)(1024.0 * 1024.0 * 1024.0)); // en GB
                            }
                        }
                        // For example, 12.3456 GB becomes 12.3; with a required 15, the step fails
                        // with the insufficient-space message.
                        decimal enteros = Truncate(FreeSpace, 1);
                        if (enteros < Convert.ToDecimal(ListasBAL.ConfigListaNegraInfo.FreeSpace))
                        {
                            this.IdBitacoras = 1;
                            throw new Exception("Espacio insufuciente se necesita por lo menos " + ListasBAL.ConfigListaNegraInfo.FreeSpace + " " + ListasBAL.ConfigListaNegraInfo.Type + ".");
                        }
                    }
                }
                this.IdBitacoras = 1;
            }
            catch(Exception ex)
            {
                _result = false;
                this.AddError($"CheckFreeSpace:{ex.Message}");
            }
        }

        public virtual void EmailResultCheckFreeSpace(ref bool _result, ref CLS_ListanegraBAL ListasBAL, string Error)
        {
            try
            {
                ListasBAL.EmailResultCheckFreeSpace(Error, ref ListasBAL);
                _result = true;
            }
            catch (Exception ex)
            {
                _result = false;
                this.AddError($"EmailResultCheckFreeSpace:{ex.Message}");
            }
        }

        /// <summary>
        /// Cuts the value to at most length digits after the '.' in its text form, without
        /// rounding. For example, 12.3456 with length 1 gives 12.3; 7 has no '.' and comes back
        /// unchanged; 2.5 with length 3 keeps 2.5.
        /// </summary>
        private decimal Truncate(decimal value, int length)
        {
            string[] partes = value.ToString().Split('.');
            if (partes.Length < 2)
                return value;
            if (partes[1].Length >= length)
                return Convert.ToDecimal(partes[0] + "." + partes[1].Substring(0, length));
            else
                return Convert.ToDecimal(partes[0] + "." + partes[1].Substring(0, partes[1].Length));
        }

        #region Eventos
        /// <summary>
        /// Drops CONTROLARDESDEAQUI responses and forwards all others to OnCallback, only while
        /// FORM is set.
        /// </summary>
        private void Callback_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            string stepCustom = e.Response.StepCustom;
            if (stepCustom == "CONTROLARDESDEAQUI")
            {
                return;
            }
            if (this.LorvavexProcess != null && this.LorvavexProcess.FORM)
            {
                this.OnCallback(this, e.Response);
            }
        }

        /// <summary>
        /// A connected status is ignored; a failed connection records an error and ends the run
        /// through StopByError.
        /// </summary>
        private void Client_OnServerZeroConnection(CLS_ServerZeroClient.ConnectionStatus e)
        {
            if (e.IsConnected)
            {
                return;
            }
            this.AddError("No se pudo conectar con ServerZero");
            this.StopByError();
        }

        /// <summary>
        /// Answers each ServerZero request with the request's id and a UTC timestamp, using the
        /// S0Client field. ValuesProcess returns the current step, for example "7.2: Descargando
        /// publicacion 69B.". The start, stop and close requests are only acknowledged and change
        /// nothing here. Any other type gets a response with no fields set.
        /// </summary>
        private void Client_OnResquest(CLS_ServerZeroClient sender, CLS_ServerZeroClient.Request e)
        {
            var response = new CLS_ServerZeroClient.Response(e.Id);
            switch (e.ResquestType)
            {
                case CLS_ServerZeroClient.eRequestType.ValuesProcess:
                    response.OK = true;
                    response.Description = this.IDProcesoActual + ": " + this.ProcesoActual;
                    response.Data = this.IDProcesoActual;
                    break;
                case CLS_ServerZeroClient.eRequestType.StartProcess:
                    response.OK = true;
                    response.Description = "Proceso iniciado por ServerZero";
                    break;
                case CLS_ServerZeroClient.eRequestType.StopProcess:
                    response.OK = true;
                    response.Description = "Proceso cancelado por ServerZero";
                    break;
                case CLS_ServerZeroClient.eRequestType.CloseProcess:
                    response.OK = true;
                    response.Description = "Cerrado por ServerZero";
                    break;
            }
            response.ResponseDate = DateTime.UtcNow;
            this.S0Client.SendResponse(response);

        }
        #endregion
    }
}
