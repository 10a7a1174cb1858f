using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.Noodle;
using Com.Noodle.Client;
using Xunit;

namespace Tests.Packets
{
    public class NoodleClientTests
    {
        static void Pump(NoodleClient nc, Func<bool> done)
        {
            for (int i = 0; i < 500 && !done(); i++)
            {
                nc.FiexedUpdate();
                Thread.Sleep(10);
            }
        }

        static void WriteFrame(NetworkStream s, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            s.Write(new byte[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length }, 0, 4);
            s.Write(body, 0, body.Length);
        }

        static string ReadFrame(NetworkStream s)
        {
            byte[] head = new byte[4];
            s.ReadExactly(head, 0, 4);
            byte[] body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
            s.ReadExactly(body, 0, body.Length);
            return Encoding.UTF8.GetString(body);
        }

        [Fact]
        public void LoginRoundTripOverLoopback()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;

            NoodleClient nc = new NoodleClient("127.0.0.1", port, false);
            bool connected = false, disconnected = false;
            Login_Response login = null;
            nc.EventConnect = new eventConnect((o, e) => {
                connected = true;
                nc.SendPacket(new Login_Request { strUserName = "Hero", strPassword = "", strSerialized = Com.Noodle.Util.Serialize(new MyPacket.GameUserData { user_sn = 3, character_sn = 4 }) });
            });
            nc.EventSystemPacketReceived = new eventSystemPacketReceived((o, p) => {
                if ((PACKET_TYPE)p.n4PacketID == PACKET_TYPE.PT_IN_LOGIN)
                    login = p.deserialize<Login_Response>();
            });
            nc.EventDisconnect = new eventDisconnect((o, e) => disconnected = true);
            nc.connect();

            using (TcpClient server = listener.AcceptTcpClient())
            {
                NetworkStream s = server.GetStream();
                Pump(nc, () => connected);
                PurePacket req = PurePacket.Deserialize(ReadFrame(s));
                Assert.Equal((int)PACKET_TYPE.LOGIN_REQUEST, req.n4PacketID);
                Login_Request lr = req.deserialize<Login_Request>();
                Assert.Equal("Hero", lr.strUserName);
                Assert.Equal(4, Com.Noodle.Util.Deserialize<MyPacket.GameUserData>(lr.strSerialized).character_sn);

                WriteFrame(s, PurePacket.Create(new Login_Response { isLogin = true, me = new IUser { strUserName = "Hero" } }).Serialize());
                Pump(nc, () => login != null);
                Assert.True(login.isLogin);
                Assert.Equal("Hero", login.me.strUserName);
            }
            Pump(nc, () => disconnected);
            Assert.True(disconnected);
            Assert.False(nc.isConnected());
            listener.Stop();
        }

        [Fact]
        public void RefusedConnectionReportsFailure()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            NoodleClient nc = new NoodleClient("127.0.0.1", port, false);
            Exception failure = null;
            nc.EventConnentionFail = new eventConnectionFail((o, e) => failure = e);
            nc.connect();
            Pump(nc, () => failure != null);
            Assert.IsAssignableFrom<SocketException>(failure);
            Assert.False(nc.isConnected());
        }
    }
}
