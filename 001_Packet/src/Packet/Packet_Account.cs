/*
 * Request and response shapes for version checks, abuse reports, login, account and device
 * registration, registration-id updates, character creation and viewing another character. Each
 * Res_ type extends ResponseBase and so carries error_code alongside its payload. Login and
 * character creation both return a CharacterData plus an achievement list that starts empty.
 * Nested CharacterData and RankData fields stay null until a value is set, so readers must check
 * them.
 */
using System.Collections.Generic;

namespace BMNet {
    public class ChatServerData {
        public string addr;
        public int port;
    }

    public class Req_CheckVersion {
        public string version_string;
        public byte os_type_I0_A1;
    }

    public class Res_CheckVersion : ResponseBase {
        /// <summary>
        /// Constructed with an empty ChatServerData, so chat_server is non-null on a new response
        /// while its addr stays null until filled.
        /// </summary>
        public ChatServerData chat_server = new ChatServerData();
    }

    public class Req_ReportAbuse {
        public byte abuse_type;
    }

    public class Res_ReportAbuse : ResponseBase {
    }

    public class Req_Login {
        public byte device_type;
        public string device_uid;
        public string sns_sn;
        public byte sns_type;
        public string sns_user_name;
    }

    public class Res_Login : ResponseBase {
        public long user_sn;
        public long character_sn;
        public string user_id;
        public int cash;
        public CharacterData character_data;
        public RankData my_rank_data;
        public List<MyAchievementData> achievement_list = new List<MyAchievementData>();
        public string strore_key;
        public bool is_new_post;
        public bool is_new_friend_request;
        public bool is_friends_exist;
        public bool is_today_first_login;
    }

    public class Req_UserCreate {
        public string user_id;
        public byte device_type;
        public string device_uid;
        public string sns_sn;
        public byte sns_type;
        public string sns_user_name;
    }

    public class Res_UserCreate : ResponseBase {
    }

    /// <summary>
    /// Carries no fields, so the message type alone is the request.
    /// </summary>
    public class Req_DeviceCertCode {
    }

    public class Res_DeviceCertCode : ResponseBase {
        public string code;
    }

    /// <summary>
    /// Same device and sns fields as Req_Login and Req_UserCreate, plus a code field matching
    /// Res_DeviceCertCode.code in name and type.
    /// </summary>
    public class Req_AddDevice {
        public string code;
        public byte device_type;
        public string device_uid;
        public string sns_sn;
        public byte sns_type;
        public string sns_user_name;
    }

    public class Res_AddDevice : ResponseBase {
    }

    public class Req_UpdateRegistrationId {
        public string device_id;
        public string reg_id;
    }

    public class Res_UpdateRegistrationId : ResponseBase {
    }

    public class Req_CharacterCreate {
        public string character_name;
        public byte weapon_item_type;
    }

    public class Res_CharacterCreate : ResponseBase {
        public long character_sn;
        public CharacterData character_data;
        public List<MyAchievementData> achievement_list = new List<MyAchievementData>();
        public string strore_key;
    }

    public class Req_GetOtherCharacterData {
        public long character_sn;
    }

    public class Res_GetOtherCharacterData : ResponseBase {
        public OtherCharacterData character_data;
    }
}
