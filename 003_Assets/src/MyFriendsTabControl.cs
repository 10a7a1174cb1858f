/*
 * Friends tab listing the player's friends. Select asks WebController for the list with OnSetList
 * as the callback. SetList rebuilds one row per friend showing name, level, time since last login
 * and summon availability, and binds each row's buttons. Removing a friend disables the control
 * until the server returns the new list and SetList enables it again.
 */
using System;
using System.Collections.Generic;
using BMNet;
using UnityEngine;

public class MyFriendsTabControl : FriendsTabControl
{
	public dfLabel friendsCount;

	public override void Init()
	{
		base.Init();

		friendsCount.IsVisible = false;
	}

	public override void Select()
	{
		WebController.Instance.GetMyFriends(OnSetList);

		base.Select();
	}

	protected override void OnSetList(object data)
	{
		// A null response leaves the current rows as they are.
		if (data == null)
		{
			return;
		}

		var friendData = data as Res_FriendList;

		SetList(friendData.friends_data);
	}

	protected override void SetList(List<FriendsData> friends)
	{
		control.IsInteractive = true;

		friendsCount.IsVisible = true;

		GameObject list = ResourcesMgr.LoadResource("UI/Camp/FriendsList") as GameObject;

		base.SetList(friends);

		int totalFriends = friends.Count;
		// The count label is refreshed on every rebuild, including after a removal.
		friendsCount.Text = string.Format(Util.LocalizedContentsString("FRIENDSCOUNT"), totalFriends);

		for (int i = 0; i < totalFriends; i++)
		{
			FriendsData friendData = friends[i];

			dfControl friend = control.AddPrefab(list);

			for (int j = 0, controlCount = friend.Controls.Count; j < controlCount; j++)
			{
				dfControl columnChild = friend.Controls[j];
				switch (columnChild.name)
				{
					case "Name":
						dfLabel name = columnChild as dfLabel;
						name.Text = friendData.character_name;
						break;

					case "Level":
						dfLabel level = columnChild as dfLabel;
						// Level is derived from the friend's total experience through the player
						// level table.
						level.Text = Util.AppendString(SystemDataMgr.Instance.PlayerMgr.FindByExp(friendData.character_exp).Level, Util.LocalizedNameString("LEVEL"));
						break;

					case "Time":
						dfLabel lastTime = columnChild as dfLabel;
						// Time since last login, measured against local now after converting the
						// stored time to local time.
						lastTime.Text = string.Format
						(
							Util.LocalizedContentsString("TIMESAGOACCESS"),
							Util.ConvertTimesAgoString(DateTime.Now - friendData.last_login_date.ToLocalTime())
						);
						break;

					case "Summon":
						dfLabel summonTime = columnChild as dfLabel;
						// Summoning opens one day after the last summon; e.g. a summon at 09:00
						// shows 18 hours remaining at 15:00, and shows as possible from 09:00 the
						// next day.
						DateTime summonDate = friendData.summon_date.ToLocalTime().AddDays(1);
						if (summonDate > DateTime.Now)
						{
							summonTime.Text = string.Format
							(
								Util.LocalizedContentsString("TIMESAFTERPOSSIBLESUMMON"),
								Util.ConvertTimesAfterString(summonDate - DateTime.Now)
							);
						}
						else
						{
							summonTime.Text = Util.LocalizedNameString("POSSIBLESUMMON");
						}
						break;

					case "Info":
						ButtonDataBinding view = columnChild.GetComponent<ButtonDataBinding>();
						view.data = friendData;
						view.binding = ViewFriend;
						break;

					case "Gift":
						ButtonDataBinding gift = columnChild.GetComponent<ButtonDataBinding>();
						gift.data = friendData;
						gift.binding = GiftFriend;
						break;

					case "Remove":
						ButtonDataBinding removeFriend = columnChild.GetComponent<ButtonDataBinding>();
						removeFriend.data = friendData;
						removeFriend.binding = RemoveFriend;
						break;
				}
			}
		}
	}

	private void GiftFriend<T>(T data)
	{

	}

	private void RemoveFriend<T>(T data)
	{
        // Blocks further input until OnRemoveFriend rebuilds the list, since SetList sets
        // IsInteractive back to true.
        control.IsInteractive = false;

		WebController.Instance.RemoveFriend(data as FriendsData, OnRemoveFriend);
	}

	private void OnRemoveFriend<T>(T data)
	{
		Res_FriendDel recvPacket = data as Res_FriendDel;

		// The delete response carries the updated friend list, which replaces the rows.
		SetList(recvPacket.friends_data);
	}

	public override void Unselect()
	{
		base.Unselect();

		friendsCount.IsVisible = false;
	}

	public override void Clear()
	{
		base.Clear();
	}
}
