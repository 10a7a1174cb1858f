/*
 * Runs one game scene from setup to exit. Awake prepares resources and lights, then builds the
 * level from the static server data in quest or salvation, and spawns the local player. Start
 * picks an intro for the quest type, and OnStart moves the state to Play. Registered players,
 * enemies and key monsters report deaths back here. Those reports end the run through a success or
 * fail request to WebController, whose callback shows a result popup. ExitGame then either retries
 * the same quest or returns to the camp scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameMgr : MonoBehaviour
{
	/// <summary>
	/// Serializable so its colour and lighting values can be edited in the inspector; every colour
	/// defaults to white.
	/// </summary>
	[System.Serializable]
	public class SkinMaterial
	{
		public Color32 mainColor = Color.white;
		public Color32 specularColor = Color.white;
		public Color32 reflectionColor = Color.white;
		public float shininess = 0.2f;
    	public float intensity = 1.0f;
	}

	public GameObject systemDataPrefabAll;

	// Music list
	public BGM_Priority defaultBGM = new BGM_Priority("BGM_Map_01", 0);
    public BGM_Priority deadBGM = new BGM_Priority("BGM_Dead_01", 1100);
    public BGM_Priority endingBGM = new BGM_Priority("BGM_Ending_01", 1200);

	// Spawn point
	public PlayerSpawner playerSpawner;

	// Explosive prefab
	public Transform explosivePrefab;

	// Explosive
	private Explosive explosive = null;

	// Skin materials
	public SkinMaterial playerMaterial;
	public SkinMaterial monsterMaterial;
	public bool showAction;

	// Comrade list
	private List<BMNet.CharacterData> comrades = new List<BMNet.CharacterData>();

	// Background sound manager
	private BGMMgr bgmMgr = new BGMMgr();

	// Quest record
	public static BMNet.Res_CreateQuest quest = null;
	/// <summary>
	/// These three are static so that data set before this scene loads, such as by OnRetryQuest, is
	/// available in Awake; ExitGame clears quest and salvation.
	/// </summary>
	public static BMNet.Res_BloodPactMatchStart salvation = null;
	public static SDataQuest quest_data = null;
	// 회복약 횟수
	private int recovery = 0;
	// 부활 횟수
	private int revive = 0;

	/// <summary>
	/// delta_time holds the fraction of a second not yet counted, while elapsed_time counts whole
	/// seconds of play against limit_time.
	/// </summary>
	private float delta_time = 0.0f;
	private double elapsed_time = 0.0f;
	private double limit_time = 0f;
	private System.DateTime start_time;
	private QuestRecorder recorder = new QuestRecorder();
	private BMNet.Res_SuccessQuest reward = null;

	// Game state
	public enum GameProcess
	{
		None = 0,
		WaitStart,
		Play,
		Pause,
		WaitEnd,
		End,
	}
	private GameProcess curProcess = GameProcess.None;
	private bool playerDie = false;

	// Player & enemy list
	private List<MoveController> players = new List<MoveController>();
	private List<MonsterController> enemies = new List<MonsterController>();

	// Key monster list
	private List<Mother> key_mothers = new List<Mother>();
	/// <summary>
	/// Seconds shown in the end-of-quest countdown; SuccessQuest decrements it once per second.
	/// </summary>
	private int wait_endtime = 5;

	// System
	private List<MecanimEventData> eventDataSources = new List<MecanimEventData>();
	
	public int QuestLevel { get { return quest_data.QuestLevel; } }
	public Explosive Explosive { get { return explosive; } }
	public int Recovery { get { return recovery; } set { recovery = value; } }
	public int Revive { get { return revive; } set { revive = value; } }
	public double ElapsedTime { get { return elapsed_time; } }
	public List<BMNet.CharacterData> Comrades { get { return comrades; } }
	public BMNet.Res_SuccessQuest Reward { get { return reward; } }
	public GameProcess CurProcess { get { return curProcess; } }
	/// <summary>
	/// True in every state except Play, and also during Play while the local player is dead and
	/// waiting on revive.
	/// </summary>
	public bool IsSuspend { get { return CurProcess != GameProcess.Play || playerDie; } }
	public QuestRecorder Recorder { get { return recorder; } }
	public PlayerController LocalPlayer { get { return localPlayer; } }
	public List<MoveController> Players { get { return players; } }
	public List<MonsterController> Enemies { get { return enemies; } }

	void OnEnable()
	{
		// Falls back to the first PlayerSpawner in the scene when none was assigned in the
		// inspector.
		if(playerSpawner == null) playerSpawner = GameObject.FindObjectOfType(typeof(PlayerSpawner)) as PlayerSpawner;
	}

	void Awake()
	{
		// Resources are unloaded and pools reset before system data is loaded, so nothing from a
		// previous scene stays cached.
		ResourcesMgr.UnLoadAll();
		Pools.Initialize();

		// If system data fails to load, setup stops here: curProcess stays None and no level or
		// player is created.
		if(!SystemDataMgr.Instance.Initialize(systemDataPrefabAll))
		{
			return;
		}

        if(explosivePrefab != null)
        {
            Transform clone = GameObject.Instantiate(explosivePrefab) as Transform;
            if(clone != null)
            {
                explosive = clone.GetComponent<Explosive>();
            }
        }

        // With lighting on but shadows off, lights keep working and only lose shadows; with
        // lighting off, every light is disabled.
        if (GameCore.useLight)
        {
            if (!GameCore.useShadow)
            {
                Light[] light_array = GameObject.FindObjectsOfType(typeof(Light)) as Light[];
                foreach (Light light in light_array)
                {
                    light.shadows = LightShadows.None;
                }
            }
        }
        else
        {
            Light[] light_array = GameObject.FindObjectsOfType(typeof(Light)) as Light[];
            foreach (Light light in light_array)
            {
                light.enabled = false;
            }
        }

        // Any fog volume found is always removed, whatever the light settings are.
        FogVolume fog_volume = GameObject.FindObjectOfType(typeof(FogVolume)) as FogVolume;
        if (fog_volume != null)
        {
            GameObject.Destroy(fog_volume.gameObject);
        }

        // Quest and Prologue build the level from quest; every other quest type builds it from
        // salvation. Without GameCore, CreateQuest only spawns the player.
        if(GameCore.IsInitialized)
        {
            if (quest_data.QuestType == BMNet.QuestType.Quest || quest_data.QuestType == BMNet.QuestType.Prologue)
            {
                CreateQuest();
            }
            else
            {
                CreateSalvation();
            }
        }
        else
        {
            CreateQuest();
        }
        System.GC.Collect();

        // WaitStart keeps IsSuspend true until the intro calls OnStart.
        curProcess = GameProcess.WaitStart;
	}

	void Start()
	{
        // Event data registered before Start is passed on as one array and the list is cleared;
        // sources added later stay in the list and are not passed on here.
        MecanimEventManager.SetEventDataSource(eventDataSources.ToArray());
        eventDataSources.Clear();

		if(GameCore.IsInitialized)
		{
			// The intro depends on quest type. Prologue fades in after 10 seconds with a popup.
			// Quest holds the screen opaque until the server confirms the start in OnStartQuest.
			// Other types fade in after 2 seconds. Without GameCore, the fade starts at once.
			if(quest_data.QuestType == BMNet.QuestType.Prologue) 
			{
				playerSpawner.PlayStartAnimation();
				StartCoroutine(PlayerHUD.Instance.FadeIn(10f, 2f, OnStart));
				Popup popup = PopupMgr.AddPopup(PopupType.PROLOGUE, OnPrologue);
				popup.SetData<string>(Util.LocalizedContentsString("PROPHECY"));
			}
			else if(quest_data.QuestType == BMNet.QuestType.Quest) 
			{
				PlayerHUD.Instance.fade.Opacity = 1;
				PlayerHUD.Instance.SetRemainTime(limit_time);
				WebController.Instance.StartQuest(OnStartQuest);
			}
			else
			{
				StartCoroutine(PlayerHUD.Instance.FadeIn(2f, 2f, OnStart));
			}
		}
		else
		{
			StartCoroutine(PlayerHUD.Instance.FadeIn(0f, 2f, OnStart));
		}

        // 볼륨
        Util.SetVolume();

        this.PlayBGM(this, this.defaultBGM.audio_id, this.defaultBGM.priority);
    }

	private void OnReportAbuse(object data)
	{
		
	}

    public void AddMecanimEventData(MecanimEventData event_data)
    {
        // Duplicate registrations are ignored, so each source is handed over once.
        if (!eventDataSources.Contains(event_data))
        {
            eventDataSources.Add(event_data);
        }
    }

	/// <summary>
	/// Called when the fade-in ends; only server-backed Quest runs are timed.
	/// </summary>
	private void OnStart()
	{
		curProcess = GameProcess.Play;
		if(GameCore.IsInitialized && quest_data.QuestType == BMNet.QuestType.Quest)
		{
			StartCoroutine(CheckTime());
		}
	}

	private void OnPrologue(bool is_ok)
	{

	}

	/// <summary>
	/// Callback for WebController.StartQuest; the intro and the start message only run while
	/// quest_data is still set.
	/// </summary>
	private void OnStartQuest<T>(T data)
	{
		if(quest_data != null) 
		{
			playerSpawner.PlayStartAnimation();
			StartCoroutine(PlayerHUD.Instance.FadeIn(2f, 2f, OnStart));
			GameCore.SendStartQuest(quest_data.QuestType);
		}
	}

	/// <summary>
	/// Counts down once per frame, and only while in Play with the player alive. For example, with
	/// frames of 0.6 s, delta_time goes 0.6 then 1.2; at 1.2 it passes 1, drops to 0.2, and
	/// elapsed_time becomes 1. The loop ends on death, on WaitEnd or End, or after a timeout kill.
	/// </summary>
	IEnumerator CheckTime()
	{
		while(true)
		{
			if(CurProcess == GameProcess.Play)
			{
				// When the player is dead, the loop ends; RevivePlayer starts a new one after a
				// revive.
				if(localPlayer.HP.IsAlive)
				{
					delta_time += Time.deltaTime;
					if(delta_time > 1f)
					{
						delta_time -= 1f;
						elapsed_time += 1f;
						PlayerHUD.Instance.SetRemainTime(limit_time - elapsed_time);
					}

					// On timeout the fail message is sent and the living player is killed, so
					// OnPlayerDie goes on to the usual revive or fail path.
					if(elapsed_time >= limit_time) 
					{
						GameCore.SendFailQuest("Timeover");
						if(localPlayer != null && localPlayer.HP.IsAlive)
						{
							localPlayer.HP.KillMySelf(false);
							break;
						}
					}
				}
				else
				{
					break;
				}
			}
			else if(curProcess == GameProcess.WaitEnd ||
				 	curProcess == GameProcess.End)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Matches each scene spawner to server data by UID and spawner type. It checks items, then
	/// monsters, then bosses, then comrades, and the first match wins because of the imported flag.
	/// Spawners with no match still get Init with their own settings.
	/// </summary>
	private void CreateQuest()
	{
		if(GameCore.IsInitialized) 
		{
			// Limits come from quest data and counts from the server quest response, so both
			// statics must be set before Awake.
			limit_time = (double)quest_data.LimitTime;
			revive = quest.revive_count;
			recovery = quest.recovery_count;
			
			Spawner[] spawner_array = GameObject.FindObjectsOfType(typeof(Spawner)) as Spawner[];
			foreach(Spawner spawner in spawner_array)
			{
				bool imported = false;

				for(int i=0, length=quest.item_data.Count; !imported && i<length; ++i)
				{
					BMNet.SpawnItemBoxData item_data = quest.item_data[i];
					if(spawner.UID == item_data.uid && 
					   item_data.spawner_type == BMNet.SpawnerType.Item)
					{
						spawner.ImportMapInfo<BMNet.SpawnItemBoxData>(item_data);
						spawner.Init();
						imported = true;
					}
				}

				for(int i=0, length=quest.monster_data.Count; !imported && i<length; ++i)
				{
					BMNet.SpawnMonsterData item_data = quest.monster_data[i];
					if(spawner.UID == item_data.uid &&
					   item_data.spawner_type == BMNet.SpawnerType.Mosnter)
					{
						spawner.ImportMapInfo<BMNet.SpawnMonsterData>(item_data);
						spawner.Init();
						imported = true;
					}
				}

				for(int i=0, length=quest.boss_data.Count; !imported && i<length; ++i)
				{
					BMNet.SpawnBossData item_data = quest.boss_data[i];
					if(spawner.UID == item_data.uid &&
					   item_data.spawner_type == BMNet.SpawnerType.Boss)
					{
						spawner.ImportMapInfo<BMNet.SpawnBossData>(item_data);
						spawner.Init();
						imported = true;
					}
				}

				for(int i=0, length=quest.comrade_data.Count; !imported && i<length; ++i)
				{
					BMNet.SpawnComradeData item_data = quest.comrade_data[i];
					if(spawner.UID == item_data.uid &&
						(item_data.spawner_type == BMNet.SpawnerType.Corrupt ||
						 item_data.spawner_type == BMNet.SpawnerType.Companion))
					{
						// Comrades are also stored in the comrades list so that GetComradeData can
						// find them by serial number later.
						comrades.Add(item_data.comrade_data);
						spawner.ImportMapInfo<BMNet.SpawnComradeData>(item_data);
						spawner.Init();
						imported = true;
					}
				}

				if(!imported)
				{
					spawner.Init();
				}
			}
		}

		Player equipedInfo = Player.Instance;
		if(equipedInfo != null)
        {
			// NewGame runs before spawning; OnDestroy pairs it with EndGame.
			equipedInfo.NewGame();
			// Equipped items go to the spawner only for server runs, before Spawn is called.
			if(GameCore.IsInitialized) playerSpawner.SetItems(equipedInfo.InvenMgr.GetEquippedItemsData());
			localPlayer = SpawnPlayer(0);
            if (localPlayer != null)
            {
                CameraMan pman_view = Camera.main.GetComponent<CameraMan>();
                if (pman_view != null)
                {
                    localPlayer.SetCameraMan(pman_view);
                }
            }
        }
	}

	/// <summary>
	/// Same flow as CreateQuest, but only comrade or corrupt entries from salvation are matched,
	/// and revive and recovery counts are left as they are.
	/// </summary>
	private void CreateSalvation()
	{
		if(GameCore.IsInitialized) 
		{
			limit_time = (double)quest_data.LimitTime;
			
			Spawner[] spawner_array = GameObject.FindObjectsOfType(typeof(Spawner)) as Spawner[];
			foreach(Spawner spawner in spawner_array)
			{
				bool imported = false;

				for(int i=0, length=salvation.corrupt_data.Count; !imported && i<length; ++i)
				{
					BMNet.SpawnComradeData item_data = salvation.corrupt_data[i];
					if(spawner.UID == item_data.uid &&
						(item_data.spawner_type == BMNet.SpawnerType.Corrupt ||
						 item_data.spawner_type == BMNet.SpawnerType.Companion))
					{
						comrades.Add(item_data.comrade_data);
						spawner.ImportMapInfo<BMNet.SpawnComradeData>(item_data);
						spawner.Init();
						imported = true;
					}
				}

				if(!imported)
				{
					spawner.Init();
				}
			}
		}

		Player equipedInfo = Player.Instance;
		if(equipedInfo != null)
		{
			equipedInfo.NewGame();
			if(GameCore.IsInitialized) playerSpawner.SetItems(equipedInfo.InvenMgr.GetEquippedItemsData());
			localPlayer = SpawnPlayer(0);
			if(localPlayer != null)
			{
                CameraMan pman_view = Camera.main.GetComponent<CameraMan>();
                if(pman_view != null)
                {
                    localPlayer.SetCameraMan(pman_view);
                }
			}
		}
	}

	PlayerController localPlayer = null;
	/// <summary>
	/// Returns null when there is no spawner, the spawn fails, or the clone has no
	/// PlayerController; otherwise the controller is added to players.
	/// </summary>
	public PlayerController SpawnPlayer(int uid)
	{
		if(playerSpawner != null)
		{
			GameObject clone = playerSpawner.Spawn();
			if(clone != null)
			{
				PlayerController conrtroller = clone.GetComponent<PlayerController>();
				if(conrtroller != null)
				{
					RegisterPlayer(conrtroller);
					return conrtroller;
				}
			}
		}
		return null;
	}

	void OnDestroy()
	{
		Player equippedInfo = Player.Instance;
		if(equippedInfo != null)
		{
			equippedInfo.EndGame();
		}
	}

	/// <summary>
	/// Pausing freezes Time.timeScale, which also stops the Time.deltaTime that CheckTime adds up.
	/// It only works from Play, and Resume only works from Pause.
	/// </summary>
	public void Pause()
	{
		if(CurProcess != GameProcess.Play) return;

		Time.timeScale = 0f;
		curProcess = GameProcess.Pause;
	}

	public void Resume()
	{
		if(CurProcess != GameProcess.Pause) return;

		Time.timeScale = 1f;
		curProcess = GameProcess.Play;
	}

#region Entity Management

	public void RegisterEnemy(MonsterController enemy)
	{
		// Once the run is ending, new enemies are despawned at once instead of being tracked.
		if(CurProcess == GameProcess.WaitEnd || CurProcess == GameProcess.End)
		{
			enemy.OnDespawned();
			return;
		}

		if(!enemies.Contains(enemy))
		{
			enemies.Add(enemy);
		}
	}

	public void RemoveEnemy(MonsterController enemy)
	{
		if(enemies.Contains(enemy))
		{
			enemies.Remove(enemy);
		}
	}

	public void RegisterPlayer(MoveController player)
	{
		if(!players.Contains(player))
		{
			players.Add(player);
		}
	}

	public void RemovePlayer(MoveController player)
	{
		if(players.Contains(player))
		{
			players.Remove(player);
		}
	}

	public void RegisterKeyMother(Mother mother)
	{
		if(!key_mothers.Contains(mother))
		{
			key_mothers.Add(mother);
		}
	}
	/// <summary>
	/// Removes a key monster and looks for another remaining one of the same Tribe. If none is
	/// left, has_tribe stays true and every enemy of that tribe gets OnPlayerSuccess. When the last
	/// key monster dies, the state moves to WaitEnd.
	/// </summary>
	public void KeyMotherDie(Mother mother)
	{
		if(key_mothers.Contains(mother))
		{
			key_mothers.Remove(mother);
			bool has_tribe = true;
			for(int i=0, length=key_mothers.Count; i<length; i++)
			{
				Mother movher = key_mothers[i];
				if(movher.Tribe == mother.Tribe) 
				{
					has_tribe = false;
				}
			}

			if(has_tribe)
			{
				for(int i=0, length=enemies.Count; i<length; i++)
				{
					MonsterController enemy = enemies[i];
					if(mother.Tribe == enemy.Tribe) 
					{
						enemy.OnPlayerSuccess();	
					}
				}
			}

			if(key_mothers.Count == 0)
			{
				curProcess = GameProcess.WaitEnd;
			}
		}
	}
	/// <summary>
	/// Acts only once no key monsters remain. Quest and Prologue go through the timed SuccessQuest
	/// countdown. Salvation ends at once, and the End check keeps repeat calls from sending the
	/// request twice.
	/// </summary>
	public void KeyMotherEnd()
	{
		if(key_mothers.Count == 0 && GameCore.IsInitialized)
		{
			if (quest_data.QuestType == BMNet.QuestType.Quest || quest_data.QuestType == BMNet.QuestType.Prologue)
            {
				curProcess = GameProcess.WaitEnd;
				StartCoroutine(SuccessQuest());
			}
			else
			{
				if (curProcess != GameProcess.End)
				{
					curProcess = GameProcess.End;
                    List<Achievement> achievements = new List<Achievement>();
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                    if (achievement_mgr != null)
                    {
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, quest_data.QuestType, true));
                    }
                    WebController.Instance.EndSalvation(true, comrades, recorder, achievements, OnEndSalvation);
                    // The salvation success message is sent only when comrades were imported.
                    if (comrades.Count > 0)
                    {
                        GameCore.SendSuccessSalvation(ElapsedTime);
                    }
				}
			}
		}
	}

	/// <summary>
	/// With wait_endtime 5, toasts show 5, 4, 3, 2, 1 one second apart, and the success request
	/// goes out on the sixth pass. The loop stops early if the state leaves WaitEnd.
	/// </summary>
	IEnumerator SuccessQuest()
	{
		PopupMgr.CancelRevive();

		while(curProcess == GameProcess.WaitEnd)
		{
			if(wait_endtime != 0)
			{
				string format = Util.LocalizedContentsString("EndGameTimer");
				string toast = string.Format(format, wait_endtime);
				PlayerHUD.Instance.AddToast(toast);
			}
			else
			{
				// Setting End before the request stops any other path from also sending a result.
				if(GameCore.IsInitialized && curProcess != GameProcess.End)
				{
					curProcess = GameProcess.End;
                    List<Achievement> achievements = new List<Achievement>();
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                    if (achievement_mgr != null)
                    {
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, quest_data.QuestType, true));
                    }
					
                    WebController.Instance.SuccessQuest(recorder, achievements, OnSuccessQuest);
					GameCore.SendSuccessQuest(ElapsedTime);
				}
				break;
			}

			wait_endtime--;
			yield return new WaitForSeconds(1f);
		}
	}

	public void OnNPCDie()
	{
		FailQuest();
	}
	/// <summary>
	/// Only runs in Play, so a result already sent or a paused game cannot trigger a second fail
	/// request.
	/// </summary>
	private void FailQuest()
	{
		if(GameCore.IsInitialized && curProcess == GameProcess.Play) 
		{
			curProcess = GameProcess.End;

            List<Achievement> achievements = new List<Achievement>();
            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
            if (achievement_mgr != null)
            {
                achievements.AddRange(achievement_mgr.OnEndQuest(recorder, quest_data.QuestType, false));
            }

            WebController.Instance.FailQuest(recorder, achievements, OnFailQuest);
		}
	}

	/// <summary>
	/// Server success callback: applies achievement updates, shows the result popup whose close
	/// calls ExitGame, then announces newly unlocked quests.
	/// </summary>
	private void OnSuccessQuest<T>(T data) 
	{
        BMNet.Res_SuccessQuest retval = (data as BMNet.Res_SuccessQuest);
        OnSuccess(retval.achieve_update_datas);

		PopupMgr.CancelRevive();

		Popup popup = PopupMgr.AddPopup(PopupType.QUESTSUCCESS, ExitGame);
        popup.SetData<T>(data);

		OnEndQuest();

        Dictionary<int, int> buffer = null;
        // A toast is queued for each quest that follows this one only if the saved record has no
        // entry for this quest index, or its saved level is below the level just cleared.
        // Replaying an already cleared level announces nothing.
        SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out buffer);
        int level = 0;
        if (buffer != null && buffer.TryGetValue(quest_data.Index, out level))
        {
            if(level < quest_data.QuestLevel)
            {
                foreach (SDataQuest data2 in SystemDataMgr.Instance.QuestMgr.dataList.Values)
                {
                    if (data2.PrevIndex == quest_data.Index && data2.PrevLevel == quest_data.QuestLevel)
                    {
                        CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST"), string.Format(Util.LocalizedNameString(data2.Index.ToString()), Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", data2.QuestLevel)))));
                    }
                }
            }
        }
        else
        {
            foreach (SDataQuest data2 in SystemDataMgr.Instance.QuestMgr.dataList.Values)
            {
                if (data2.PrevIndex == quest_data.Index && data2.PrevLevel == quest_data.QuestLevel)
                {
                    CampMgr.toasts.Enqueue(string.Format(Util.LocalizedContentsString("OPENQUEST"), string.Format(Util.LocalizedNameString(data2.Index.ToString()), Util.LocalizedNameString(Util.AppendString("QUESTLEVEL", data2.QuestLevel)))));
                }
            }
        }
	}

	private void OnFailQuest<T>(T data) 
	{
        BMNet.Res_FailQuest retval = (data as BMNet.Res_FailQuest);
        OnFail(retval.achieve_update_datas);

		PopupMgr.AddPopup(PopupType.QUESTFAIL, ExitGame);

		OnEndQuest();
	}

	/// <summary>
	/// Shared ending for every result callback: it plays the ending music, stops any running
	/// recording and fixes the state at End.
	/// </summary>
	private void OnEndQuest()
	{
		PlayBGM(this, endingBGM.audio_id, endingBGM.priority);
		if(GameCore.IsRecording())
		{
			GameCore.StopRecord (true);
		}
		curProcess = GameProcess.End;
	}

	private void OnEndSalvation<T>(T data)
	{
		BMNet.Res_BloodPactMatchEnd retval = (data as BMNet.Res_BloodPactMatchEnd);
		// Sorting by the bool is_key puts non-key comrades first and key comrades last, because
		// false compares below true.
		retval.comrade_datas.Sort(delegate(BMNet.PvpComradeData x, BMNet.PvpComradeData y) { return x.is_key.CompareTo(y.is_key); });

		if (retval.is_win) 
		{
            OnSuccess(retval.achieve_update_datas);
			Popup popup = PopupMgr.AddPopup(PopupType.SALVATIONSUCCESS, ExitGame);
			popup.SetData<BMNet.Res_BloodPactMatchEnd>(retval);
		} 
		else 
		{
            OnFail(retval.achieve_update_datas);
			Popup popup = PopupMgr.AddPopup(PopupType.SALVATIONFAIL, ExitGame);
			popup.SetData<BMNet.Res_BloodPactMatchEnd>(retval);
		}

		OnEndQuest();
	}

    /// <summary>
    /// Achievement updates are applied only when the list is not empty; OnFail passes its list on
    /// without that check.
    /// </summary>
    private void OnSuccess(List<BMNet.MyAchievementData> update_datas)
    {
        if (update_datas.Count > 0)
        {
            AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
            if (achievement_mgr != null)
            {
                achievement_mgr.UpdateAchievements(update_datas);
            }
        }

        for (int i = 0, length = players.Count; i < length; ++i)
        {
            MoveController player = players[i];
            player.OnPlayerSuccess();
        }
    }

    private void OnFail(List<BMNet.MyAchievementData> update_datas)
    {
        AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
        if (achievement_mgr != null)
        {
            achievement_mgr.UpdateAchievements(update_datas);
        }

        for (int i = 0, length = players.Count; i < length; ++i)
        {
            MoveController player = players[i];
            player.OnPlayerFail();
        }
        for (int i = 0, length = enemies.Count; i < length; ++i)
        {
            MonsterController enemy = enemies[i];
            enemy.OnPlayerFail();
        }
    }

	#endregion // Entity Management

	/// <summary>
	/// The static server responses are cleared first. If confirmed, the same quest index and level
	/// are requested again, and quest_data is kept for that. Otherwise quest_data is cleared and
	/// the camp scene loads.
	/// </summary>
	public void ExitGame(bool is_ok = false)
	{
		GameMgr.quest = null;
        GameMgr.salvation = null;

		Time.timeScale = 1f;
		if(GameCore.IsInitialized)
		{
			if(is_ok)
			{
				CampMgr.toasts.Clear();
				WebController.Instance.CreateQuest(quest_data.Index, (byte)quest_data.QuestLevel, OnRetryQuest);
			}
			else
			{
				quest_data = null;
				SceneMgr.Instance.PushScene(SCENE_ID.Scene_Camp);
			}
		}
	}

    /// <summary>
    /// Stores the new quest response before reloading the game scene, so Awake of the next GameMgr
    /// reads it.
    /// </summary>
    private void OnRetryQuest<T>(T data)
    {
        quest = data as BMNet.Res_CreateQuest;
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Game, GameMgr.quest_data.Scene);
    }

	/// <summary>
	/// Only handled during Play. Quest offers a revive while ReviveCount is under ReviveLimit, and
	/// otherwise fails. Prologue ends with a popup. Other types end the salvation as a loss.
	/// Without GameCore, a revive popup is always offered.
	/// </summary>
	public void OnPlayerDie()
	{
		if(CurProcess != GameProcess.Play) 
		{
			return;
		}

		playerDie = true;
		PlayerHUD.Instance.ClearToast();
		if(GameCore.IsInitialized)
		{
			if(quest_data.QuestType == BMNet.QuestType.Quest)
			{
				if(recorder.ReviveCount < quest_data.ReviveLimit)
				{
					Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
					StopCoroutine(CheckTime());
					popup.SetData<List<BMNet.ItemData>>(recorder.DropItems);
				}
				else
				{
					RevivePlayer(false);
				}
			}
			else if(quest_data.QuestType == BMNet.QuestType.Prologue)
			{
				curProcess = GameProcess.End;
				for (int i = 0, length = players.Count; i < length; ++i)
		        {
		            MoveController player = players[i];
		            player.OnPlayerFail();
		        }
		        for (int i = 0, length = enemies.Count; i < length; ++i)
		        {
		            MonsterController enemy = enemies[i];
		            enemy.OnPlayerFail();
		        }

		        StartCoroutine(PlayerHUD.Instance.FadeOut(2f, null));
		        Popup popup = PopupMgr.AddPopup(PopupType.PROLOGUEEND, ExitGame);
		        popup.SetData<string>(Util.LocalizedContentsString("PROLOGUEEND"));
			}
			else
			{
				if (curProcess != GameProcess.End)
				{
					curProcess = GameProcess.End;
                    List<Achievement> achievements = new List<Achievement>();
                    AchievementMgr achievement_mgr = Player.Instance.AchievementMgr;
                    if (achievement_mgr != null)
                    {
                        achievements.AddRange(achievement_mgr.OnEndQuest(recorder, quest_data.QuestType, false));
                    }
					WebController.Instance.EndSalvation(false, comrades, recorder, achievements, OnEndSalvation);
					if(comrades.Count > 0)
					{
						GameCore.SendFailSalvation(ElapsedTime);
					}
				}
			}
		}
		else
		{
			Popup popup = PopupMgr.AddPopup(PopupType.REVIVE, RevivePlayer);
			popup.SetData<List<BMNet.ItemData>>(recorder.DropItems);
		}

		if(recorder != null)
		{
			recorder.OnPlayerDie();
		}
	}

    public void OnRevive<T>(T data)
    {
        PlayerHUD.Instance.RefreshPotionCount();
	}

	/// <summary>
	/// The revive popup callback. A revive respawns the player and, for Quest, resets elapsed_time
	/// to 0 and starts a new CheckTime, giving the full time limit again. Declining fails the
	/// quest.
	/// </summary>
	private void RevivePlayer(bool is_revive)
	{
		if(is_revive)
		{
			playerDie = false;

			if(playerSpawner != null)
			{
				playerSpawner.Spawn();
			}

			recorder.OnPlayerRevive();

			if(GameCore.IsInitialized)
			{
				if(quest_data.QuestType == BMNet.QuestType.Quest)
				{
					elapsed_time = 0f;
					StartCoroutine(CheckTime());

					if(recorder.ReviveCount >= quest_data.ReviveLimit)
					{
						PlayerHUD.Instance.AddEventToast(new string[]{Util.LocalizedContentsString("NEVERREVIVE")});
					}
				}
			}
            PlayerHUD.Instance.ResetAllCooltime();
		}
		else
		{	
			// FailQuest runs before the fail message is sent; it only acts while the state is
			// still Play.
			FailQuest();
			GameCore.SendFailQuest("Die");
		}

		StopBGM(this, deadBGM.audio_id);
		// 죽은 음악 끄기
	}

	public void PlayBGM(UnityEngine.Object actor, string audio_id, int priority)
    {
        if (bgmMgr != null)
        {
            bgmMgr.PlayBGM(actor, audio_id, priority);
        }
    }
    public void StopBGM(UnityEngine.Object actor, string audio_id)
    {
        if (bgmMgr != null)
        {
            bgmMgr.StopBGM(actor, audio_id);
        }
    }

    /// <summary>
    /// Entries with item_index 0 get no toast, but the whole list is still passed to the recorder.
    /// </summary>
    public void PickUp(List<BMNet.ItemData> drop_item)
    {
		string count_format = Util.LocalizedContentsString("COUNT");
		string format = Util.LocalizedContentsString("ITEMPICKUP");
		for(int i=0, length=drop_item.Count; i<length; ++i)
		{
			BMNet.ItemData item = drop_item[i];
			if(item.item_index != 0)
			{
				PlayerHUD.Instance.AddToast(string.Format(format, Util.AppendString(Util.LocalizedNameString(item.item_index.ToString()), string.Format(count_format, item.item_count))));
			}
		}
        recorder.PickupDropItems(drop_item);
    }

	/// <summary>
	/// Linear search of the comrades imported at setup; returns null when no serial number matches.
	/// </summary>
	public BMNet.CharacterData GetComradeData(long sn)
	{
		for(int i=0, length=comrades.Count; i<length; ++i)
		{
			BMNet.CharacterData comrade = comrades[i];
			if(comrade.character_sn == sn)
			{
				return comrade;
			}
		}
		return null;
	}

    /// <summary>
    /// Losing focus opens the HUD menu; regaining focus does nothing here.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            PlayerHUD.Instance.OpenMenu();
        }
    }
}
