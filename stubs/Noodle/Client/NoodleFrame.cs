// Stand-in for the studio's Noodle library (socket frames): written from the project's callers and the game server stand-in.
using System;
using System.IO;
using System.Text;
using Com.Noodle;

namespace Com.Noodle.Client
{
    // Socket frames: a 4-byte big-endian length, then that many bytes of UTF-8 PurePacket JSON.
    public static class NoodleFrame
    {
        public static byte[] Bytes(object packet)
        {
            byte[] body = Encoding.UTF8.GetBytes(PurePacket.Create(packet).Serialize());
            byte[] frame = new byte[body.Length + 4];
            frame[0] = (byte)(body.Length >> 24);
            frame[1] = (byte)(body.Length >> 16);
            frame[2] = (byte)(body.Length >> 8);
            frame[3] = (byte)body.Length;
            Buffer.BlockCopy(body, 0, frame, 4, body.Length);
            return frame;
        }

        // The next packet, or null when the stream ends.
        public static PurePacket Read(Stream s)
        {
            byte[] head = new byte[4];
            if (!ReadFull(s, head))
                return null;
            byte[] body = new byte[(head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]];
            if (!ReadFull(s, body))
                return null;
            return PurePacket.Deserialize(Encoding.UTF8.GetString(body));
        }

        static bool ReadFull(Stream s, byte[] buf)
        {
            for (int got = 0, n; got < buf.Length; got += n)
                if ((n = s.Read(buf, got, buf.Length - got)) <= 0)
                    return false;
            return true;
        }
    }
}
