/*
 * Reads the BitacoraVerificacionLN rows of each selected company for article 69 or 69B, tags them
 * with that company's Division and Empresa, and merges them into DT_Result_ConcentradoBitacora.
 * The constructor copies the process data and wires CLS_BackgroundCallBack.
 * BitacoraConcentrdoXDivisiones then starts the work, on a thread through the callback when FORM
 * is set and in the calling thread otherwise. Progress goes out as StepCustom messages:
 * SHOWLOADING, LOADONGRID, then FINISHED and HIDELOADING, or HIDELOADING and SHOWERROR on error.
 * These messages reach OnCallback only when FORM is set.
 */
namespace LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading;
    using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects;
    using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects.Process;
    using LORVAVEX.PROCNASA.BackgroundTask;
    using LORVAVEX.PROCNASA.DataAccess;

    /// <summary>
    /// Bitacora de verificacion de listas negras de las empresas de Minetra Corp, concentrada por
    /// division y empresa para el reporte de BlackListsNET.
    /// </summary>
    public class CLS_VerificationLNBL
    {
        public delegate void Callback(object sender, CLS_BackgroundResponseInfo e);

        public event Callback OnCallback;

        /// <summary>
        /// Created in SetThread, which the constructor calls. Every method that fires a step
        /// message goes through it.
        /// </summary>
        protected CLS_BackgroundCallBack callback;

        public virtual CLS_LorvavexProcess_Info LorvavexProcess { get; set; }

        public List<string> ErrorList { get; set; }

        public virtual bool HasError { get; set; }

        /// <summary>
        /// Starts with no columns. ConcentradoBitacora fills it through Merge and sends it as the
        /// TableValue of LOADONGRID.
        /// </summary>
        public DataTable DT_Result_ConcentradoBitacora { get; set; } = new DataTable();

        public CLS_VerificationLNBL(CLS_LorvavexProcess_Info _LorvavexProcess, string IDProcess)
        {
            this.SetProcess(_LorvavexProcess, IDProcess);
            this.SetThread();
        }

        public virtual void SetProcess(CLS_LorvavexProcess_Info _LorvavexProcess, string IDProcess)
        {
            // The copy is created only once; later calls overwrite its fields. With a null
            // _LorvavexProcess it stays a default instance whose FORM is false, so runs are
            // synchronous and no message reaches OnCallback.
            if (this.LorvavexProcess == null)
            {
                this.LorvavexProcess = new CLS_LorvavexProcess_Info();
            }
            if (_LorvavexProcess != null)
            {
                this.LorvavexProcess.Id = _LorvavexProcess.Id;
                // A non-empty IDProcess replaces the process id and also forces SERVER0 to true
                // below. For example, IDProcess "7" gives PROCESSID "7" and SERVER0 true, whatever
                // the source holds.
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

        public virtual void SetThread()
        {
            this.callback = new CLS_BackgroundCallBack();
            // Every message fired on callback comes back through Callback_GralCallBack, which
            // decides whether to pass it on.
            this.callback.GralCallBack += new EventHandler<CLS_BackgroundResponse>(this.Callback_GralCallBack);
        }

        public virtual void SetIsAuto(bool _IsAuto)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.ISAUTO = _IsAuto;
            }
        }

        public virtual void SetWithServer0(bool _Withserver0)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.SERVER0 = _Withserver0;
            }
        }

        public virtual void SetWithForm(bool _WithForm)
        {
            if (this.LorvavexProcess != null)
            {
                this.LorvavexProcess.FORM = _WithForm;
            }
        }

        public virtual void AddError(string _error)
        {
            // ErrorList is created on first use. HasError is the flag that the finally block of
            // ConcentradoBitacora checks.
            if (this.ErrorList == null)
            {
                this.ErrorList = new List<string>();
            }
            this.ErrorList.Add(_error);
            this.HasError = true;
        }

        public virtual void StopByError()
        {
            if (this.ErrorList == null)
            {
                this.ErrorList = new List<string>();
            }
            // The splash is hidden first, then the error text is sent.
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "HIDELOADING"
            });
            // string.Concat joins the errors with no separator. With a single error, the message
            // is exactly that error.
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "SHOWERROR",
                MssgGral = string.Concat(this.ErrorList)
            });
        }

        public virtual void Finish()
        {
            // FINISHED goes before HIDELOADING: the form shows the full progress bar and its
            // message while the splash is still up.
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "FINISHED"
            });
            this.callback.FireEvent(new CLS_BackgroundResponseInfo
            {
                StepCustom = "HIDELOADING"
            });
        }

        // Entra el reporte Bitacora Empresas x Division
        public virtual void BitacoraConcentrdoXDivisiones(CLS_Enums_Info.ArticleType Articulo, DataTable Empresas)
        {
            if (this.LorvavexProcess != null)
            {
                if (this.LorvavexProcess.FORM)
                {
                    // RunMethod gets a thread that calls ConcentradoBitacora. The table reaches
                    // the form only through the LOADONGRID message sent to OnCallback.
                    this.callback.RunMethod(new Thread(new ThreadStart(() => this.ConcentradoBitacora(Articulo, Empresas))));
                    return;
                }
                // Without FORM the call runs in place, and the result stays in
                // DT_Result_ConcentradoBitacora. Messages fired meanwhile are dropped by
                // Callback_GralCallBack.
                this.ConcentradoBitacora(Articulo, Empresas);
            }
        }

        public virtual void ConcentradoBitacora(CLS_Enums_Info.ArticleType Articulo, DataTable Empresas)
        {
            // The form runs the same instance again on Actualizar: errors of an earlier run are
            // not carried into this one.
            this.ErrorList = null;
            this.HasError = false;
            try
            {
                this.callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "SHOWLOADING",
                    MssgDet = "Consultando bitacora de verificacion.",
                    MssgGral = "Por favor espere..."
                });
                CLS_ListanegraBAL listasBAL = new CLS_ListanegraBAL();
                listasBAL.GetSettingLN();
                // The log stores the article as the text 69 or 69B, so the enum is mapped to that
                // text for the @Articulo parameter.
                string articulo = Articulo == CLS_Enums_Info.ArticleType.Art69 ? "69" : "69B";
                // An empty Empresas table runs no query but still sends LOADONGRID with the
                // current table, followed by FINISHED and HIDELOADING.
                foreach (DataRow empresa in Empresas.Rows)
                {
                    // The log has no company names: each company's rows are tagged with the
                    // Division and Empresa of the selection, the grid's grouping columns.
                    DataTable dtBitacora = SqlHelper.ExecuteDatatable(
                        "SELECT Usuario, Accion, Articulo, Message, FechaVerificacion, TotalVericacion, CantidadEncontrados, " +
                        "CantidadRFCProveedores, TotalComprobantesProveedores_GDA, MontoTotalProveedores_GDA, TotalComprobantesProveedores_AUD, MontoTotalProveedores_AUD, " +
                        "CantidadRFCClientes, TotalComprobantesClientes_GDA, MontoTotalClientes_GDA, TotalComprobantesClientes_AUD, MontoTotalClientes_AUD, " +
                        "TotalComprobantes_GDA, MontoTotalComprobantes_GDA, TotalComprobantes_AUD, MontoTotalComprobantes_AUD " +
                        "FROM BitacoraVerificacionLN WHERE IdEmpresa = @IdEmpresa AND Articulo = @Articulo ORDER BY FechaVerificacion;",
                        listasBAL.ConnectionString, new SqlParameter("@IdEmpresa", empresa["IdEmpresa"]), new SqlParameter("@Articulo", articulo));
                    dtBitacora.Columns.Add("Division", typeof(string));
                    dtBitacora.Columns.Add("Empresa", typeof(string));
                    foreach (DataRow row in dtBitacora.Rows)
                    {
                        row["Division"] = empresa["Division"];
                        row["Empresa"] = empresa["Empresa"];
                    }
                    // Merge appends the rows and adds any columns the target lacks. The first
                    // company's result therefore gives the empty table its columns.
                    this.DT_Result_ConcentradoBitacora.Merge(dtBitacora);
                }
                this.callback.FireEvent(new CLS_BackgroundResponseInfo
                {
                    StepCustom = "LOADONGRID",
                    TableValue = this.DT_Result_ConcentradoBitacora
                });
            }
            catch (Exception ex)
            {
                // A failing query ends the loop. Rows merged for earlier companies stay in the
                // table, and LOADONGRID is not sent.
                this.AddError($"BitacoraConcentrdoXDivisiones:{ex.Message}");
            }
            finally
            {
                // Every path, success or error, ends with exactly one closing pair of messages.
                if (this.HasError)
                    this.StopByError();
                else
                    this.Finish();
            }
        }

        #region Eventos
        private void Callback_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            if (this.LorvavexProcess != null && this.LorvavexProcess.FORM)
            {
                // OnCallback is raised without a null check, so with FORM set a handler has to be
                // attached before the run.
                this.OnCallback(this, e.Response);
            }
        }
        #endregion
    }
}
