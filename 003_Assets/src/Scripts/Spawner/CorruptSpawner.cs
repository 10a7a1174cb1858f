/*
 * Spawns a hostile copy of a character as a monster of a Mother group. ImportMapInfo fills the
 * serial number, name and equipment slots, and Init drops the spawner when those are incomplete.
 * Pooling builds a hidden combined character marked as not friendly. Spawn places it, runs the
 * state-driven controller setup, applies buffs and announces it with an event toast. Every Init
 * that gets past the checks sets the Mother's tribe to Nightmare, and a spawner flagged is_main is
 * also recorded.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class CorruptSpawner : MonsterBaseSpawner
{
    public bool is_main = false;
    private long corrupt_sn;
    public List<SecureSDataSkill> buffs = new List<SecureSDataSkill>();

    /// <summary>
    /// Default equipment used when GameCore is not initialized; ImportMapInfo overwrites all six.
    /// </summary>
    public int weapon = 20000;
    public int upper = 31000;
    public int lower = 32000;
    public int head = 30000;
    public int gloves = 33000;
    public int boots = 34000;
    public bool combineSkin = true;

    public Color32 mainColor = Color.red;
    public Color32 rimColor = Color.red;

    public float rimPower = 3f;
    public float rimIntensity = 3f;
    public float intensity = 1f;

    protected CombineCharacter character = new CombineCharacter();
    protected string player_resource = string.Empty;

    private string corrupt_name = string.Empty;
    protected List<WearItemData> items = new List<WearItemData>();

    public override void Init()
    {
        if (GameCore.IsInitialized)
        {
            ///sn이 정상값이 아니라면
            if (corrupt_sn == 0)
            {
                mother = GetComponentInParent<Mother>();
                ///머덜에게는 테 스포너가 필요없으니 사라지게 메시지를 보낸다.
                mother.RemoveUnusedSpawner(this);
                ///그리고 자기 자신은 사라지고 ~~~~~
                Destroy(gameObject);
                return;
            }

            // Online, every slot must be filled by ImportMapInfo. One empty slot, such as no Boots
            // in the worn list, removes this spawner just like a zero serial number.
            if (weapon == 0 || head == 0 || upper == 0 || lower == 0
                || gloves == 0 || boots == 0)
            {
                mother = GetComponentInParent<Mother>();
                mother.RemoveUnusedSpawner(this);
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            // Offline, items is rebuilt from the default slot fields.
            items.Clear();
            WearItemData weaponItem = new WearItemData();
            weaponItem.item_index = weapon;

            items.Add(weaponItem);

            WearItemData headItem = new WearItemData();
            headItem.item_index = head;

            items.Add(headItem);

            WearItemData topItem = new WearItemData();
            topItem.item_index = upper;

            items.Add(topItem);

            WearItemData bottomItem = new WearItemData();
            bottomItem.item_index = lower;

            items.Add(bottomItem);

            WearItemData gloveItem = new WearItemData();
            gloveItem.item_index = gloves;

            items.Add(gloveItem);

            WearItemData bootItem = new WearItemData();
            bootItem.item_index = boots;

            items.Add(bootItem);
        }

        // items must be complete before this call, since the base Init ends in Pooling, which
        // passes items to SetCharacterInfo.
        base.Init();

        if (is_main)
        {
            /// 마지막에 나오는 넘에는 이 필드 값이 참이다.
            /// 기록장에 저장한다. 
            GM.Recorder.AddKeyCorrupt(corrupt_sn);
        }

        mother.Tribe = Tribe.Nightmare;
    }

    public override GameObject Spawn()
    {
        // The base Spawn activates and detaches the instance. SpawnCoroutine then reads controller
        // from it and drives it by curState, so the state set by OnAttack, OnWait, OnEncounter or
        // OnPatrol decides its first action.
        base.Spawn();
        SpawnCoroutine();
        //진동 시키기 
        StartCoroutine(Util.StartVibrate(0.5f, 0.5f, 1.0f));

        if (controller != null)
        {
            // SpawnCoroutine has just reassigned controller from the spawned MonsterController,
            // and this cast expects it to be a ComradeController.
            ComradeController e = controller as ComradeController;

            ///버프도 넣고, 펌ㅡ 백스 캐스팅도 해주고 
            e.SetBuff(buffs);
            e.OnSpawned();

            string[] data = new string[] 
            { 
                string.Format(Util.LocalizedContentsString("JOINCORRUPT"), e.Comrade_Name)
            };
            PlayerHUD.Instance.AddEventToast(data);
        }

        return spawned;
    }

    protected override void Pooling()
    {
        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(weapon);
        // Kept in player_resource; the folder follows the weapon's item type, as
        // Player/<Type>/Comrade.
        player_resource = "Player/" + data.Type + "/Comrade";

        GameObject prefab = ResourcesMgr.LoadResource(player_resource) as GameObject;
        GameObject player = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (player != null)
        {
            // Armor goes to Combine in the order upper, lower, head, gloves, boots.
            spawned = character.Combine(true,false, player, weapon, new int[] { upper, lower, head, gloves, boots });
            spawned.SetActive(true);

            Transform dummy = spawned.transform;
            cachedSpawnedTransform = dummy;
            cachedSpawnedTransform.parent = cachedTransform;
            cachedSpawnedTransform.localPosition = Vector3.zero;
            cachedSpawnedTransform.localRotation = Quaternion.identity;

            ComradeController c = spawned.GetComponent<ComradeController>();
            if (c != null)
            {
                controller = c;

                c.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);

                // Level 1 offline; online, the level FindByExp gives for this character's
                // experience.
                int corrupt_level = 1;
                if (GameCore.IsInitialized)
                {
                    corrupt_level = (int)SystemDataMgr.Instance.PlayerMgr.FindByExp(GM.GetComradeData(corrupt_sn).character_exp).Level;
                }
                c.SetCharacterInfo(corrupt_sn, corrupt_name, corrupt_level, items);
                c.LoadAdditionalData();
                // IsFriend false separates this copy from the friendly companion built the same
                // way.
                c.IsFriend = false;
            }

            // Hidden until Spawn; until then it stays parented at the spawner's origin.
            spawned.SetActive(false);
        }
    }

    public override void ImportMapInfo<T>(T data)
    {
        SpawnComradeData spawn_data = data as SpawnComradeData;
        corrupt_sn = spawn_data.comrade_data.character_sn;
        corrupt_name = spawn_data.comrade_data.character_name;
        // Slots reset to 0 so the first worn item per slot is taken. A slot with no matching item
        // stays 0 and makes an initialized Init remove the spawner.
        weapon = upper = lower = head = gloves = boots = 0;
        items.Clear();

        WearItemData item;
        SecureSDataItem item_data;
        for (int cnt = spawn_data.comrade_data.wear_item.Count, i = 0; i < cnt; i++)
        {
            item = spawn_data.comrade_data.wear_item[i];
            item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
            // Gauntlet, Blade, Lance and Shackle share one weapon slot. For a list of Lance,
            // Upper, Blade, weapon is the Lance and the Blade is skipped. Unlisted types are
            // ignored.
            switch (item_data.Type)
            {
                case ItemType.Gauntlet:
                case ItemType.Blade:
                case ItemType.Lance:
                case ItemType.Shackle:
                    if (weapon == 0)
                    {
                        weapon = item.item_index;
                        items.Add(item);
                    }
                    break;

                case ItemType.Head:
                    if (head == 0)
                    {
                        head = item.item_index;
                        items.Add(item);
                    }
                    break;

                case ItemType.Upper:
                    if (upper == 0)
                    {
                        upper = item.item_index;
                        items.Add(item);
                     }
                    break;

                case ItemType.Lower:
                    if (lower == 0)
                    {
                        lower = item.item_index;
                        items.Add(item);
                    }
                    break;

                case ItemType.Gloves:
                    if (gloves == 0)
                    {
                        gloves = item.item_index;
                        items.Add(item);
                    }
                    break;

                case ItemType.Boots:
                    if (boots == 0)
                    {
                        boots = item.item_index;
                        items.Add(item);
                    }
                    break;
            }
        }
    }
}
