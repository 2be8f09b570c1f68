/*
 * Tests the LNB run, which reports to ServerZero over TCP, and the form mode of
 * DownloadLN_LORVAVEX. The first test plays the ServerZero side itself on port 3578. It reads the
 * hello line and sends StartProcess, StopProcess and CloseProcess at once, then a ValuesProcess
 * request every 20 ms. It collects the text field of each reply until the client closes, then
 * checks the run's answer, those replies, the step texts, the zips, the recorded SAT dates and the
 * last mail. The second test runs only the free space check with FORM set and records the callback
 * events it raises.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer.Process;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.EntityObjects.Process;
using LORVAVEX.PROCNASA.BackgroundTask;
using LORVAVEX.PROCNASA.BusinessLayer;
using netDumbster.smtp;
using Xunit;
using Req = LORVAVEX.PROCNASA.BusinessLayer.CLS_ServerZeroClient.eRequestType;

namespace ListasNegras.Tests
{
    public class DownloadLNBTests
    {
        [Fact]
        public void LNB_corre_por_pasos_contestando_a_ServerZero_y_termina_OK()
        {
            string dir = TestEnvironment.Prepare("lnb");
            using (var smtp = SimpleSmtpServer.Start(TestEnvironment.SmtpPort))
            {
                // The listener is started before ExecuteOption so the process finds port 3578 open
                // when it connects.
                var listener = new TcpListener(IPAddress.Loopback, 3578);
                listener.Start();
                var respuestas = Task.Run(() =>
                {
                    var list = new List<string>();
                    using (var client = listener.AcceptTcpClient())
                    {
                        var reader = new StreamReader(client.GetStream());
                        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                        // The first line is the client's hello; its content is not checked here.
                        reader.ReadLine();
                        // The request type also serves as the request id, and all three requests
                        // go out before any ValuesProcess.
                        foreach (var tipo in new[] { Req.StartProcess, Req.StopProcess, Req.CloseProcess })
                            writer.WriteLine(CLS_ServerZeroClient.Join("REQ", tipo, tipo));
                        Task.Run(() =>
                        {
                            // The loop has no exit of its own; it ends when a write throws after
                            // the connection closes, and the catch swallows that.
                            try { for (int n = 0; ; n++) { writer.WriteLine(CLS_ServerZeroClient.Join("REQ", n, Req.ValuesProcess)); Thread.Sleep(20); } }
                            catch { }
                        });
                        // Each reply is split and field 3, its text, is kept; reading ends when
                        // the client closes the connection.
                        string line;
                        while ((line = reader.ReadLine()) != null) list.Add(CLS_ServerZeroClient.Split(line)[3]);
                    }
                    return list;
                });

                var r = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("proceso-lnb", "ServerZero ListasNegras LNB", "");
                // The listener is stopped after the run so the port is free again for later tests.
                listener.Stop();

                Assert.True(r.OK, r.Description);
                Assert.Equal("OK", r.Description);
                // The collecting task ends only when the client disconnects, so this waits up to
                // 10 seconds for that.
                Assert.True(respuestas.Wait(10000));
                Assert.Contains("Proceso iniciado por ServerZero", respuestas.Result);
                Assert.Contains("Proceso cancelado por ServerZero", respuestas.Result);
                Assert.Contains("Cerrado por ServerZero", respuestas.Result);
                // Step replies look like "1: text" or "2.1: text": a dotted number, a colon, a
                // space, then a non-space. Distinct drops the repeats that polling produces, and
                // at least two different steps must have been reported.
                var pasos = respuestas.Result.Where(a => System.Text.RegularExpressions.Regex.IsMatch(a, @"^\d+(\.\d+)*: \S")).Distinct().ToList();
                Assert.True(pasos.Count >= 2, string.Join(" / ", pasos));
                // Exactly one archived zip in Historial and one in CSV.
                Assert.Single(Directory.GetFiles(Path.Combine(dir, "Historial"), "LN-*.zip"));
                Assert.Equal("1 de diciembre de 2026", TestEnvironment.FechaSATRegistrada("69"));
                Assert.Equal("8 de diciembre de 2026", TestEnvironment.FechaSATRegistrada("69B"));
                Assert.Single(Directory.GetFiles(Path.Combine(dir, "CSV"), "LN-*.zip"));
                // Last is used because the run may send more than one mail; the last one must be
                // the success summary.
                Assert.Contains("Importacion Satisfactoria", smtp.ReceivedEmail.Last().MessageParts[0].BodyData);
            }
        }

        [Fact]
        public void Modo_forma_avisa_cada_paso_en_otro_hilo_y_al_final_el_mensaje_o_el_error()
        {
            TestEnvironment.Prepare("forma");
            // The callback thread must differ from the test thread, so the events are raised on
            // another thread.
            var ok = CorrerEnForma(out int hilo);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, hilo);
            // The exact event order for a run that passes the check.
            Assert.Equal(new[] { "SHOWLOADING:Cargando datos de configuracion.", "SHOWLOADING:Verificando espacio en disco", "HIDELOADING:", "SHOWMSSG:Proceso finalizado correctamente" }, ok);

            // The same FreeSpace edit as in the LNC tests makes the check fail, and the server
            // catches its mail.
            TestEnvironment.Prepare("forma-error", s => s.Replace("<FreeSpace>1</FreeSpace>", "<FreeSpace>999999999</FreeSpace>"));
            using (SimpleSmtpServer.Start(TestEnvironment.SmtpPort))
            {
                var error = CorrerEnForma(out hilo);
                // On failure the loading indicator is still hidden, second to last, before the
                // final SHOWERROR carrying the CheckFreeSpace message.
                Assert.Equal("HIDELOADING:", error[error.Count - 2]);
                Assert.StartsWith("SHOWERROR:CheckFreeSpace:Espacio insufuciente se necesita por lo menos 999999999 GB.", error.Last());
            }
        }

        /// <summary>
        /// Runs the free space check with FORM set and records each callback as "StepCustom:text".
        /// SHOWLOADING events record MssgDet and the others record MssgGral. It returns once
        /// SHOWMSSG or SHOWERROR arrives, and hilo receives the thread id of the last callback.
        /// </summary>
        private static List<string> CorrerEnForma(out int hilo)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            var eventos = new List<string>();
            int hiloEventos = 0;
            var fin = new ManualResetEventSlim();
            var proceso = new CLS_LorvavexProcess_Info { PROCESSID = "forma", MODULE = "ListasNegras", NAME = "DescargaListas", FORM = true };
            var descarga = new DownloadLN_LORVAVEX(proceso, "");
            descarga.OnCallback += (sender, e) =>
            {
                hiloEventos = Thread.CurrentThread.ManagedThreadId;
                eventos.Add(e.StepCustom + ":" + (e.StepCustom == "SHOWLOADING" ? e.MssgDet : e.MssgGral));
                if (e.StepCustom == "SHOWMSSG" || e.StepCustom == "SHOWERROR") fin.Set();
            };
            descarga.CheckFreeSpaceLN();
            // strResult is still null right after the call, so the call returns before the work
            // ends and the outcome comes only through the callbacks.
            Assert.Null(descarga.strResult);
            // Waits up to 30 seconds for the final event.
            Assert.True(fin.Wait(30000));
            hilo = hiloEventos;
            return eventos;
        }
    }
}
