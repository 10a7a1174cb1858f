// Stand-in for the studio's Noodle library (NoodleClient): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Com.Noodle;

namespace Com.Noodle.Client
{
    public delegate void eventConnect(object sender, EventArgs e);
    public delegate void eventDisconnect(object sender, EventArgs e);
    public delegate void eventConnectionFail(object sender, Exception e);
    public delegate void eventCustomPacketReceived(object sender, PurePacket e);
    public delegate void eventSystemPacketReceived(object sender, PurePacket e);

    public class NoodleClient
    {
        public eventConnect EventConnect;
        public eventDisconnect EventDisconnect;
        public eventConnectionFail EventConnentionFail;
        public eventCustomPacketReceived EventCustomPacketReceived;
        public eventSystemPacketReceived EventSystemPacketReceived;

        string host;
        int port;
        TcpClient tcp;
        NetworkStream stream;
        bool closed;
        readonly Queue<Action> pending = new Queue<Action>();
        readonly object sendLock = new object();

        public NoodleClient(string host, int port, bool flag)
        {
            this.host = host;
            this.port = port;
        }

        public void connect()
        {
            closed = false;
            tcp = new TcpClient();
            TcpClient client = tcp;
            new Thread(() => Run(client)) { IsBackground = true }.Start();
        }

        void Run(TcpClient client)
        {
            try
            {
                client.Connect(host, port);
                stream = client.GetStream();
            }
            catch (Exception e)
            {
                Post(() => { if (EventConnentionFail != null) EventConnentionFail(this, e); });
                return;
            }
            Post(() => { if (EventConnect != null) EventConnect(this, EventArgs.Empty); });
            try
            {
                NetworkStream s = client.GetStream();
                while (true)
                {
                    PurePacket packet = NoodleFrame.Read(s);
                    if (packet == null)
                        break;
                    if (Enum.IsDefined(typeof(PACKET_TYPE), packet.n4PacketID))
                        Post(() => { if (EventSystemPacketReceived != null) EventSystemPacketReceived(this, packet); });
                    else
                        Post(() => { if (EventCustomPacketReceived != null) EventCustomPacketReceived(this, packet); });
                }
            }
            catch (Exception)
            {
            }
            Close(client);
        }

        void Post(Action a)
        {
            lock (pending)
                pending.Enqueue(a);
        }

        void Close(TcpClient client)
        {
            lock (sendLock)
            {
                if (closed || client != tcp)
                    return;
                closed = true;
                client.Close();
            }
            Post(() => { if (EventDisconnect != null) EventDisconnect(this, EventArgs.Empty); });
        }

        public bool isConnected()
        {
            return tcp != null && !closed && stream != null && tcp.Connected;
        }

        public void disconnect()
        {
            if (tcp != null)
                Close(tcp);
        }

        public void SendPacket(object packet)
        {
            byte[] frame = NoodleFrame.Bytes(packet);
            try
            {
                lock (sendLock)
                {
                    if (!isConnected())
                        return;
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (IOException)
            {
                Close(tcp);
            }
        }

        // Hands what the socket thread received to the events, on the caller's thread.
        public void FiexedUpdate()
        {
            while (true)
            {
                Action a;
                lock (pending)
                {
                    if (pending.Count == 0)
                        return;
                    a = pending.Dequeue();
                }
                a();
            }
        }
    }
}
