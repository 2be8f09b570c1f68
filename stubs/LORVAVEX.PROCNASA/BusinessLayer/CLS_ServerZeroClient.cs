// Stand-in for PROCNASA's ServerZero client: a TCP client speaking one line per message, fields
// separated by '|' and URI-escaped. On connect it sends "HELLO|Id|Module|Name|Description"; the
// server sends "REQ|id|type" and each answer goes back as "RESP|id|OK|Description|Data|ResponseDate".
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LORVAVEX.PROCNASA.BusinessLayer
{
    public class CLS_ServerZeroClient
    {
        public enum eRequestType { ValuesProcess, StartProcess, StopProcess, CloseProcess }

        public class Client_Info
        {
            public string Id { get; set; }
            public string Module { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
        }

        public class ConnectionStatus
        {
            public bool IsConnected { get; set; }
            public string Message { get; set; }
        }

        public class Request
        {
            public string Id { get; set; }
            public eRequestType ResquestType { get; set; }
        }

        public class Response
        {
            public Response() { }
            public Response(string id) { Id = id; }
            public string Id { get; set; }
            public bool OK { get; set; }
            public string Description { get; set; }
            public string Data { get; set; }
            public DateTime ResponseDate { get; set; }
        }

        public delegate void ServerConnectionHandler(ConnectionStatus e);
        public delegate void ServerZeroRequestHandler(CLS_ServerZeroClient sender, Request e);

        public event ServerConnectionHandler OnServerZeroConnection;
        public event ServerZeroRequestHandler OnResquest;

        public Client_Info Info { get; private set; }
        private TcpClient tcp;
        private StreamWriter writer;
        private readonly object sync = new object();

        public CLS_ServerZeroClient(Client_Info info)
        {
            Info = info;
        }

        public static string Join(params object[] fields)
        {
            return string.Join("|", fields.Select(f => Uri.EscapeDataString(Convert.ToString(f) ?? "")));
        }

        public static string[] Split(string line)
        {
            return line.Split('|').Select(Uri.UnescapeDataString).ToArray();
        }

        public void Connect(string ip, int port, int timeout)
        {
            try
            {
                tcp = new TcpClient();
                if (!tcp.ConnectAsync(ip, port).Wait(timeout) || !tcp.Connected)
                    throw new TimeoutException("ServerZero no responde en " + ip + ":" + port);
                var stream = tcp.GetStream();
                writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                Send(Join("HELLO", Info.Id, Info.Module, Info.Name, Info.Description));
                var reader = new StreamReader(stream, Encoding.UTF8);
                new Thread(() => ReadRequests(reader)) { IsBackground = true }.Start();
                OnServerZeroConnection?.Invoke(new ConnectionStatus { IsConnected = true });
            }
            catch (Exception ex)
            {
                tcp?.Close();
                tcp = null;
                OnServerZeroConnection?.Invoke(new ConnectionStatus { IsConnected = false, Message = ex.Message });
            }
        }

        private void ReadRequests(StreamReader reader)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] f = Split(line);
                    if (f[0] == "REQ" && f.Length >= 3)
                        OnResquest?.Invoke(this, new Request { Id = f[1], ResquestType = (eRequestType)Enum.Parse(typeof(eRequestType), f[2]) });
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
        }

        public void SendResponse(Response response)
        {
            Send(Join("RESP", response.Id, response.OK, response.Description, response.Data, response.ResponseDate.ToString("o")));
        }

        private void Send(string line)
        {
            lock (sync)
            {
                if (writer != null) writer.WriteLine(line);
            }
        }

        public void Disconnect()
        {
            lock (sync)
            {
                writer = null;
                tcp?.Close();
                tcp = null;
            }
        }
    }
}
