// Stand-in for the studio's Noodle chat server: login and server notices over the Noodle stand-in's socket frames.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text.Json;
using Com.Noodle;

namespace GameServer
{
    public static class ChatServer
    {
        public static int port;
        static List<NetworkStream> logged_in = new List<NetworkStream>();

        public static void Start(int wanted)
        {
            port = NoodleServer.Listen(wanted, s => packet => Serve(s, packet), Leave);
        }

        static void Serve(NetworkStream s, PurePacket packet)
        {
            if (packet.n4PacketID != (int)PACKET_TYPE.LOGIN_REQUEST)
            {
                Console.WriteLine("chat: packet " + packet.n4PacketID + " ignored");
                return;
            }
            Login_Request login = packet.deserialize<Login_Request>();
            Login_Response res = new Login_Response();
            res.isLogin = Check(login);
            res.n4ErrorCode = res.isLogin ? (int)DefineError.Error.NONE : (int)DefineError.Error.ID_PASS_ERROR;
            res.me = new IUser();
            res.me.strUserName = login.strUserName;
            NoodleServer.Send(s, res);
            Console.WriteLine("chat Login_Request " + login.strUserName + " -> Login_Response isLogin=" + res.isLogin);
            lock (logged_in)
                if (res.isLogin && !logged_in.Contains(s))
                    logged_in.Add(s);
        }

        static void Leave(NetworkStream s)
        {
            lock (logged_in)
                logged_in.Remove(s);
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
                    NoodleServer.Send(s, msg);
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
