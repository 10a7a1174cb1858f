/*
 * Places a summonable friendly companion, built from a character's imported equipment, behind a
 * tomb-stone pickup. ImportMapInfo fills the character's serial number, name and one item per
 * equipment slot. Init then builds a hidden combined character in Pooling, or removes the whole
 * Picker when the quest level is below minimum_level. OnPicked charges bones, calls Spawn to place
 * the companion, kills the tomb stone and tells the server. Without GameCore initialized, the
 * serialized slot values are used instead and no cost is taken.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class CompanionSpawner : PlayerBaseSpawner
{
    private long companion_sn;
    private PickerSpawnedController tombStone;

    /// <summary>
    /// Typed as MonsterController but holds the ComradeController found in Pooling, which therefore
    /// derives from MonsterController.
    /// </summary>
    protected MonsterController controller;
    public List<SecureSDataSkill> buffs = new List<SecureSDataSkill>();
	
    public int minimum_level = 1;

    public Color32 mainColor = Color.blue;
    public Color32 rimColor = Color.blue;

    public float rimPower = 3f;
    public float rimIntensity = 3f;
    public float intensity = 1f;

    private string companion_name = string.Empty;
    protected List<WearItemData> items = new List<WearItemData>();

    public override void Init()
    {
        base.Init();

        GameMgr game_mgr = Util.GetGameManager();
        
        // Quest levels below minimum_level remove the parent Picker along with this spawner; with
        // minimum_level 3, levels 1 and 2 never show the companion.
        if (game_mgr.QuestLevel < minimum_level)
        {
            Picker parent = GetComponentInParent<Picker>();
            Destroy(parent.gameObject);
            return;
        }

        if( GameCore.IsInitialized )
        {
            //친구 정보가 로드가 완료되었으면 이제 캐릭터를 특정 자리에 스폰해준다. 
           if( companion_sn != 0 )
           {
               // companion_sn is still 0 unless ImportMapInfo set it. In that case nothing is
               // pooled, and the online OnPicked only shows the no-friends toast.
               Pooling();
           }
        }
        else if( !GameCore.IsInitialized )
        {
            ///스킨 정보로 파싱하기 
            WearItemData weaponItem = new WearItemData();
            // Offline, items is built from the slot fields in the order weapon, head, upper,
            // lower, gloves, boots before Pooling, which hands the list to SetCharacterInfo.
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
            Pooling();
        }
 
        SetState(State.None);
    }

    protected virtual void Start()
    {
        tombStone = GetComponentInChildren<PickerSpawnedController>();
        // The tomb stone reports back to this spawner, and OnPicked later kills it through this
        // reference.
        tombStone.Spawner = this;
    }

    public override GameObject Spawn()
    {
        // Needs spawned from Pooling; the instance is detached from the spawner and placed at the
        // cached world position and rotation.
        spawned.SetActive(true);
        cachedSpawnedTransform.parent = null;
        cachedSpawnedTransform.position = cachedPosition;
        cachedSpawnedTransform.rotation = cachedRotation;

        ///컨트롤러가 있다면 
        if (controller != null)
        {
            //컨트롤러 던지고 스포너 등록하고 
            ComradeController e = controller as ComradeController;
            e.Spawner = this;

            e.SetBuff(buffs);
            e.OnSpawned();

            /// 발견했어~
            e.Encounter();

            ///기록장에도 친구 소환했다고 저장 ㅋ
            GM.Recorder.AddSummonCompanion(companion_sn);

            ///이벤트라는 토스트 메시지로 소환했다고 띄워준다. 
            string[] get_item = new string[] 
            { 
                string.Format(Util.LocalizedContentsString("JOINCOMPANION"), e.Comrade_Name)
            };
            PlayerHUD.Instance.AddEventToast(get_item);
        }

        ///진동 시키기 
        StartCoroutine(Util.StartVibrate(0.5f, 0.5f, 1.0f));

        SetState(State.Attack);
        return spawned;
    }

    public override void OnDie()
    {
        Picker parent = GetComponentInParent<Picker>();
        if (parent != null)
        {
            parent.End();
        }
    }

    public override void OnSpawnedEnd()
    {
        // State End comes before Despawn, so the charged path of OnPicked fails its None check and
        // cannot summon again.
        SetState(State.End);
        Despawn();
    }
    public override void Despawn()
    {
        if (controller != null) { controller.OnDespawned(); }
        base.Despawn();
    }

    public void Broken()
    {
        Picker parent = GetComponentInParent<Picker>() as Picker;
        parent.End();
    }

    protected virtual void Pooling()
    {
        SecureSDataItem data = SystemDataMgr.Instance.ItemMgr.Find(weapon);
        // The prefab folder is chosen by the weapon's item type, as Player/<Type>/Comrade.
        GameObject prefab = ResourcesMgr.LoadResource("Player/" + data.Type + "/Comrade") as GameObject;
        GameObject player = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;

        if (player != null)
        {
            // Combine receives the armor in the order upper, lower, head, gloves, boots, unlike
            // the weapon-first order of items.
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

                // The level stays 1 offline; online it is the level FindByExp returns for the
                // companion's character_exp.
                int comrade_level = 1;
                if (GameCore.IsInitialized)
                {
                    comrade_level = (int)SystemDataMgr.Instance.PlayerMgr.FindByExp(GM.GetComradeData(companion_sn).character_exp).Level;
                }
                c.SetCharacterInfo(companion_sn, companion_name, comrade_level, items);
                
                c.LoadAdditionalData();
                //동료는 우리 편임
                c.IsFriend = true;
            }
            // The combined character stays hidden under the spawner until Spawn activates and
            // detaches it.
            spawned.SetActive(false);
        }
    }

    public void VisiblePickerBone()
    {
        PlayerHUD.Instance.VisibleSummonBone();
    }

    public virtual void OnPicked()
    {
        if (GameCore.IsInitialized)
        {
            // A zero serial number only shows the no-friends toast; bones are neither checked nor
            // spent.
            if (companion_sn == 0)
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("NOFRIENDS"));
            }
            else if (Player.Instance.Bone >= SystemDataMgr.Instance.ItemMgr.Find(96001).BuyPrice)
            {
                // A summon runs only from State.None while the game is in Play. Both checks come
                // after the bone check, so a short balance shows the toast even when the summon
                // was already used.
                if (curState != State.None) return;
                if (GM != null && GM.CurProcess != GameMgr.GameProcess.Play) return;

                Spawn();

                if (tombStone != null)
                {
                    tombStone.HP.KillMySelf(false);
                }

                // Spawn set the state to Attack; this replaces it with Encounter, the state left
                // after a pick.
                SetState(State.Encounter);

                //소환 토템 소환했다고 서버에게 알려주기 
                if (GameCore.IsInitialized)
                {
                    WebController.Instance.UseConsumable(BMNet.ItemType.Summon, TradeType.ETC_COST, null);
                }
            }
            else
            {
                PlayerHUD.Instance.AddToast(Util.LocalizedContentsString("SHORTAGEBONE"));
            }
        }
        else
        {
            // Offline, the companion is summoned with no cost, no state check and no server
            // report.
            Spawn();

            if (tombStone != null)
            {
                tombStone.HP.KillMySelf(false);
            }
            SetState(State.Encounter);
        }
    }

    public override void ImportMapInfo<T>(T data)
    {
        SpawnComradeData spawn_data = data as SpawnComradeData;
        companion_sn = spawn_data.comrade_data.character_sn;
        companion_name = spawn_data.comrade_data.character_name;

        // All slots are zeroed and items cleared first, because each slot below only takes an item
        // while it is still 0.
        weapon = upper = lower = head = gloves = boots = 0;
        items.Clear();

        WearItemData item;
        SecureSDataItem item_data;
        // Each worn item is classified by its ItemMgr type. The first item per slot wins, later
        // ones are skipped, and types outside these cases are ignored. For a list of Blade, Head,
        // Lance, weapon is the Blade's index, head is the Head's, and items holds those two.
        for (int cnt = spawn_data.comrade_data.wear_item.Count, i = 0; i < cnt; i++)
        {
            item = spawn_data.comrade_data.wear_item[i];
            item_data = SystemDataMgr.Instance.ItemMgr.Find(item.item_index);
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
