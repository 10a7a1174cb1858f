/*
 * Preview tab that respawns the preview only when the requested item set holds something not
 * already shown. spawned_items caches the last set. Unselect and Respawn empty the cache, so the
 * next RespawnPreview always spawns.
 */
using System.Collections.Generic;
using BMNet;
using UnityEngine;

public class ManufacturePreviewTabControl : PreviewTabControl
{
	private Manufacture manufacture;
	protected Dictionary<ItemType, SecureSDataItem> spawned_items = new Dictionary<ItemType, SecureSDataItem>();

	public override void Wake()
	{
		manufacture = GameObject.FindObjectOfType<Manufacture>();
		base.Wake();
	}

	public override void Select()
	{
		manufacture.SetInformation();
		base.Select();
	}
	public override void Unselect()
	{
		ClearPreviewItems();
		base.Unselect();
	}

	public override void RespawnPreview(Dictionary<ItemType, SecureSDataItem> items)
	{
		foreach (SecureSDataItem data in items.Values)
		{
			// One uncached value triggers a single respawn; a set whose values are all cached, or
			// an empty set, spawns nothing.
			if (spawned_items.ContainsValue(data) == false)
			{
				spawned_items.Clear();
				// Copied, so later changes to the caller's dictionary leave the cache unchanged.
				spawned_items = new Dictionary<ItemType, SecureSDataItem>(items);
				base.RespawnPreview(items);
				break;
			}
		}

		return;
	}

	public void ClearPreviewItems()
	{
		spawned_items.Clear();
	}

	public override void Respawn()
	{
		ClearPreviewItems();

		base.Respawn();
	}
}
