/*
 * Preview tab that shows the friend currently held by FriendsSection, dressed in that friend's
 * worn items.
 */
using BMNet;
using Com.Noodle.Service.Api.GameJson;
using dfScriptLite;
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendPreviewTabControl : PreviewTabControl
{
    private FriendsSection friends;

    public override void Wake()
    {
        friends = FindObjectOfType<FriendsSection>();
        base.Wake();
    }

    public override void Select()
    {
        friends.SetInformation();
        base.Select();
    }

    /// <summary>
    /// Replaces the spawned model with one built from the friend's worn item definitions, each
    /// looked up by item index.
    /// </summary>
    public override void Respawn()
    {
        spawner.Despawn();

        List<SecureSDataItem> items = new List<SecureSDataItem>();

        for (int i = friends.Friend.wear_item.Count, j = 0; j < i; j++)
        {
            WearItemData item = friends.Friend.wear_item[j];
            items.Add(SystemDataMgr.Instance.ItemMgr.Find(item.item_index));
        }

        spawner.SetItems(items);
        character = spawner.Spawn().transform;
    }
}
