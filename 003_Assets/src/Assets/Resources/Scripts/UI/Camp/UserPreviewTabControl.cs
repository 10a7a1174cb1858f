/*
 * Shows a preview character wearing the items of the user held by the scene's BloodPact, and
 * refreshes that information whenever the tab is selected.
 */
using BM;
using BMNet;
using System.Collections.Generic;

public class UserPreviewTabControl : PreviewTabControl
{
    private BloodPact pact;

    public override void Init()
    {
        // Looked up lazily in Init rather than Wake, so Select and Respawn depend on Init having
        // run first.
        if (pact == null)
            pact = UnityEngine.Object.FindObjectOfType<BloodPact>();

        base.Init();
    }

    public override void Select()
    {
        pact.SetInformation();
        base.Select();
    }

    public override void Respawn()
    {
        spawner.Despawn();

        List<SecureSDataItem> items = new List<SecureSDataItem>();
        for (int i = 0, max = pact.User.wear_item.Count; i < max; ++i)
        {
            WearItemData wear = pact.User.wear_item[i];
            items.Add(SystemDataMgr.Instance.ItemMgr.Find(wear.item_index));
        }
        spawner.SetItems(items);
        character = spawner.Spawn().transform;
    }
}
