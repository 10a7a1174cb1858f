// Stand-in for the studio's Noodle library (NoodleClient): written from the project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Com.Noodle;

namespace Com.Noodle.Client
{
    public delegate void eventConnect(object sender, EventArgs e);
    public delegate void eventDisconnect(object sender, EventArgs e);
    public delegate void eventConnectionFail(object sender, Exception e);
    public delegate void eventCustomPacketReceived(object sender, PurePacket e);
    public delegate void eventSystemPacketReceived(object sender, PurePacket e);

    // Socket frames: a 4-byte big-endian length, then that many bytes of UTF-8 PurePacket JSON.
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
                byte[] head = new byte[4];
                while (ReadFull(s, head))
                {
                    byte[] body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
                    if (!ReadFull(s, body))
                        break;
                    PurePacket packet = PurePacket.Deserialize(Encoding.UTF8.GetString(body));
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

        static bool ReadFull(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = s.Read(buf, got, buf.Length - got);
                if (n <= 0)
                    return false;
                got += n;
            }
            return true;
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
            byte[] body = Encoding.UTF8.GetBytes(PurePacket.Create(packet).Serialize());
            byte[] frame = new byte[body.Length + 4];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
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
