/*
 * Prepares a friendly companion NPC chosen by quest level. Init looks up the NPC row and copies
 * its level, equipment indices, item list and optional buff. Pooling then builds the character
 * once and leaves it inactive under this spawner. The NPC only enters play when OnPicked sets the
 * Attack state and Spawn shows the character at the cached pose and starts its combat. Die and end
 * events go to the parent Mother before the base handling runs.
 */
using UnityEngine;
using System.Collections.Generic;

using BMNet;

public class NPCSpawner : CompanionSpawner
{
	private int level;
	private Mother mother;
	public int[] npc = new int[5];
	private string npc_name = string.Empty;

	/// <summary>
	/// This override is empty and does not call the base Start, so all setup waits for Init.
	/// </summary>
	protected override void Start()
	{
	}

	public override void Init()
	{
		mother = GetComponentInParent<Mother>(); // mother의 Spawner List에서 제외시킨다.
		
		GameMgr GM = Util.GetGameManager();
		int index = npc[GM.QuestLevel - 1];

		if(index == 0)
		{
			mother.RemoveUnusedSpawner(this);
			
			Destroy(gameObject);
			return;
		}

		SecureSDataNPC data = SystemDataMgr.Instance.NPCMgr.Find(index);
		if(data == null)
		{
			mother.RemoveUnusedSpawner(this);
			
			Destroy(gameObject);
			return;
		}

        npc_name = Util.LocalizedNameString(index.ToString());
		level = data.Level;
		weapon = data.Weapon;
		head = data.Head;
		upper = data.Upper;
		lower = data.Lower;
        gloves = data.Gloves;
        boots = data.Boots;

        // Each NPC item becomes a WearItemData with its index and numeric type. It is appended to
        // the inherited items list, which Pooling later passes to SetCharacterInfo.
        List<SecureSDataItem> items = SystemDataMgr.Instance.NPCMgr.GetNPCItems(index);
        int cnt = items.Count;
        for (int i = 0; i < cnt; i++)
		{
            SecureSDataItem item = items[i];

            WearItemData itemData = new WearItemData();
            itemData.item_index = item.Index;
            itemData.item_type = (int)item.Type;
			
            this.items.Add(itemData);
		}

        buffs.Clear();
        // A buff type of None adds nothing; any other type looks up the player skill of that type,
        // with the literal 999 as second argument.
        if (data.Buff != SkillType.None)
        {
            buffs.Add(SystemDataMgr.Instance.PlayerSkillMgr.Find(data.Buff, 999));
        }
		
        // The order matters: the cached pose must exist before Pooling places the built character,
        // and State.None keeps the NPC out of play until OnPicked.
        SetCachedTransform();	
        Pooling();

        SetState(State.None);
	}
	
	public override GameObject Spawn()
    {
		spawned.SetActive(true);
		
		cachedSpawnedTransform.parent = null;
		cachedSpawnedTransform.position = cachedPosition;
		cachedSpawnedTransform.rotation = cachedRotation;

        if (controller != null)
        {
            ComradeController comradeController = controller as ComradeController;

            comradeController.Spawner = this;
            comradeController.SetBuff(buffs);
            comradeController.OnSpawned();
            comradeController.StartCombat();
        }

		return spawned;
	}

	protected override void Pooling()
	{
        SecureSDataItem item = SystemDataMgr.Instance.ItemMgr.Find(weapon);

        // The weapon's item type picks the Comrade prefab folder, so the weapon index must exist
        // in the item table.
        GameObject prefab = ResourcesMgr.LoadResource("Player/" + item.Type + "/Comrade") as GameObject;
		GameObject characterObject = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
		if(characterObject != null)
		{
			spawned = character.Combine(true, false, characterObject, weapon, new int[] {upper, lower, head, gloves, boots});
		}

		if(spawned != null)
		{
			spawned.SetActive(true);
			cachedSpawnedTransform = spawned.transform;
			cachedSpawnedTransform.parent = cachedTransform;
			cachedSpawnedTransform.position = cachedPosition;
			cachedSpawnedTransform.rotation = cachedRotation;

			ComradeController comradeController = spawned.GetComponent<ComradeController>();
			if(comradeController != null)
			{
				controller = comradeController;
				comradeController.SetRimMaterial(mainColor, rimColor, rimPower, rimIntensity, intensity);
				comradeController.SetCharacterInfo(-1, npc_name, level, items);
                comradeController.LoadAdditionalData();

                comradeController.IsFriend = true;
			}
			// The character is switched off after setup, so it stays hidden as a child of the
			// spawner until Spawn detaches it.
			spawned.SetActive(false);
		}
	}

    public override void OnSpawnedDie()
    {
        mother.DieSpawner(this);

        base.OnSpawnedDie();
    }

    public override void OnSpawnedEnd()
    {
        mother.EndSpawner(this);

        base.OnSpawnedEnd();
    }

    public override void OnPicked()
    {
        SetState(State.Attack);
        Spawn();
    }

    public override void ImportMapInfo<T>(T data)
	{
	}
}
