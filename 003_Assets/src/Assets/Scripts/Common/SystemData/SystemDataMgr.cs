/*
 * Keeps one shared set of static-data table managers and fills each from a Unity prefab. Every
 * manager is created along with the singleton and exposed through a read-only property, so all
 * callers share the same objects. Initialize(Object[]) matches each GameObject by name and picks
 * the localize table from a saved language setting. Initialize(GameObject) reads a
 * ComSDataPrefabList component and fills the managers in a fixed order, stopping at the first
 * failure.
 */
using UnityEngine;

public class SystemDataMgr
{
	/// <summary>
	/// Created on first read of Instance; the private constructor means no other code can make a
	/// second one.
	/// </summary>
	private static volatile SystemDataMgr instance;

	/// <summary>
	/// Every manager is built when the singleton is built, so the properties below never return
	/// null, even before Initialize has filled them.
	/// </summary>
	private SDataAchievementMgr			achievementMgr			= new SDataAchievementMgr();
	private SDataActionMgr				playerActionMgr			= new SDataActionMgr();
	/// <summary>
	/// Player and monster data use separate instances of the same manager type, so their tables
	/// stay apart.
	/// </summary>
	private SDataActionMgr				monsterActionMgr		= new SDataActionMgr();
	private SDataMonsterMgr				monsterMgr				= new SDataMonsterMgr();
	private SDataAffectMgr				monsterAffectMgr		= new SDataAffectMgr();
	private SDataAffectMgr				playerAffectMgr			= new SDataAffectMgr();
	private SDataPlayerMgr				playerMgr				= new SDataPlayerMgr();
	private SDataNPCMgr					npcMgr					= new SDataNPCMgr();
	private SDataSkillMgr				playerSkillMgr			= new SDataSkillMgr();
	private SDataItemMgr                itemMgr                 = new SDataItemMgr();
    private SDataRecipeMgr              recipeMgr               = new SDataRecipeMgr();
    private SDataPopupMgr               popupMgr                = new SDataPopupMgr();
	private SDataQuestMgr				questMgr				= new SDataQuestMgr();
    private SDataPremiumShopMgr         premiumMgr              = new SDataPremiumShopMgr();
	private SDataLocalizeMgr			localizeMgr				= new SDataLocalizeMgr();
	
	/// <summary>
	/// Both Initialize overloads set this; only the GameObject overload reads it, to skip work it
	/// has already done.
	/// </summary>
	bool								isInitialized			= false;
	
	private SystemDataMgr ()
	{
	}

	public static SystemDataMgr Instance 
	{ 
		get
		{
			if (SystemDataMgr.instance == null)
			{
				SystemDataMgr.instance = new SystemDataMgr();
			}

			return SystemDataMgr.instance;
		}	
	}

	public SDataAchievementMgr AchievementMgr
	{
		get
		{
			return achievementMgr;
		}
	}

	public SDataActionMgr PlayerActionMgr
	{
		get
		{
			return playerActionMgr;
		}
	}

	public SDataActionMgr MonsterActionMgr
	{
		get
		{
			return monsterActionMgr;
		}
	}

	public SDataMonsterMgr MonsterMgr
	{
		get
		{
			return monsterMgr;
		}
	}

	public SDataAffectMgr MonsterAffectMgr
	{
		get
		{
			return monsterAffectMgr;
		}
	}

	public SDataAffectMgr PlayerAffectMgr
	{
		get
		{
			return playerAffectMgr;
		}
	}

	public SDataPlayerMgr PlayerMgr
	{
		get
		{
			return playerMgr;
		}
	}
	
	public SDataNPCMgr NPCMgr
	{
		get
		{
			return npcMgr;
		}
	}

	public SDataSkillMgr PlayerSkillMgr
	{
		get
		{
			return playerSkillMgr;
		}
	}

    public SDataItemMgr ItemMgr
    {
        get
        {
            return itemMgr;
        }
    }

    public SDataRecipeMgr RecipeMgr
    {
        get
        {
            return recipeMgr;
        }
    }

    public SDataPopupMgr PopupMgr
    {
        get
        {
            return popupMgr;
        }
    }

	public SDataQuestMgr QuestMgr
	{
		get
		{
			return questMgr;
		}
	}

	public SDataPremiumShopMgr PremiumMgr
	{
		get
		{
			return premiumMgr;
		}
	}

	public SDataLocalizeMgr LocalizeMgr
	{
		get
		{
			return localizeMgr;
		}
	}

	public bool IsInitialized
	{
		get
		{
			return isInitialized;
		}
	}

	#region 작업을 한번에 해주기 위한것.

