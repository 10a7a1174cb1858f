// Stand-in for the studio's Noodle behaviour-sync server: login, room 1 offered to every user, room messages relayed to the room's other members.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Com.Noodle;

namespace GameServer
{
    public static class BehaviorServer
    {
        public static int port;
        static Dictionary<int, List<NetworkStream>> rooms = new Dictionary<int, List<NetworkStream>>();

        public static void Start(int wanted)
        {
            port = NoodleServer.Listen(wanted, Serve, Leave);
            Console.WriteLine("behavior sync on 127.0.0.1:" + port);
        }

        static Action<PurePacket> Serve(NetworkStream s)
        {
            string name = null;
            return packet =>
            {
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
                            NoodleServer.Send(s, res);
                            CreateRoom_Response room = new CreateRoom_Response();
                            room.room = new RoomInfo();
                            room.room.n4RoomID = 1;
                            NoodleServer.Send(s, room);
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
                            NoodleServer.Send(s, res);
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
                                    try { NoodleServer.Send(other, res); } catch (Exception) { }
                        }
                        break;
                    default:
                        Console.WriteLine("behavior: packet " + packet.n4PacketID + " ignored");
                        break;
                }
            };
        }

        static void Leave(NetworkStream s)
        {
            lock (rooms)
                foreach (List<NetworkStream> members in rooms.Values)
                    members.Remove(s);
        }
    }
}
