/*
 * Shows a grid of log summaries for the chosen article type, built from the companies the user
 * picks. On load, the form creates the loading splash and a CLS_VerificationLNBL set up with
 * process info from GetProcess, subscribes to its callback, and then opens the company dialog.
 * Each time the dialog is opened, whether on load or from the refresh button, the query starts
 * again. Results and progress come back through CallBack_GralCallBack as named steps, which drive
 * the splash and fill the grid. The grid groups and sorts rows by Division, then Empresa.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using LORVAVEX.MINETRA.WinForms;
using System.Data;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects.Process;
using LORVAVEX.PROCNASA.Controls;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects;
using System.Threading;
using LORVAVEX.MINETRA.WinForms.Common.Classes;

namespace BlackListsNET.Forms.Reportes
{
    public partial class BlacklistLogReportForm : eBookGeneralRibbonForm
    {
        #region Atributos
        /// <summary>
        /// Created in the Load handler. AbrirAyuda, and so the refresh button, depend on it being
        /// set by then.
        /// </summary>
        CLS_VerificationLNBL ConsultarBAL;
        CTRL_LoadingSplash splash;
        /// <summary>
        /// Holds the company table from the most recent dialog, whether or not the user confirmed
        /// it.
        /// </summary>
        private DataTable DtEmpresa;
        /// <summary>
        /// Must be set before the form loads, because both GetProcess and the query read it when
        /// Load runs.
        /// </summary>
        public CLS_Enums_Info.ArticleType CurrentArticle { get; set; }
        #endregion
        #region Constructor
        public BlacklistLogReportForm()
        {
            InitializeComponent();
        }
        #endregion
        #region Metodos
        /// <summary>
        /// The description depends on the article type. Art69 gives "Bitacora Articulo 69
        /// Concentrado", and any other value gives the "69B" form. ISAUTO, SERVER0 and FORM match
        /// the flags that AbrirAyuda sets on the business object.
        /// </summary>
        private CLS_LorvavexProcess_Info GetProcess()
        {
            return new CLS_LorvavexProcess_Info
            {
                Id = 1,
                PROCESSID = "9f4085dd-1ccf-4bfe-814b-fc3456cb38AB",
                MODULE = "ListasNegras",
                NAME = "Bitacora Empresas x Division.",
                DESCRIPTION = "Bitacora Articulo " + (CurrentArticle == CLS_Enums_Info.ArticleType.Art69 ? "69" : "69B") + " Concentrado",
                ISAUTO = false,
                SERVER0 = false,
                FORM = true,
                SERVER0IP = "localhost",
                SERVER0PORT = 3578
            };
        }
        private void AbrirAyuda()
        {
            CompanySelectionDialog dialogoEmpresas = new CompanySelectionDialog();
            dialogoEmpresas.ShowDialog();
            // The table is read before the dialog result is checked, so it is replaced even when
            // the user cancels.
            DtEmpresa = dialogoEmpresas.dtConcentrado;
            if (dialogoEmpresas.Seleccionar)
            {
                if (DtEmpresa.Rows.Count > 0)
                {
                    // The old binding is cleared and a fresh result table is created, so rows from
                    // an earlier run are not shown while the new one loads.
                    gridControlBitacora.DataSource = null;
                    ConsultarBAL.DT_Result_ConcentradoBitacora = new DataTable();
                    ConsultarBAL.SetIsAuto(false);
                    ConsultarBAL.SetWithForm(true);
                    ConsultarBAL.SetWithServer0(false);
                    // Results arrive later through the callback steps, not as a return value.
                    ConsultarBAL.BitacoraConcentrdoXDivisiones(CurrentArticle, DtEmpresa);
                }
                else
                {
                    MessageBox.Show("No hay proyecto configurados en Minetra Corp.", "Generar", MessageBoxButtons.OK);
                }
            }
            else
            {
                MessageBox.Show("Proceso Cancelado", "Generar", MessageBoxButtons.OK);
            }
            dialogoEmpresas.Dispose();
        }
        #endregion
        private void BlacklistLogReportForm_Load(object sender, EventArgs e)
        {
            FormNameBarStaticItem.Caption = this.Name;
            // The splash and business object must exist before AbrirAyuda, because the query it
            // starts reports back through this handler.
            splash = new CTRL_LoadingSplash(this);
            var prc = GetProcess();
            ConsultarBAL = new CLS_VerificationLNBL(prc, "");
            ConsultarBAL.OnCallback += new CLS_VerificationLNBL.Callback(CallBack_GralCallBack);
            AbrirAyuda();


        }
        void CallBack_GralCallBack(object sender, CLS_BackgroundResponseInfo e)
        {
            try
            {
                // Step names are matched exactly. An unrecognised step does nothing.
                switch (e.StepCustom)
                {
                    case "SHOWLOADING":
                        // Stays false from SHOWLOADING until HIDELOADING.
                        bEnableEvents = false;
                        splash.Show(e.MssgGral, e.MssgDet);
                        break;
                    case "LOADONGRID":
                        gridControlBitacora.DataSource = e.TableValue;
                        gridControlBitacora.RefreshDataSource();
                        gridViewBitacora.BestFitColumns();
                        // Opens the Division and Empresa groups that the view is set up with, so
                        // the detail rows are visible.
                        gridViewBitacora.ExpandAllGroups();
                        break;
                    case "FINISHED":
                        splash.SetProgressValue(100);
                        splash.Refresh();
                        // Keeps the full progress bar on screen for one second before the
                        // completion message.
                        Thread.Sleep(1000);
                        MessageBox.Show("Proceso finalizado.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "HIDELOADING":
                        bEnableEvents = true;
                        splash.Hide();
                        break;
                    case "SHOWMSSG":
                        MessageBox.Show(e.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                    case "SHOWERROR":
                        MessageBox.Show(e.MssgGral, "Información", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }
            catch (Exception ej)
            {
                MessageBox.Show(ej.Message, "Información", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void barButtonItemExportar_ItemClick(object sender, ItemClickEventArgs e)
        {
            // With no rows, the export is not started and a notice is shown instead.
            if (gridViewBitacora.RowCount > 0)
                CLS_Excel.ExportAndOpenExcelFile(gridControlBitacora);
            else
                MessageBox.Show("No hay registros a exportar", "Exportar", MessageBoxButtons.OK);
        }

        private void barButtonItemActualizar_ItemClick(object sender, ItemClickEventArgs e)
        {
            AbrirAyuda();
        }
    }
}
