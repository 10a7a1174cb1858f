/*
 * Character creation tab that dresses the preview model in one of three equipment sets, chosen by
 * type, and tells the GUI which set is active.
 */
using BMData;
using BMNet;
using Com.Noodle.Service.Api.GameJson;
using dfScriptLite;

public class GenerateTabControl : TabControl
{
    public DummySpawner spawner;
    public CreateCharacterGUI gui;
    public ItemType type;

    public override void Select()
    {
        // Only Disposable, Strong and Legendary pick a set; any other type keeps the spawner's
        // current parts but still spawns and sets WeaponType.
        switch (type)
        {
            case ItemType.Disposable:
                spawner.weapon = gui.g_weapon;
                spawner.head = gui.g_head;
                spawner.upper = gui.g_upper;
                spawner.lower = gui.g_under;
                spawner.gloves = gui.g_gloves;
                spawner.boots = gui.g_boots;
                break;
            case ItemType.Strong:
                spawner.weapon = gui.s_weapon;
                spawner.head = gui.s_head;
                spawner.upper = gui.s_upper;
                spawner.lower = gui.s_under;
                spawner.gloves = gui.s_gloves;
                spawner.boots = gui.s_boots;
                break;
            case ItemType.Legendary:
                spawner.weapon = gui.l_weapon;
                spawner.head = gui.l_head;
                spawner.upper = gui.l_upper;
                spawner.lower = gui.l_under;
                spawner.gloves = gui.l_gloves;
                spawner.boots = gui.l_boots;
                break;
        }

        spawner.Spawn();
        gui.WeaponType = type;
    }

    public override void Unselect()
    {
        // Removes the preview model when leaving the tab.
        spawner.Despawn();
    }
}
