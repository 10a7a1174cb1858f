// Stand-in for the game's web server and chat server: one console program on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using BMNet;

namespace GameServer
{
    public static class Program
    {
        public static Store store = new Store();
        static Dictionary<int, Type> requests = new Dictionary<int, Type>();

        // Args (or env): --port N (GAMESERVER_PORT, 80), --chat-port N (GAMESERVER_CHAT_PORT, 7777),
        // --data DIR (GAMESERVER_DATA, 003_Assets/Resources found upward), --min-version V (GAMESERVER_MIN_VERSION, 0).
        public static void Main(string[] args)
        {
            int port = int.Parse(Arg(args, "--port", "GAMESERVER_PORT", "80"));
            int chat_port = int.Parse(Arg(args, "--chat-port", "GAMESERVER_CHAT_PORT", "7777"));
            Tables.Root = Arg(args, "--data", "GAMESERVER_DATA", null) ?? Tables.FindRoot();
            Api.min_version = Arg(args, "--min-version", "GAMESERVER_MIN_VERSION", "0");
            foreach (Type t in typeof(Req_Login).Assembly.GetTypes())
                if (t.Name.StartsWith("Req_") && typeof(Api).GetMethod(t.Name, new[] { t }) != null)
                    requests[PurePacket.Create<object>(Activator.CreateInstance(t)).pid] = t;

            ChatServer.Start(chat_port);
            BehaviorServer.Start(int.Parse(Arg(args, "--behavior-port", "GAMESERVER_BEHAVIOR_PORT", "7776")));
            Api.chat_port = ChatServer.port;
            TcpListener http = new TcpListener(IPAddress.Loopback, port);
            http.Start();
            Console.WriteLine("game server on http://127.0.0.1:" + ((IPEndPoint)http.LocalEndpoint).Port + "/game/proxy, chat on 127.0.0.1:" + ChatServer.port + ", data " + Tables.Root + ", min version " + Api.min_version);
            new Thread(() => Accept(http)) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.StartsWith("notice "))
                    ChatServer.Broadcast(line.Substring(7));
                else if (line == "quit")
                    return;
                else if (line.Length > 0)
                    Console.WriteLine("commands: notice TEXT, quit");
            }
            Thread.Sleep(Timeout.Infinite);
        }

        static string Arg(string[] args, string name, string env, string def)
        {
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == name)
                    return args[i + 1];
            return Environment.GetEnvironmentVariable(env) ?? def;
        }

        static void Accept(TcpListener http)
        {
            while (true)
            {
                TcpClient client = http.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static string ReadLine(Stream s)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n')
                bytes.Add((byte)b);
            if (b < 0 && bytes.Count == 0)
                return null;
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }

        // One request a connection: request line, headers, Content-Length body.
        static void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream s = client.GetStream();
                    string first = ReadLine(s);
                    if (first == null)
                        return;
                    string[] parts = first.Split(' ');
                    Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string h;
                    while (!string.IsNullOrEmpty(h = ReadLine(s)))
                    {
                        int colon = h.IndexOf(':');
                        if (colon > 0)
                            headers[h.Substring(0, colon).Trim()] = h.Substring(colon + 1).Trim();
                    }
                    string value;
                    if (headers.TryGetValue("Expect", out value) && value.ToLower() == "100-continue")
                        s.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    int length = headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0;
                    byte[] body = new byte[length];
                    for (int got = 0, n; got < length && (n = s.Read(body, got, length - got)) > 0; got += n) { }
                    string text = Encoding.UTF8.GetString(body);
                    string path = parts.Length > 1 ? parts[1].Split('?')[0] : "/";
                    string cookie = null, set_cookie = null, answer;
                    int status = 200;
                    if (headers.TryGetValue("Cookie", out value))
                        foreach (string c in value.Split(';'))
                            if (c.Trim().StartsWith("BMSESSION="))
                                cookie = c.Trim().Substring(10);
                    if (parts[0] == "POST" && path == "/game/proxy")
                        answer = Handle(Field(text, "payload"), cookie, out set_cookie);
                    else if (parts[0] == "POST" && path == "/admin/notice")
                        answer = "notice sent to " + ChatServer.Broadcast(Field(text, "text")) + " client(s)\n";
                    else
                    {
                        status = 404;
                        answer = "not found\n";
                    }
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    StringBuilder head = new StringBuilder();
                    head.Append("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n");
                    head.Append("Content-Type: " + (path == "/game/proxy" ? "application/json" : "text/plain") + "; charset=utf-8\r\n");
                    head.Append("Content-Length: " + data.Length + "\r\nConnection: close\r\n");
                    if (set_cookie != null)
                        head.Append("Set-Cookie: BMSESSION=" + set_cookie + "; Path=/\r\n");
                    head.Append("\r\n");
                    s.Write(Encoding.ASCII.GetBytes(head.ToString()));
                    s.Write(data);
                }
                catch (Exception e)
                {
                    Console.WriteLine("http: " + e.Message);
                }
            }
        }

        // A form field of an url-encoded body; a body that is no form is the value itself.
        static string Field(string body, string name)
        {
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
                    return WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return body;
        }

        public static string Handle(string payload, string cookie, out string set_cookie)
        {
            set_cookie = null;
            PurePacket packet;
            try
            {
                packet = PurePacket.Deserialize(payload);
            }
            catch (Exception e)
            {
                Console.WriteLine("bad payload: " + e.Message);
                packet = null;
            }
            Type req_type;
            if (packet == null || !requests.TryGetValue(packet.pid, out req_type))
            {
                Console.WriteLine("pid " + (packet == null ? "?" : packet.pid.ToString()) + " -> error_code=" + (int)SERVER_ERROR.INVALID_REQUEST);
                ResponseBase bad = new ResponseBase();
                bad.error_code = (int)SERVER_ERROR.INVALID_REQUEST;
                return "{\"pid\":" + (packet == null ? 0 : packet.pid + 1) + ",\"packet\":" + Com.Noodle.Util.Serialize<object>(bad) + "}";
            }
            Type res_type = req_type.Assembly.GetType("BMNet.Res_" + req_type.Name.Substring(4));
            ResponseBase res;
            Api api = new Api();
            api.s = store;
            api.session = cookie;
            lock (store.sync)
            {
                try
                {
                    object req = typeof(PurePacket).GetMethod("GetPacket").MakeGenericMethod(req_type).Invoke(packet, null);
                    res = (ResponseBase)typeof(Api).GetMethod(req_type.Name, new[] { req_type }).Invoke(api, new[] { req });
                }
                catch (TargetInvocationException e)
                {
                    Fail fail = e.InnerException as Fail;
                    if (fail == null)
                        Console.WriteLine(req_type.Name + ": " + e.InnerException);
                    res = (ResponseBase)Activator.CreateInstance(res_type);
                    res.error_code = (int)(fail != null ? fail.code : SERVER_ERROR.SYSTEM_ERROR);
                }
            }
            set_cookie = api.set_cookie;
            Console.WriteLine(req_type.Name + " -> " + res_type.Name + " error_code=" + res.error_code + (res.error_code != 0 ? " (" + (SERVER_ERROR)res.error_code + ")" : string.Empty));
            return PurePacket.Create<object>(res).Serialize();
        }
    }
}
