/*
 * Shows the incoming friend requests on the camp friends screen. Selecting the tab asks the web
 * controller for pending requests and passes the reply to OnSetList, which unpacks it and builds
 * the rows in SetList. Each row's Info, Accept and Decline buttons hold that row's FriendsData.
 * Accepting or declining sends a request, and OnAcceptFriend rebuilds the whole list from the
 * reply. The FriendsSection looked up in Wake has to exist before Select runs.
 */
using BM;
using BMNet;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RequestFriendsTabControl : FriendsTabControl
{
    private FriendsSection section;

    public override void Wake()
    {
        // 필수 컴포넌트
        section = UnityEngine.Object.FindObjectOfType<FriendsSection>();

        base.Wake();
    }

    public override void Select()
    {
        // The rows are not built here; OnSetList builds them when it is called back with the
        // reply.
        WebController.Instance.GetRequestFriends(OnSetList);
        Player.Instance.new_friend = false;
        section.SetAlram();

        base.Select();
    }

    protected override void OnSetList(object data)
    {
        // A null reply returns early and leaves the current rows as they are.
        if (data == null)
            return;

        Res_FriendRequestList response = data as Res_FriendRequestList;
        SetList(response.request_data);
    }

    protected override void SetList(List<FriendsData> friends)
    {
        control.IsInteractive = true;

        GameObject source = ResourcesMgr.LoadResource("UI/Camp/RequestFriendsList") as GameObject;

        base.SetList(friends);
        // Each request adds one prefab row, so three requests give three rows.
        for (int i = 0, max = friends.Count; i < max; ++i)
        {
            FriendsData friend = friends[i];
            dfControl list = control.AddPrefab(source);
            for (int j = 0, jmax = list.Controls.Count; j < jmax; ++j)
            {
                dfControl child = list.Controls[j];
                // Children are matched by name, and children whose names match no case keep what
                // the prefab gave them.
                switch (child.name)
                {
                case "Name":
                    dfLabel name = child as dfLabel;
                    name.Text = friend.character_name;
                    break;
                case "Level":
                    dfLabel level = child as dfLabel;
                    level.Text = Util.AppendString(SystemDataMgr.Instance.PlayerMgr.FindByExp(friend.character_exp).Level, Util.LocalizedNameString("LEVEL"));
                    break;
                case "Time":
                    dfLabel time = child as dfLabel;
                    // The login time is converted to local time before it is subtracted from
                    // DateTime.Now. A login 90 minutes ago gives a 1:30 TimeSpan to
                    // ConvertTimesAgoString.
                    time.Text = string.Format(Util.LocalizedContentsString("TIMESAGOACCESS"), Util.ConvertTimesAgoString(DateTime.Now - friend.last_login_date.ToLocalTime()));
                    break;
                case "Info":
                    ButtonDataBinding info = child.GetComponent<ButtonDataBinding>();
                    info.data = friend;
                    info.binding = ViewFriend<object>;
                    break;
                case "Accept":
                    // The handler gets the stored data typed as object, and AcceptFriend or
                    // DeclineFriend casts it back with as FriendsData.
                    ButtonDataBinding accept = child.GetComponent<ButtonDataBinding>();
                    accept.data = friend;
                    accept.binding = AcceptFriend<object>;
                    break;
                case "Decline":
                    ButtonDataBinding decline = child.GetComponent<ButtonDataBinding>();
                    decline.data = friend;
                    decline.binding = DeclineFriend<object>;
                    break;
                }
            }
        }
    }

    private void AcceptFriend<T>(T data)
    {
        WebController.Instance.AcceptFriend(data as FriendsData, OnAcceptFriend<object>);
    }

    private void DeclineFriend<T>(T data)
    {
        // Decline passes its reply to OnAcceptFriend as well, so both actions end by rebuilding
        // the list.
        WebController.Instance.DeclineFriend(data as FriendsData, OnAcceptFriend<object>);
    }

    private void OnAcceptFriend<T>(T data)
    {
        Res_FriendAccept response = data as Res_FriendAccept;
        // The list is rebuilt from the friends_data in the reply instead of removing the one row
        // that was acted on.
        SetList(response.friends_data);
    }
}
