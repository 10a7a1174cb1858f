// Stand-in for the studio's Noodle chat server: login and server notices over the Noodle stand-in's socket frames.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Com.Noodle;

namespace GameServer
{
    public static class ChatServer
    {
        public static int port;
        static List<NetworkStream> logged_in = new List<NetworkStream>();

        public static void Start(int wanted)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, wanted);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static bool ReadFull(NetworkStream s, byte[] buf)
        {
            for (int got = 0, n; got < buf.Length; got += n)
                if ((n = s.Read(buf, got, buf.Length - got)) <= 0)
                    return false;
            return true;
        }

        // Frames: a 4-byte big-endian length, then the UTF-8 PurePacket JSON.
        static void Send(NetworkStream s, object packet)
        {
            byte[] body = Encoding.UTF8.GetBytes(PurePacket.Create(packet).Serialize());
            byte[] frame = new byte[body.Length + 4];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            lock (s)
                s.Write(frame, 0, frame.Length);
        }

        static void Serve(TcpClient client)
        {
            NetworkStream s = client.GetStream();
            try
            {
                byte[] head = new byte[4];
                while (ReadFull(s, head))
                {
                    byte[] body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
                    if (!ReadFull(s, body))
                        break;
                    PurePacket packet = PurePacket.Deserialize(Encoding.UTF8.GetString(body));
                    if (packet.n4PacketID != (int)PACKET_TYPE.LOGIN_REQUEST)
                    {
                        Console.WriteLine("chat: packet " + packet.n4PacketID + " ignored");
                        continue;
                    }
                    Login_Request login = packet.deserialize<Login_Request>();
                    Login_Response res = new Login_Response();
                    res.isLogin = Check(login);
                    res.n4ErrorCode = res.isLogin ? (int)DefineError.Error.NONE : (int)DefineError.Error.ID_PASS_ERROR;
                    res.me = new IUser();
                    res.me.strUserName = login.strUserName;
                    Send(s, res);
                    Console.WriteLine("chat Login_Request " + login.strUserName + " -> Login_Response isLogin=" + res.isLogin);
                    lock (logged_in)
                        if (res.isLogin && !logged_in.Contains(s))
                            logged_in.Add(s);
                }
            }
            catch (Exception)
            {
            }
            lock (logged_in)
                logged_in.Remove(s);
            client.Close();
        }

        // Logged in when user_sn/character_sn of the serialized GameUserData belong to a user with a session.
        static bool Check(Login_Request login)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(login.strSerialized))
                {
                    long user_sn = doc.RootElement.GetProperty("user_sn").GetInt64();
                    long character_sn = doc.RootElement.GetProperty("character_sn").GetInt64();
                    Store store = Program.store;
                    lock (store.sync)
                    {
                        User u;
                        return store.users.TryGetValue(user_sn, out u) && u.character_sn == character_sn && store.IsOnline(user_sn);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int Broadcast(string text)
        {
            SendZoneMessage_Response msg = new SendZoneMessage_Response();
            msg.sender = new IUser();
            msg.sender.strUserName = "SERVER";
            msg.strMessage = text;
            List<NetworkStream> to;
            lock (logged_in)
                to = new List<NetworkStream>(logged_in);
            int sent = 0;
            foreach (NetworkStream s in to)
            {
                try
                {
                    Send(s, msg);
                    sent++;
                }
                catch (Exception)
                {
                }
            }
            Console.WriteLine("chat notice \"" + text + "\" -> " + sent + " client(s)");
            return sent;
        }
    }
}