	// 기본적으로 로컬시스템에서 데이터를 다운로드 받아서 사용 하도록 하자.
	public void Initialize(Object[] dataPrefabs)
	{
		// Entries that are not GameObjects are skipped, and a GameObject whose name matches no
		// case below is ignored.
		for (int i=0; i<dataPrefabs.Length; i++)
		{
			if (dataPrefabs[i].GetType() != typeof(GameObject)) continue;
			
			GameObject data = dataPrefabs[i] as GameObject;

			if (data.name.Contains("SystemData_Localize"))
			{
				byte local = (byte)SystemLanguage.English;
				
				// The stored byte is read as a SystemLanguage value that chooses which localize
				// prefab is used.
				SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out local);

				// Korean chooses a prefab whose name contains KR, and any other language chooses
				// EN. For example, with English saved, "SystemData_Localize_KR" is passed over.
				if((SystemLanguage)local == SystemLanguage.Korean)
				{
					if(data.name.Contains("KR"))
						localizeMgr.Initialize(data);
				}
				else
				{
					if(data.name.Contains("EN"))
						localizeMgr.Initialize(data);
				}
				// Localize prefabs go no further, so they never reach the exact-name switch.
				continue;
			}

			// Names must match exactly, case included; "SystemData_Item" matches, but
			// "SystemData_Item(Clone)" falls through.
			switch (data.name)
			{
			case "SystemData_Achievement" :		achievementMgr.Initialize(data);			break;
			case "SystemData_Item" :			itemMgr.Initialize(data);					break;
			case "SystemData_Monster" :			monsterMgr.Initialize(data);				break;
			case "SystemData_MonsterAction" :	monsterActionMgr.Initialize(data);			break;
			case "SystemData_MonsterAffect" :	monsterAffectMgr.Initialize (data);			break;
			case "SystemData_Player" :			playerMgr.Initialize(data);					break;
			case "SystemData_NPC" :				npcMgr.Initialize (data);					break;
			case "SystemData_PlayerAction" :	playerActionMgr.Initialize(data);			break;
			case "SystemData_PlayerAffect" :	playerAffectMgr.Initialize(data);			break;
			case "SystemData_PlayerSkill" :		playerSkillMgr.Initialize(data);			break;
            case "SystemData_Popup" :           popupMgr.Initialize(data);                  break;
			case "SystemData_Quest":			questMgr.Initialize (data);					break;
			case "SystemData_Recipe":			recipeMgr.Initialize (data);				break;
            case "SystemData_PremiumShop":		premiumMgr.Initialize(data);                break;
			}
		}

		// This is set once the loop ends, because the bool results of the manager Initialize calls
		// here are not checked.
		isInitialized = true;
	}
	#endregion

	public bool Initialize(GameObject dataPrefabs)
	{
		// Repeat calls return true at once and leave the managers as they are.
		if (isInitialized) return true;

		// Unity's GetComponent returns null when the component is absent, and reading prefabList's
		// fields below would then throw.
		ComSDataPrefabList prefabList = dataPrefabs.GetComponent<ComSDataPrefabList>();

		// The managers are filled in this order, and the first one that returns false ends the
		// method. Managers filled before it keep their data, and isInitialized stays false, so the
		// next call starts again from the achievement table.
		if (achievementMgr.Initialize (prefabList.achievementPrefab) == false)
			return false;

		if (playerMgr.Initialize(prefabList.playerPrefab) == false)
			return false;

		if (playerActionMgr.Initialize(prefabList.playerActionPrefab) == false)
			return false;

		if (playerSkillMgr.Initialize(prefabList.playerSkillPrefab) == false)
			return false;

		if (playerAffectMgr.Initialize(prefabList.playerAffectPrefab) == false)
			return false;

		if (npcMgr.Initialize (prefabList.npcPrefab) == false)
			return false;

		if (monsterMgr.Initialize(prefabList.monsterPrefab) == false)
			return false;

		if (monsterActionMgr.Initialize(prefabList.monsterActionPrefab)== false)
			return false;

		if (monsterAffectMgr.Initialize(prefabList.monsterAffectPrefab)== false)
			return false;

        if (itemMgr.Initialize(prefabList.itemPrefab) == false)
            return false;

        if (recipeMgr.Initialize(prefabList.recipePrefab) == false)
            return false;

        if (popupMgr.Initialize(prefabList.popupPrefab) == false)
            return false;

        if (questMgr.Initialize (prefabList.questPrefab) == false)
            return false;

        if (localizeMgr.Initialize(prefabList.localizePrefab) == false)
            return false;

		// This is reached only when every manager in the chain above returned true.
		isInitialized = true;

		return true;
	}
}
