// Stand-in for ServerZero, LORVAVEX's process scheduler, and host of the ListasNegras plug-in.
// Usage: ServerZero.exe [OPTION [PROCESSID]]
// Listens on localhost:3578 (the port the plug-in's process info names), calls
// CLS_Execute.ExecuteOption with the option as the third word of args, accepts the plug-in's
// connection, asks StartProcess once and ValuesProcess every 10 ms while the run goes on, prints
// each answer that differs from the one before, and finally the returned Response.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LORVAVEX.PROCNASA.BusinessLayer;

public static class Program
{
    public const int Port = 3578;

    public static int Main(string[] args)
    {
        string option = args.Length > 0 ? args[0] : "";
        string id = args.Length > 1 ? args[1] : Guid.NewGuid().ToString();
        var listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        new Thread(() => Accept(listener)) { IsBackground = true }.Start();
        Console.WriteLine("ServerZero escuchando en localhost:{0}; ejecutando ListasNegras {1}", Port, option);

        var response = (CLS_ServerZeroClient.Response)new CLS_Execute().ExecuteOption(id, ("ServerZero ListasNegras " + option).Trim(), AppDomain.CurrentDomain.BaseDirectory);
        listener.Stop();
        Console.WriteLine("Response OK={0}", response.OK);
        Console.WriteLine("Response Description={0}", response.Description);
        Console.WriteLine("Response Data={0}", response.Data);
        return response.OK ? 0 : 1;
    }

    private static void Accept(TcpListener listener)
    {
        try
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }
        catch (SocketException) { }
        catch (ObjectDisposedException) { }
    }

    private static void Serve(TcpClient client)
    {
        try
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.UTF8);
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
            string[] hello = CLS_ServerZeroClient.Split(reader.ReadLine() ?? "");
            if (hello.Length < 5 || hello[0] != "HELLO") return;
            Console.WriteLine("Cliente conectado: Id={0} Module={1} Name={2}", hello[1], hello[2], hello[3]);

            new Thread(() =>
            {
                try
                {
                    writer.WriteLine(CLS_ServerZeroClient.Join("REQ", 0, CLS_ServerZeroClient.eRequestType.StartProcess));
                    for (int n = 1; client.Connected; n++)
                    {
                        Thread.Sleep(10);
                        writer.WriteLine(CLS_ServerZeroClient.Join("REQ", n, CLS_ServerZeroClient.eRequestType.ValuesProcess));
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();

            string line, anterior = null;
            while ((line = reader.ReadLine()) != null)
            {
                string[] f = CLS_ServerZeroClient.Split(line);
                if (f[0] == "RESP" && f.Length >= 4 && f[3] != anterior)
                    Console.WriteLine("Respuesta {0}: OK={1} {2}", f[1], f[2], anterior = f[3]);
            }
            Console.WriteLine("Cliente desconectado: Id={0}", hello[1]);
        }
        catch (IOException) { }
        finally { client.Close(); }
    }
}
