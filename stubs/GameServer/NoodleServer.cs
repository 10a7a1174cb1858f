// Stand-in for the studio's Noodle servers (sockets): loopback listener, a thread a client, Noodle stand-in frames in and out.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Com.Noodle;
using Com.Noodle.Client;

namespace GameServer
{
    public static class NoodleServer
    {
        // Listens on wanted (0: any free port) and returns the port; serve makes each client's packet handler, closed runs when it leaves.
        public static int Listen(int wanted, Func<NetworkStream, Action<PurePacket>> serve, Action<NetworkStream> closed)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, wanted);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client, serve, closed)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void Serve(TcpClient client, Func<NetworkStream, Action<PurePacket>> serve, Action<NetworkStream> closed)
        {
            NetworkStream s = client.GetStream();
            try
            {
                Action<PurePacket> handle = serve(s);
                PurePacket packet;
                while ((packet = NoodleFrame.Read(s)) != null)
                    handle(packet);
            }
            catch (Exception)
            {
            }
            closed(s);
            client.Close();
        }

        public static void Send(NetworkStream s, object packet)
        {
            byte[] frame = NoodleFrame.Bytes(packet);
            lock (s)
                s.Write(frame, 0, frame.Length);
        }
    }
}
