// Stand-in for the studio's Noodle behaviour-sync server: login, room 1 offered to every user, room messages relayed to the room's other members.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.Noodle;

namespace GameServer
{
    public static class BehaviorServer
    {
        public static int port;
        static Dictionary<int, List<NetworkStream>> rooms = new Dictionary<int, List<NetworkStream>>();

        public static void Start(int wanted)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, wanted);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Console.WriteLine("behavior sync on 127.0.0.1:" + port);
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
            string name = null;
            try
            {
                byte[] head = new byte[4];
                while (ReadFull(s, head))
                {
                    byte[] body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
                    if (!ReadFull(s, body))
                        break;
                    PurePacket packet = PurePacket.Deserialize(Encoding.UTF8.GetString(body));
                    switch ((PACKET_TYPE)packet.n4PacketID)
                    {
                        case PACKET_TYPE.LOGIN_REQUEST:
                            {
                                Login_Request login = packet.deserialize<Login_Request>();
                                name = login.strUserName;
                                Login_Response res = new Login_Response();
                                res.isLogin = true;
                                res.me = new IUser();
                                res.me.strUserName = name;
                                Send(s, res);
                                CreateRoom_Response room = new CreateRoom_Response();
                                room.room = new RoomInfo();
                                room.room.n4RoomID = 1;
                                Send(s, room);
                                Console.WriteLine("behavior login " + name + " -> room 1 offered");
                            }
                            break;
                        case PACKET_TYPE.JOINROOM_REQUEST:
                            {
                                JoinRoom_Request req = packet.deserialize<JoinRoom_Request>();
                                JoinRoom_Response res = new JoinRoom_Response();
                                lock (rooms)
                                {
                                    if (name == null || !rooms.ContainsKey(req.n4RoomID) && req.n4RoomID != 1)
                                        res.n4ErrorCode = 1;
                                    else
                                    {
                                        if (!rooms.ContainsKey(req.n4RoomID))
                                            rooms[req.n4RoomID] = new List<NetworkStream>();
                                        if (!rooms[req.n4RoomID].Contains(s))
                                            rooms[req.n4RoomID].Add(s);
                                        res.roomInfo = new RoomInfo();
                                        res.roomInfo.n4RoomID = req.n4RoomID;
                                    }
                                }
                                Send(s, res);
                                Console.WriteLine("behavior " + name + " joins room " + req.n4RoomID + " -> error " + res.n4ErrorCode);
                            }
                            break;
                        case PACKET_TYPE.SENDOBJECTROOMMESSAGE_REQUEST:
                            {
                                SendObjectRoomMessage_Request req = packet.deserialize<SendObjectRoomMessage_Request>();
                                SendObjectRoomMessage_Response res = new SendObjectRoomMessage_Response();
                                res.ObjectMessage = req.ObjectMessage;
                                List<NetworkStream> to = new List<NetworkStream>();
                                lock (rooms)
                                    if (rooms.ContainsKey(req.n4RoomID) && rooms[req.n4RoomID].Contains(s))
                                        to.AddRange(rooms[req.n4RoomID]);
                                foreach (NetworkStream other in to)
                                    if (other != s)
                                        try { Send(other, res); } catch (Exception) { }
                            }
                            break;
                        default:
                            Console.WriteLine("behavior: packet " + packet.n4PacketID + " ignored");
                            break;
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (rooms)
                foreach (List<NetworkStream> members in rooms.Values)
                    members.Remove(s);
            client.Close();
        }
    }
}
