/*
 * Base tab for friend lists. Subclasses fill the list, and ViewFriend fetches a chosen friend's
 * character from the server and hands it to FriendsSection for display.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BMNet;
using dfScriptLite;
using System.Reflection;

public class FriendsTabControl : TabControl
{
    public FriendsSection friends;

    protected virtual void OnSetList(object data)
    {     
    }

    protected virtual void SetList(List<FriendsData> friends)
    {
        Util.AllRemoveChildControl(control);
    }

    protected void ViewFriend<T>(T data)
    {
        // Reads a public field named character_sn by reflection, so any row data type carrying
        // that field works; the unboxing cast needs the field to be Int64.
        FieldInfo strInfo = data.GetType().GetField("character_sn");
        Int64 sn = (Int64)strInfo.GetValue(data);

        WebController.Instance.GetFriendsInfo(sn, OnViewFriend);
    }

    private void OnViewFriend<T>(T data)
    {
        Res_GetOtherCharacterData request = data as Res_GetOtherCharacterData;
        // The response's character data becomes the friend that the other friend tabs read.
        friends.Friend = request.character_data;
        friends.ViewFirendInfo();    
    }

    public override void Unselect()
    {
        Util.AllRemoveChildControl(control);
    }
}
