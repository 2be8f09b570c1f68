/*
 * Runs the LNC option (free disk space check) through CLS_Execute.ExecuteOption and loads settings
 * through CLS_ListanegraBAL.GetSettingLN. Each test first calls TestEnvironment.Prepare with its
 * own name, and sometimes with a function that edits the settings XML text, so the code under test
 * reads a settings file set up for that test alone. The LNC tests compare BitacoraLN row counts
 * from before and after the run to show a log row was written. The failing case starts a
 * netDumbster server on TestEnvironment.SmtpPort to catch the notice mail.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using LORVAVEX.MINETRA.Satelites.ListasNegras.Core.BusinessLayer;
using LORVAVEX.PROCNASA.BusinessLayer;
using LORVAVEX.PROCNASA.DataAccess;
using netDumbster.smtp;
using Xunit;

namespace ListasNegras.Tests
{
    /// <summary>LNC (free disk space check) and the settings it loads. Needs `bash stubs/services.sh start`.</summary>
    public class CheckFreeSpaceTests
    {
        [Fact]
        public void LNC_con_espacio_suficiente_responde_OK()
        {
            TestEnvironment.Prepare("lnc-ok");
            // The count is taken before the run so the check only needs the table to grow, and
            // rows left by earlier tests do not matter.
            long antes = TestEnvironment.Contar("SELECT COUNT(*) FROM BitacoraLN");

            // The option is the third word of the command string; the process id and base
            // directory are left empty.
            var respuesta = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras LNC", "");

            // Passing Description as the message shows the error text in the test output when the
            // check fails.
            Assert.True(respuesta.OK, respuesta.Description);
            Assert.Equal("OK", respuesta.Description);
            Assert.True(TestEnvironment.Contar("SELECT COUNT(*) FROM BitacoraLN") > antes);
        }

        [Fact]
        public void LNC_sin_espacio_suficiente_avisa_por_correo_y_responde_error()
        {
            // Raising the required FreeSpace from 1 to 999999999, a value the message below
            // reports in GB, makes the check fail on the test machine.
            TestEnvironment.Prepare("lnc-sin-espacio", s => s.Replace("<FreeSpace>1</FreeSpace>", "<FreeSpace>999999999</FreeSpace>"));
            long antes = TestEnvironment.Contar("SELECT COUNT(*) FROM BitacoraLN");
            // The server only lives inside this block, so the second run below has no mail server
            // to reach.
            using (var smtp = SimpleSmtpServer.Start(TestEnvironment.SmtpPort))
            {
                var respuesta = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras LNC", "");

                Assert.False(respuesta.OK);
                Assert.Contains("Espacio insufuciente se necesita por lo menos 999999999 GB.", respuesta.Description);
                // The mail can arrive after ExecuteOption returns, so this polls up to 50 times at
                // 100 ms (about 5 seconds) before asserting that exactly one message arrived.
                for (int i = 0; i < 50 && smtp.ReceivedEmailCount == 0; i++) Thread.Sleep(100);
                var correo = Assert.Single(smtp.ReceivedEmail);
                Assert.Contains("Verificacion de espacio en disco duro", correo.Subject);
                Assert.Equal("admin@lorvavex.local", correo.ToAddresses[0].ToString());
                Assert.Contains("Espacio insufuciente", correo.MessageParts[0].BodyData);
            }
            Assert.True(TestEnvironment.Contar("SELECT COUNT(*) FROM BitacoraLN") > antes);

            // With no mail server the answer still carries both errors.
            var sinCorreo = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption("", "ServerZero ListasNegras LNC", "");
            Assert.False(sinCorreo.OK);
            Assert.Contains("Espacio insufuciente", sinCorreo.Description);
            Assert.Contains("EmailResultCheckFreeSpace:", sinCorreo.Description);
        }

        [Fact]
        public void GetSettingLN_sin_una_seccion_indica_cual_falta()
        {
            // The pattern is greedy, so it removes everything from the first <EspacioDisco> to the
            // last </EspacioDisco>, tags included.
            TestEnvironment.Prepare("settings-sin-seccion", s => Regex.Replace(s, @"<EspacioDisco>[\s\S]*</EspacioDisco>", ""));

            // Assert.Throws matches the exact type, so GetSettingLN must throw a plain Exception
            // and not a subclass.
            var error = Assert.Throws<Exception>(() => new CLS_ListanegraBAL().GetSettingLN());

            Assert.Equal("No se encuentra la seccion \"EspacioDisco\" o no contienen valores.", error.Message);
        }

        [Fact]
        public void GetSettingLN_cifra_el_archivo_en_claro_y_lo_sigue_leyendo()
        {
            // Prepare returns the directory where it wrote the settings file for this test.
            string dir = TestEnvironment.Prepare("settings-cifrado");
            string archivo = Path.Combine(dir, "ConfigListasNegrasLORVAVEX.xml");

            // The first load finds the file in plain text and leaves it encrypted on disk. The
            // text is read back right after this call.
            new CLS_ListanegraBAL().GetSettingLN();
            string cifrado = File.ReadAllText(archivo);
            // A second instance loads the now encrypted file, so the asserts on bal show that the
            // encrypted form still gives the connection string and admin address.
            var bal = new CLS_ListanegraBAL();
            bal.GetSettingLN();

            Assert.DoesNotContain("<ConfigListasNegras>", cifrado);
            Assert.True(Funciones.IsBase64String(cifrado));
            Assert.Equal(TestEnvironment.ConnectionString, bal.ConnectionString);
            Assert.Equal("admin@lorvavex.local", bal.ConfigListaNegraInfo.AdminEmail);
        }
    }
}
