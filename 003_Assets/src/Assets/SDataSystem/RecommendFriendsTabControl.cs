/*
 * A friends tab listing players recommended by the web service, with a nickname search box and
 * per-row buttons to view a player or send a friend request. Select starts the recommendation
 * request and shows the search controls with a localized placeholder. The recommendation, search
 * and request callbacks all feed SetList, which adds one row per friend after the base list setup.
 * The placeholder text also marks an empty query: FindFriend treats it as no search and reloads
 * recommendations.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class RecommendFriendsTabControl : FriendsTabControl
{
    public dfTextbox nickname;
    public dfButton search;

    public override void Init ()
    {
        base.Init ();
        // Search controls stay hidden until the tab is selected.
        nickname.IsVisible = false;
        search.IsVisible = false;
    }

    public override void Select ()
    {
        // The list is filled later, when the web callback arrives.
        WebController.Instance.GetRecommendFriends (OnSetList);

        nickname.IsVisible = true;
        search.IsVisible = true;

        nickname.Text = Util.LocalizedContentsString ("RECOMMENDFRIENDS");

        // Added on each Select and removed in Unselect.
        nickname.EnterFocus += OnEnterFocusSearch;
        
        base.Select ();
    }

    protected override void OnSetList (object data)
    {
        // A null response leaves the current list unchanged.
        if(data == null) {
            return;
        }

        Res_FriendRecommendList friendlist = data as Res_FriendRecommendList;
        this.SetList (friendlist.recommend_data);
    }

    public void FindFriend ()
    {
        // Empty text or the placeholder counts as no query, and Select fetches recommendations
        // again.
        if (!string.IsNullOrEmpty (nickname.Text) && nickname.Text != Util.LocalizedContentsString ("RECOMMENDFRIENDS")) {
            WebController.Instance.FindFriend (nickname.Text, OnFindFriend<object>);
        } else {
            Select ();
        }
    }

    private void OnFindFriend<T> (T data)
    {
        // The single search result is shown as a one-row list.
        Res_FriendSearch result = data as Res_FriendSearch;
        List<FriendsData> friends = new List<FriendsData> ();
        friends.Add (result.search_data);
        this.SetList (friends);
    }

    protected override void SetList (List<FriendsData> friends)
    {
        // Turns interaction back on after RequestFriend turned it off while waiting.
        control.IsInteractive = true;

        GameObject recommend_friend = ResourcesMgr.LoadResource ("UI/Camp/RecommendFriendsList") as GameObject;
        // The base setup runs before any row prefabs are added.
        base.SetList (friends);

        for (int i = 0, max = friends.Count; i < max; ++i) {
            FriendsData friend = friends [i];
            dfControl instance = control.AddPrefab (recommend_friend);

            for (int j = 0, jMax = instance.Controls.Count; j < jMax; ++j) {
                dfControl friend_element = instance.Controls [j];
                switch (friend_element.name) {
                    case "Name":
                        dfLabel name = friend_element as dfLabel;
                        name.Text = friend.character_name;
                        break;
                    case "Level":
                        dfLabel level = friend_element as dfLabel;
                        // Level is looked up from the friend's experience through
                        // PlayerMgr.FindByExp, followed by the localized LEVEL suffix.
                        level.Text = Util.AppendString (SystemDataMgr.Instance.PlayerMgr.FindByExp (friend.character_exp).Level, Util.LocalizedNameString ("LEVEL"));
                        break;
                    case "Time":
                        dfLabel lastLogin = friend_element as dfLabel;
                        // Time since last login is the current local time minus last_login_date
                        // converted to local time.
                        lastLogin.Text = string.Format (Util.LocalizedContentsString ("TIMESAGOACCESS"), Util.ConvertTimesAgoString ((System.DateTime.Now - friend.last_login_date.ToLocalTime ())));
                        break;
                    case "Info":
						ButtonDataBinding button_info = friend_element.GetComponent<ButtonDataBinding>();
						button_info.data = friend;
						// Each button keeps the row's friend and the callback to run with it.
						button_info.binding = ViewFriend<object>;
                        break;
                    case "Request":
						ButtonDataBinding button_request = friend_element.GetComponent<ButtonDataBinding>();
                        button_request.data = friend;
                        button_request.binding = RequestFriend<object>;
                        break;
                }
            }
        }
    }

    private void RequestFriend<T> (T data)
    {
        // The list stays non-interactive until the response rebuilds it through SetList.
        control.IsInteractive = false;
        WebController.Instance.RequestFriend (data as FriendsData, OnRequestFriend<object>);
    }

    private void OnRequestFriend<T> (T data)
    {
        Res_FriendRequest result = data as Res_FriendRequest;
        SetList (result.request_data);
    }

    public override void Unselect ()
    {
        base.Unselect ();

        search.IsVisible = false;
        nickname.IsVisible = false;
        nickname.Text = string.Empty;

        // Only the focus handler is removed here; the submit and cancel handlers remove
        // themselves.
        nickname.EnterFocus -= OnEnterFocusSearch;
    }

    void OnEnterFocusSearch (object control, dfFocusEventArgs args)
    {
        // Focus clears the placeholder and subscribes submit and cancel; each of those handlers
        // unsubscribes both, so they run once per focus.
        nickname.Text = string.Empty;
        nickname.TextSubmitted += OnTextSubmittiedSearch;
        nickname.TextCancelled += OnTextCancelledSearch;
    }

    void OnTextSubmittiedSearch (object control, string text)
    {
        nickname.TextSubmitted -= OnTextSubmittiedSearch;
        nickname.TextCancelled -= OnTextCancelledSearch;

        if (string.IsNullOrEmpty (text)) {
            // An empty submission puts the placeholder string on the search button's text; a
            // non-empty one leaves the typed nickname for FindFriend.
            search.Text = Util.LocalizedContentsString ("RECOMMENDFRIENDS");
        }
    }

    void OnTextCancelledSearch (object control, string text)
    {
        nickname.TextSubmitted -= OnTextSubmittiedSearch;
        nickname.TextCancelled -= OnTextCancelledSearch;

        // Cancelling restores the placeholder in the nickname box.
        nickname.Text = Util.LocalizedContentsString ("RECOMMENDFRIENDS");
    }
}
