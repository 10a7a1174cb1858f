/*
 * Wraps a NoodleClient connection that logs in a character, tracks one room and relays
 * BehaviorInfo objects through it. Connect2Server stores the identity and wires up the callbacks.
 * Once the connection event fires, a login request goes out, and a successful login sets a default
 * room so SendBehavior starts transmitting. Incoming room-message responses are unpacked into
 * BehaviorInfo and raised through onBehaviorReceived. FixedUpdate must be called regularly while
 * connected to drive the client, and Disconnect or Dispose closes it.
 */
using UnityEngine;
using Com.Noodle.Client;
using System;
using Com.Noodle;
using System.Net.Sockets;
using BMNet;

public delegate void evtBehaviorInfo(BehaviorInfo bi);

public class BehaviorClient
{ 
    /// <summary>
    /// A new client is created on each Connect2Server call. It is null until the first call, which
    /// is why Disconnect and FixedUpdate check it.
    /// </summary>
    private NoodleClient m_nc;

    private string m_character_name;

    private long m_user_sn;
    private long m_character_sn;

    private IUser m_me;
    /// <summary>
    /// This is the target room for SendBehavior. It stays null until a login succeeds, so sends
    /// made before then are dropped.
    /// </summary>
    private RoomInfo m_room;

    /// <summary>
    /// This flag is not read in this class. BehaviorSyncMgr sets it, and BehaviorSync reads it to
    /// decide whether received data drives local units.
    /// </summary>
    public bool IsHost = false;

    /// <summary>
    /// Raised once for each successful room-message response, with the wrapped object deserialized
    /// as BehaviorInfo.
    /// </summary>
    public event evtBehaviorInfo onBehaviorReceived;

    public BehaviorClient()
    {
        IsConnected = false;
        
    }

    /// <summary>
    /// Shared instance used by BehaviorSync and BehaviorSyncMgr, created when the type is
    /// initialized.
    /// </summary>
    static BehaviorClient _instance = new BehaviorClient();

    public static BehaviorClient Instance
    {
        get
        {
            return _instance;
        }
    }

    public void Connect2Server(string _server_addr, int _server_port, string _character_name, long _user_sn, long _character_sn)
    {
        m_character_name = _character_name;
        m_user_sn = _user_sn;
        m_character_sn = _character_sn;

        m_nc = new NoodleClient(_server_addr, _server_port, false);
        m_nc.EventCustomPacketReceived = new eventCustomPacketReceived(EventSystemPacketReceived);
        m_nc.EventSystemPacketReceived = new eventSystemPacketReceived(EventSystemPacketReceived);
        m_nc.EventConnect = new eventConnect(onClientConnected);
        m_nc.EventDisconnect = new eventDisconnect(onClientDisConnected);
        m_nc.EventConnentionFail = new eventConnectionFail(OnFailConnect);


        // Exceptions from connect are discarded. A failed attempt shows only as IsConnected
        // staying false and, if the failure callback runs, OnFailConnect logging the message.
        try
        {
            m_nc.connect();
        }
        catch (System.Exception)
        {
        }

    }

    /// <summary>
    /// Becomes true only in onClientConnected.
    /// </summary>
    public bool IsConnected { get; private set; }
    
    void OnFailConnect(object sender, System.Exception e)
    {
        Debug.Log("Behavior 서버 연결실패 : " + e.Message);
    }

    public void Disconnect()
    {
        if (m_nc != null && m_nc.isConnected())
        {
            m_nc.disconnect();
        }
    }

    public void FixedUpdate()
    {
        if (m_nc != null && m_nc.isConnected())
        {
            m_nc.FiexedUpdate();
        }
    }


    /// <summary>
    /// Dispatches on the packet ID; any packet type other than the four handled here is ignored.
    /// </summary>
    private void EventSystemPacketReceived(object sender, PurePacket e)
    {
        PACKET_TYPE packet_type = (PACKET_TYPE)e.n4PacketID;

        switch (packet_type)
        {
            case PACKET_TYPE.LOGIN_RESPONSE:
                {
                    Login_Response resp = e.deserialize<Login_Response>();
                    if (resp.isLogin)
                    {
                        m_me = resp.me;
                        // A successful login assigns room 1 directly, so behavior messages can be
                        // sent without a create or join round trip.
                        m_room = new RoomInfo() { n4RoomID = 1 };
                    }
                    else
                    {
                        m_me = null;
                    }
                }
                break;
            case PACKET_TYPE.CREATEROOM_RESPONSE:
                {
                    CreateRoom_Response resp = e.deserialize<CreateRoom_Response>();
                    if (resp.n4ErrorCode == 0)
                    {
                        // A created room is joined straight away; m_room changes only when the
                        // join response arrives.
                        JoinRoom_Request req = new JoinRoom_Request() { n4RoomID = resp.room.n4RoomID };
                        m_nc.SendPacket(req);
                    }
                }
                break;
            case PACKET_TYPE.JOINROOM_RESPONSE:
                {
                    JoinRoom_Response resp = e.deserialize<JoinRoom_Response>();
                    if (resp.n4ErrorCode == 0)
                    {
                        m_room = resp.roomInfo;
                    }
                }
                break;
            case PACKET_TYPE.SENOBJECTROOMMSG_RESPONSE:
                {
                    SendObjectRoomMessage_Response resp = e.deserialize<SendObjectRoomMessage_Response>();

                    if (resp.n4ErrorCode == 0)
                    {
                        if (onBehaviorReceived != null)
                            onBehaviorReceived(resp.ObjectMessage.deserialize<BehaviorInfo>());
                    }
                }
                break;
        }
    }

    private void EventCustomPacketReceived(object sender, PurePacket e)
    {
    }

    public void SendBehavior(BehaviorInfo behaviorInfo)
    {
        // Before a login succeeds there is no room, and the behavior is silently dropped.
        if(m_room != null)
        {
           SendObjectRoomMessage_Request r = new SendObjectRoomMessage_Request();

           r.n4RoomID = m_room.n4RoomID;
           
           r.ObjectMessage = new ObjectWrapper(1, behaviorInfo);

           m_nc.SendPacket(r);
        }
    }

    private void onClientConnected(object sender, System.EventArgs e)
    {
        IsConnected = true;
        // Logging in right after the connection opens is what eventually sets m_room. The password
        // is empty, and the user and character serial numbers travel in a serialized GameUserData.
        Login_Request req = new Login_Request() {
            strUserName = m_character_name,
            strPassword = string.Empty,
            strSerialized = Com.Noodle.Util.Serialize<MyPacket.GameUserData>(new MyPacket.GameUserData() {user_sn = this.m_user_sn, character_sn= this.m_character_sn })
        };
        m_nc.SendPacket(req);
    }

    private void onClientDisConnected(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Only calls Disconnect; no other state is cleared.
    /// </summary>
    public void Dispose()
    {
        this.Disconnect();
    }

}
