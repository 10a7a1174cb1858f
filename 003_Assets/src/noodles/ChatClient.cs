/*
 * Keeps one shared connection to a chat server, logs in once the socket connects, and passes
 * incoming zone broadcasts to the web controller. Connect2Server stores the login details and
 * wires the client callbacks, and the connect callback sends the login request. Network callbacks
 * queue received packets under a lock, and FixedUpdate drains them. FixedUpdate must be called
 * regularly because it also pumps the client.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MyPacket;
using Com.Noodle;
using Com.Noodle.Client;

public class ChatClient : IDisposable
{
    /// <summary>
    /// Created eagerly, so Instance returns this same object for the whole program.
    /// </summary>
    static ChatClient cc = new ChatClient();

    public static ChatClient Instance {
        get { return cc; }
    }

    public enum ChatStaus { NONE = 0, CONNETING, CONNECTED, DISCONNECTED, FORCE_DOWN }

    NoodleClient m_nc;
    string m_character_name;
    long m_user_sn, m_character_sn;

    /// <summary>
    /// Kept along with the name and serial numbers so Reconnect can repeat the same connection.
    /// </summary>
    string m_server_addr;
    int m_server_port;

    ChatClient.ChatStaus m_chat_status = ChatClient.ChatStaus.NONE;

    public ChatClient.ChatStaus chatStatus
    { 
        get { return m_chat_status; } 
    }

    /// <summary>
    /// Starts at construction time, so a Reconnect call within the first second does nothing.
    /// </summary>
    DateTime lastTry = DateTime.Now;

    /// <summary>
    /// Guards m_received between the packet callback that enqueues and FixedUpdate that dequeues.
    /// </summary>
    readonly static object receiveLock = new object();
    private readonly Queue<PurePacket> m_received = new Queue<PurePacket>();

    public void Connect2Server(string _server_addr, int _server_port, string _character_name, long _user_sn, long _character_sn)
    {
        m_server_addr = _server_addr;
        m_server_port = _server_port;
        m_character_name = _character_name;
        m_user_sn = _user_sn;
        m_character_sn = _character_sn;

        // Each call builds a new client and replaces the previous reference.
        m_nc = new NoodleClient(_server_addr, _server_port, false);
        m_nc.EventCustomPacketReceived = new eventCustomPacketReceived(EventSystemPacketReceived);
        m_nc.EventSystemPacketReceived = new eventSystemPacketReceived(EventSystemPacketReceived);
        m_nc.EventConnect = new eventConnect(this.onClientConnected);
        m_nc.EventDisconnect = new eventDisconnect(this.onClientDisConnected);
        m_nc.EventConnentionFail = new eventConnectionFail(OnFailConnect);

        try
        {
            m_chat_status = ChatClient.ChatStaus.CONNETING;
            m_nc.connect();
        }
        catch (Exception e)
        {
            // If connect throws, the status drops back to NONE instead of staying CONNETING.
            m_chat_status = ChatClient.ChatStaus.NONE;
        }
    }

    void Reconnect()
    {
        // Throttles attempts to one per second: a call 1.5 s after the last try reconnects and
        // resets the timer, while one at 0.4 s is ignored.
        if ((DateTime.Now - lastTry).TotalMilliseconds > 1000)
        {
            Connect2Server(m_server_addr, m_server_port, m_character_name, m_user_sn, m_character_sn);
            lastTry = DateTime.Now;
        }
    }

    void OnFailConnect(object sender, Exception e)
    {
        Debug.Log("채팅서버 연결실패 : " + e.Message);
        m_chat_status = ChatClient.ChatStaus.DISCONNECTED;
    }

    public void Disconnect(bool _force_disconnect=false)
    {
        // Set before disconnecting so onClientDisConnected keeps FORCE_DOWN rather than reporting
        // DISCONNECTED.
        m_chat_status = ChatClient.ChatStaus.FORCE_DOWN;

        if (m_nc != null && m_nc.isConnected())
        {
            m_nc.disconnect();
        }
    }

    public void FixedUpdate() 
    {
        if (m_nc == null) 
            return;
        
        // The client is pumped first so packets it delivers this tick can be queued.
        m_nc.FiexedUpdate();

        lock(receiveLock) 
        {
            // Handles at most one packet per call, so three queued packets take three calls.
            if (m_nc != null && m_received.Count > 0)
            {
                PurePacket packet = m_received.Dequeue();
                PACKET_TYPE packetId = (PACKET_TYPE)packet.n4PacketID;
                switch (packetId) {
                    case PACKET_TYPE.PT_IN_LOGIN:
                        Login_Response login = packet.deserialize<Login_Response>();
                        if (!login.isLogin)
                        {
                            // Only the ID/password error forces the status down; other login
                            // failures leave it unchanged.
                            if (login.n4ErrorCode == GlobalParser.Parse<int>(DefineError.Error.ID_PASS_ERROR, 0))
                            {
                                m_chat_status = ChatClient.ChatStaus.FORCE_DOWN;
                            }
                        }
                        break;
                    case PACKET_TYPE.PT_IN_BROACAST:
                        SendZoneMessage_Response szm = packet.deserialize<SendZoneMessage_Response>();
                        // The broadcast is discarded when no web controller exists.
                        if(WebController.Instance != null) {
                            WebController.Instance.AddServerMessage(szm.sender.strUserName, szm.strMessage);
                        }

                        break;
                    case PACKET_TYPE.PT_IN_LOGIN_LIST:
                        break;
                    default:
                        break;
                }
            }

        }

    }
    
    private void EventSystemPacketReceived(object sender, PurePacket e)
    {
        lock (receiveLock)
        {
            m_received.Enqueue(e);
        }
    }

    private void EventCustomPacketReceived(object sender, PurePacket e)
    { 
        
    }
    
    // 연결 완료
    private void onClientConnected(object sender, EventArgs e) 
    {
        m_chat_status = ChatClient.ChatStaus.CONNECTED;

        // The password is empty, so the user and character serial numbers are carried in the
        // serialized payload.
        Login_Request login = new Login_Request()
        {
            strUserName = m_character_name,
            strPassword = string.Empty,
            strSerialized = Com.Noodle.Util.Serialize(new GameUserData()
            {
                user_sn = this.m_user_sn,
                character_sn = this.m_character_sn,
            })
        };

        m_nc.SendPacket(login);
    }
      
    // 연결 끊어짐
    private void onClientDisConnected(object sender, EventArgs e){
        m_chat_status = (m_chat_status == ChatClient.ChatStaus.FORCE_DOWN) ? ChatClient.ChatStaus.FORCE_DOWN : ChatClient.ChatStaus.DISCONNECTED;
    }

    public void Dispose()
    {
        Disconnect(false);
    }
}
