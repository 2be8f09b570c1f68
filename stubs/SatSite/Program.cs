// Stand-in for the outside servers the product talks to: the SAT website (the files under <wwwRoot>, served with
// charset=utf-8), LORVAVEX's validation web service (/ValidacionWebService.asmx) and the SMTP server (netDumbster).
// Usage: SatSite.exe <wwwRoot> <httpPort> <smtpPort> <mailDir> <connectionString>
using System;
using System.IO;
using System.Net;
using System.Threading;
using netDumbster.smtp;

namespace LORVAVEX.SatSite
{
    class Program
    {
        static string WwwRoot;
        static string ConnectionString;
        static SimpleSmtpServer ServidorSmtp;
        static int NumCorreo;

        static void Main(string[] args)
        {
            if (args.Length != 5)
            {
                Console.Error.WriteLine("SatSite.exe <wwwRoot> <httpPort> <smtpPort> <mailDir> <connectionString>");
                Environment.Exit(2);
            }
            WwwRoot = Path.GetFullPath(args[0]);
            ConnectionString = args[4];

            #region SMTP
            string mailDir = Path.GetFullPath(args[3]);
            Directory.CreateDirectory(mailDir);
            NumCorreo = Directory.GetFiles(mailDir, "*.eml").Length;
            ServidorSmtp = SimpleSmtpServer.Start(int.Parse(args[2]));
            ServidorSmtp.MessageReceived += (sender, e) =>
            {
                int n = Interlocked.Increment(ref NumCorreo);
                File.WriteAllText(Path.Combine(mailDir, n + ".eml"), e.Message.Data);
                Console.WriteLine("Correo " + n + ".eml: " + e.Message.Subject);
            };
            #endregion

            #region HTTP
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[1] + "/");
            listener.Start();
            Console.WriteLine("SatSite: http://127.0.0.1:" + args[1] + "/ (" + WwwRoot + "), SMTP " + args[2] + " -> " + mailDir);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Atender(ctx));
            }
            #endregion
        }

        static void Atender(HttpListenerContext ctx)
        {
            try
            {
                string ruta = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
                if (ruta.Equals("/ValidacionWebService.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    CLS_ValidacionWebService.Atender(ctx, ConnectionString);
                    return;
                }
                string archivo = Path.Combine(WwwRoot, ruta.TrimStart('/'));
                if (!File.Exists(archivo))
                {
                    ctx.Response.StatusCode = 404;
                    return;
                }
                byte[] contenido = File.ReadAllBytes(archivo);
                ctx.Response.ContentType = TipoContenido(Path.GetExtension(archivo).ToLowerInvariant());
                ctx.Response.ContentLength64 = contenido.Length;
                ctx.Response.OutputStream.Write(contenido, 0, contenido.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        static string TipoContenido(string extension)
        {
            switch (extension)
            {
                case ".html":
                case ".htm": return "text/html; charset=utf-8";
                case ".csv": return "text/csv; charset=utf-8";
                case ".xml": return "text/xml; charset=utf-8";
                case ".zip": return "application/zip";
                default: return "application/octet-stream";
            }
        }
    }
}
