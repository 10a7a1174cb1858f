// Stand-in for the studio's Noodle library (login and room packets): written from the project's callers.
using System;

namespace Com.Noodle
{
    // A packet class's id is the member named as its class, upper-cased.
    public enum PACKET_TYPE
    {
        LOGIN_REQUEST = 1,
        LOGIN_RESPONSE = 2,
        PT_IN_LOGIN = LOGIN_RESPONSE,
        PT_IN_LOGIN_LIST = 3,
        CREATEROOM_RESPONSE = 11,
        JOINROOM_REQUEST = 12,
        JOINROOM_RESPONSE = 13,
        SENDOBJECTROOMMESSAGE_REQUEST = 14,
        SENDOBJECTROOMMESSAGE_RESPONSE = 15,
        SENOBJECTROOMMSG_RESPONSE = SENDOBJECTROOMMESSAGE_RESPONSE,
        SENDZONEMESSAGE_RESPONSE = 21,
        PT_IN_BROACAST = SENDZONEMESSAGE_RESPONSE,
    }

    public class DefineError
    {
        public enum Error
        {
            NONE = 0,
            ID_PASS_ERROR = 1,
        }
    }

    public class IUser
    {
        public string strUserName;
    }

    public class RoomInfo
    {
        public int n4RoomID;
    }

    public class ObjectWrapper
    {
        public int n4ObjectType;
        public string strObject;

        public ObjectWrapper()
        {
        }

        public ObjectWrapper(int type, object obj)
        {
            n4ObjectType = type;
            strObject = Util.Serialize<object>(obj);
        }

        public T deserialize<T>()
        {
            return Util.Deserialize<T>(strObject);
        }
    }

    public class Login_Request
    {
        public string strUserName;
        public string strPassword;
        public string strSerialized;
    }

    public class Login_Response
    {
        public bool isLogin;
        public int n4ErrorCode;
        public IUser me;
    }

    public class CreateRoom_Response
    {
        public int n4ErrorCode;
        public RoomInfo room;
    }

    public class JoinRoom_Request
    {
        public int n4RoomID;
    }

    public class JoinRoom_Response
    {
        public int n4ErrorCode;
        public RoomInfo roomInfo;
    }

    public class SendObjectRoomMessage_Request
    {
        public int n4RoomID;
        public ObjectWrapper ObjectMessage;
    }

    public class SendObjectRoomMessage_Response
    {
        public int n4ErrorCode;
        public ObjectWrapper ObjectMessage;
    }

    public class SendZoneMessage_Response
    {
        public IUser sender;
        public string strMessage;
    }
}
