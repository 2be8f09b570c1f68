/*
 * Runs the verification-log report for chosen companies and checks its output in two modes: form
 * mode, where events come back through OnCallback from a worker thread, and direct mode, where the
 * result table is read after the call. Empresas loads the company rows straight from the test
 * database, Proceso builds the process description with the FORM flag, and RunAsForm drives the
 * report and collects its events until a terminal step arrives.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects.Process;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.DataAccess;
using Xunit;

namespace ListasNegras.Tests
{
    /// <summary>
    /// The BlackListsNET report's job: the consolidated verification log of the selected Minetra Corp
    /// companies (sample rows of 03_Verificacion.sql).
    /// </summary>
    public class VerificationLNBLTests
    {
        private static CLS_LorvavexProcess_Info Proceso(bool form)
        {
            return new CLS_LorvavexProcess_Info { Id = 1, PROCESSID = "9f4085dd-1ccf-4bfe-814b-fc3456cb38AB", MODULE = "ListasNegras", NAME = "Bitacora Empresas x Division.", FORM = form, SERVER0IP = "localhost", SERVER0PORT = 3578 };
        }

        private static DataTable Empresas(params int[] ids)
        {
            // One named parameter per id, so ids 1 and 3 give "IN (@Id0,@Id1)" with the values
            // bound separately.
            SqlParameter[] parametros = ids.Select((id, i) => new SqlParameter("@Id" + i, id)).ToArray();
            return SqlHelper.ExecuteDatatable("SELECT IdEmpresa, Division, Empresa FROM EmpresasMinetraCorp WHERE IdEmpresa IN (" + string.Join(",", parametros.Select(p => p.ParameterName)) + ") ORDER BY IdEmpresa;",
                TestEnvironment.ConnectionString, parametros);
        }

        // Runs the report as the form does (worker thread, events through OnCallback) until HIDELOADING
        // comes after FINISHED or SHOWERROR.
        private static List<CLS_BackgroundResponseInfo> RunAsForm(CLS_Enums_Info.ArticleType articulo, DataTable empresas)
        {
            // Filled from the callback's thread while the test thread waits, hence the lock around
            // each add.
            var eventos = new List<CLS_BackgroundResponseInfo>();
            var fin = new ManualResetEventSlim();
            var bl = new CLS_VerificationLNBL(Proceso(true), "");
            bl.OnCallback += (s, e) =>
            {
                lock (eventos) eventos.Add(e);
                // Finishing needs HIDELOADING after FINISHED, or SHOWERROR; on failure HIDELOADING
                // arrives before any FINISHED and does not end the wait.
                if (e.StepCustom == "SHOWERROR" || (e.StepCustom == "HIDELOADING" && eventos.Any(x => x.StepCustom == "FINISHED"))) fin.Set();
            };
            // Set before starting: manual run, with form, without the ServerZero link.
            bl.SetIsAuto(false);
            bl.SetWithForm(true);
            bl.SetWithServer0(false);
            bl.BitacoraConcentrdoXDivisiones(articulo, empresas);
            // Fails the test if no terminal event arrives within 30 seconds.
            Assert.True(fin.Wait(30000), "the report did not finish");
            return eventos;
        }

        [Fact]
        public void Reporte_como_la_forma_carga_la_bitacora_en_el_grid()
        {
            TestEnvironment.Prepare("verificacion");
            var eventos = RunAsForm(CLS_Enums_Info.ArticleType.Art69, Empresas(1));

            Assert.Equal(new[] { "SHOWLOADING", "LOADONGRID", "FINISHED", "HIDELOADING" }, eventos.Select(e => e.StepCustom));
            // The second event, LOADONGRID, carries the table shown in the grid.
            DataTable dt = eventos[1].TableValue;
            foreach (string campo in new[] { "Usuario", "Accion", "Articulo", "Message", "FechaVerificacion", "Empresa", "TotalVericacion", "CantidadEncontrados",
                "CantidadRFCProveedores", "TotalComprobantesProveedores_GDA", "MontoTotalProveedores_GDA", "TotalComprobantesProveedores_AUD", "MontoTotalProveedores_AUD",
                "CantidadRFCClientes", "TotalComprobantesClientes_GDA", "MontoTotalClientes_GDA", "TotalComprobantesClientes_AUD", "MontoTotalClientes_AUD",
                "TotalComprobantes_GDA", "MontoTotalComprobantes_GDA", "TotalComprobantes_AUD", "MontoTotalComprobantes_AUD", "Division" })
                Assert.True(dt.Columns.Contains(campo), campo);
            Assert.Equal(2, dt.Rows.Count);
            // Exactly one row has this message, and its amount must be this decimal value.
            Assert.Equal(185400.50m, dt.Select("Message = 'Proveedores encontrados en la lista'").Single()["MontoTotalProveedores_GDA"]);
        }

        [Fact]
        public void Varias_empresas_solo_el_articulo_pedido_con_division_y_empresa()
        {
            TestEnvironment.Prepare("verificacion");
            var bl = new CLS_VerificationLNBL(Proceso(false), "");
            // With FORM false the result is read right after the call, so the test relies on the
            // call finishing before it returns.
            bl.BitacoraConcentrdoXDivisiones(CLS_Enums_Info.ArticleType.Art69B, Empresas(1, 3));

            Assert.False(bl.HasError);
            var filas = bl.DT_Result_ConcentradoBitacora.Rows.Cast<DataRow>().ToList();
            Assert.All(filas, r => Assert.Equal("69B", r["Articulo"]));
            // Rows come in company id order, each labelled with its division and company name.
            Assert.Equal(new[] { "Minería|Minetra Metales SA de CV", "Servicios|Minetra Transportes SA de CV" },
                filas.Select(r => r["Division"] + "|" + r["Empresa"]));
        }

        [Fact]
        public void Base_de_datos_inalcanzable_muestra_error()
        {
            // Only the settings file gets port 1; Empresas still uses
            // TestEnvironment.ConnectionString, so the company rows load while the report's own
            // database calls fail.
            TestEnvironment.Prepare("verificacion-error", s => s.Replace("Port=3307", "Port=1"));
            var eventos = RunAsForm(CLS_Enums_Info.ArticleType.Art69, Empresas(1));

            Assert.Equal(new[] { "SHOWLOADING", "HIDELOADING", "SHOWERROR" }, eventos.Select(e => e.StepCustom));
            // The error event's message starts with the report method's name.
            Assert.StartsWith("BitacoraConcentrdoXDivisiones:", eventos[2].MssgGral);
        }
    }
}
