/*
 * Friend recommendation, request, accept, delete, search and post messages, each response
 * extending ResponseBase. Several responses carry a full FriendsData or PostData list, and the
 * accept and delete responses add friends_current_count. Every list field starts empty, while
 * Res_FriendSearch.search_data stays null unless a match is set.
 */
using System.Collections.Generic;

namespace BMNet {
    public class Req_FriendRecommendList {
        public long character_sn;
    }

    public class Res_FriendRecommendList : ResponseBase {
        public List<FriendsData> recommend_data = new List<FriendsData>();
    }

    public class Req_FriendRequestList {
        public long character_sn;
    }

    public class Res_FriendRequestList : ResponseBase {
        public List<FriendsData> request_data = new List<FriendsData>();
    }

    public class Req_FriendList {
        public long character_sn;
    }

    public class Res_FriendList : ResponseBase {
        public List<FriendsData> friends_data = new List<FriendsData>();
    }

    /// <summary>
    /// All four fields describe the one target, mirroring FriendsData's character_name,
    /// character_sn, sns_sn and sns_type.
    /// </summary>
    public class Req_FriendRequest {
        public string character_name_res;
        public long character_sn_res;
        public string sns_sn_res;
        public byte sns_type_res;
    }

    public class Res_FriendRequest : ResponseBase {
        public List<FriendsData> request_data = new List<FriendsData>();
    }

    public class Req_FriendAccept {
        /// <summary>
        /// One message covers both answers, chosen by is_accept, and request_sn matches the
        /// FriendsData field of the same name.
        /// </summary>
        public bool is_accept;
        public long request_sn;
    }

    public class Res_FriendAccept : ResponseBase {
        public List<FriendsData> friends_data = new List<FriendsData>();
        public int friends_current_count;
    }

    public class Req_FriendDel {
        public long character_sn_friend;
    }

    public class Res_FriendDel : ResponseBase {
        public List<FriendsData> friends_data = new List<FriendsData>();
        public int friends_current_count;
    }

    public class Req_FriendSearch {
        public string character_name;
    }

    public class Res_FriendSearch : ResponseBase {
        /// <summary>
        /// A single record rather than a list, and null until set.
        /// </summary>
        public FriendsData search_data;
    }

    public class Req_PostList {
        public long character_sn;
    }

    public class Res_PostList : ResponseBase {
        public List<PostData> post_list = new List<PostData>();
    }

    public class Req_PostAttachReceive {
        public long post_sn;
    }

    public class Res_PostAttachReceive : ResponseBase {
        public int remaind_cash;
        public int remaind_gold;
        public int remaind_bone;
        public List<PostData> post_list = new List<PostData>();
    }
}
