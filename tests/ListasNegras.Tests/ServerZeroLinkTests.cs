/*
 * Checks that running the ServerZero option sends a greeting line to a listener on local port
 * 3578, and that with nothing listening the same option returns a failed response instead of
 * throwing.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LORVAVEX.PROCNASA.BusinessLayer;
using Xunit;

namespace ListasNegras.Tests
{
    public class ServerZeroLinkTests
    {
        [Fact]
        public void Con_id_se_conecta_a_ServerZero_y_sin_ServerZero_lo_informa()
        {
            TestEnvironment.Prepare("s0");
            // The listener must be up before the option runs; the task accepts one client and
            // splits its first line.
            var listener = new TcpListener(IPAddress.Loopback, 3578);
            listener.Start();
            var hello = Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                    return CLS_ServerZeroClient.Split(new StreamReader(client.GetStream()).ReadLine());
            });
            new CLS_Execute().ExecuteOption("proceso-prueba", "ServerZero ListasNegras LNC", "");
            Assert.True(hello.Wait(5000));
            // Stopping it here makes the second run find no server.
            listener.Stop();
            Assert.Equal(new[] { "HELLO", "proceso-prueba", "ListasNegras", "DescargaListas" }, hello.Result.Take(4));

            var sinServidor = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("proceso-prueba", "ServerZero ListasNegras LNC", "");
            Assert.False(sinServidor.OK);
            Assert.Contains("No se pudo conectar con ServerZero", sinServidor.Description);
        }
    }
}
