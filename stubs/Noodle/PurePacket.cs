// Stand-in for the studio's Noodle library (PurePacket): written from the project's callers.
using System;
using System.Text.Json;
using BMNet;
using Com.Noodle;

// {"pid":<packet id>,"packet":<the packet's public fields as JSON>}
public class PurePacket
{
    public int n4PacketID;
    string body;

    public int pid
    {
        get { return n4PacketID; }
    }

    public static PurePacket Create<T>(T packet)
    {
        PurePacket p = new PurePacket();
        p.n4PacketID = PacketId(packet.GetType());
        p.body = Com.Noodle.Util.Serialize<object>(packet);
        return p;
    }

    static int PacketId(Type type)
    {
        PACKET_ID id;
        if (Enum.TryParse<PACKET_ID>(type.Name, out id) && Enum.IsDefined(typeof(PACKET_ID), id))
            return (int)id;
        PACKET_TYPE pt;
        if (Enum.TryParse<PACKET_TYPE>(type.Name, true, out pt) && Enum.IsDefined(typeof(PACKET_TYPE), pt))
            return (int)pt;
        throw new ArgumentException("no packet id for " + type.Name);
    }

    public string Serialize()
    {
        return "{\"pid\":" + n4PacketID + ",\"packet\":" + body + "}";
    }

    public static PurePacket Deserialize(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;
        using (JsonDocument doc = JsonDocument.Parse(text))
        {
            PurePacket p = new PurePacket();
            p.n4PacketID = doc.RootElement.GetProperty("pid").GetInt32();
            p.body = doc.RootElement.GetProperty("packet").GetRawText();
            return p;
        }
    }

    public T GetPacket<T>()
    {
        return Com.Noodle.Util.Deserialize<T>(body);
    }

    public T deserialize<T>()
    {
        return GetPacket<T>();
    }
}
