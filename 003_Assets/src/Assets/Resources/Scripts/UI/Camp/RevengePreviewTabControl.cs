/*
 * Shows a preview character wearing the worn items of the user held by the scene's PostBox, and
 * refreshes the PostBox information whenever this tab is selected.
 */
using System;
using System.Collections.Generic;
using BM;
using BMNet;
using UnityEngine;

public class RevengePreviewTabControl : PreviewTabControl
{
    private PostBox post;

    public override void Wake()
    {
        // Looked up once here. Select and Respawn use it without a null check, so a PostBox must
        // be in the scene when Wake runs.
        post = UnityEngine.Object.FindObjectOfType<PostBox>();

        base.Wake();
    }

    public override void Select()
    {
        post.SetInformation();
        base.Select();
    }

    public override void Respawn()
    {
        spawner.Despawn();

        List<SecureSDataItem> items = new List<SecureSDataItem>();
        for (int i = 0, max = post.User.wear_item.Count; i < max; ++i)
        {
            WearItemData wear = post.User.wear_item[i];
            // Each worn entry is resolved through ItemMgr by item_index, so the spawner gets items
            // in wear order.
            items.Add(SystemDataMgr.Instance.ItemMgr.Find(wear.item_index));
        }
        spawner.SetItems(items);
        character = spawner.Spawn().transform;
    }
}
