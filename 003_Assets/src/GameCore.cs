/*
 * Keeps game-wide settings and services alive across scene loads. Awake loads each sound and
 * graphics option from saved application data, picks a default from device capability when a key
 * is missing, and saves once. The setters write changes back and raise a flag that ChangedOption
 * hands out once. Two coroutines measure time since the last input and since the last network
 * refresh; the first to expire stops the other and, in camp or game scenes, shows a popup whose
 * close pushes the update scene. Anti-cheat reports, Google Play sign-in, push registration,
 * Everyplay recording and Unity Analytics events also live here.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BMNet;

using UnityEngine;
using UnityEngine.Cloud.Analytics;

using CodeStage.AntiCheat.Detectors;

/// <summary>
/// Static members are used directly by other code; the timeout checks need this component instance
/// because they run as its coroutines.
/// </summary>
public class GameCore : MonoBehaviour
{
	#region 
	//! 변수
	public static bool IsInitialized = false;

	//! 옵션 변화 여부 변수
	private static bool changedOption = false;
	public static bool ChangedOption
	{
		get
		{
			// Reading consumes the flag: the first read after a graphics change returns true and
			// resets it, so a second read, or a second consumer, gets false until another change
			// happens.
			bool copy = GameCore.changedOption;
			GameCore.changedOption = false;
			return copy;
		}
	}

	//! 옵션
	//// 사운드
	public static float bgmVolume = 1.0f;
	/// <summary>
	/// There is no getter; reads use the public field. Unlike the graphics setters, this writes
	/// even when the value is unchanged and never raises the change flag.
	/// </summary>
	public static float BGMVolume
	{
		set
		{
			GameCore.bgmVolume = value;

			// The key must match the one Awake loads, or the volume falls back to 1.0 on the next
			// launch.
			SaveDataMgr.WriteApplicationData<float>("?tag=BGMVOLUME", GameCore.bgmVolume);
		}
	}

	public static float etcVolume = 1.0f;
	public static float ETCVolume
	{
		set
		{
			GameCore.etcVolume = value;

			SaveDataMgr.WriteApplicationData<float>("?tag=ETCVOLUME", GameCore.etcVolume);
		}
	}

	//// 그래픽
	public static bool useLight = true;
	public static bool UseLight
	{
		set
		{
			// Assigning the same value does nothing, so no write and no flag. Assigning the public
			// field directly skips both the save and the flag.
			if(GameCore.useLight != value)
			{
				GameCore.changedOption = true;

				GameCore.useLight = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USELIGHT", GameCore.useLight);
			}
		}
	}

	public static bool useShadow = true;
	public static bool UseShadow
	{
		set
		{
			if(GameCore.useShadow != value)
			{
				GameCore.changedOption = true;

				GameCore.useShadow = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USESHADOW", GameCore.useShadow);
			}
		}
	}

	public static bool useFog = true;
	public static bool UseFog
	{
		set
		{
			if(GameCore.useFog != value)
			{
				GameCore.changedOption = true;

				GameCore.useFog = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USEFOG", GameCore.useFog);
			}
		}
	}

	public static bool useBloom = true;
	public static bool UseBloom
	{
		set
		{
			if(GameCore.useBloom != value)
			{
				GameCore.changedOption = true;

				GameCore.useBloom = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USEBLOOM", GameCore.useBloom);
			}
		}
	}

	public static bool useAnisotropic = true;
	public static bool UseAnisotropic
	{
		set
		{
			if(GameCore.useAnisotropic != value)
			{
				GameCore.changedOption = true;

				GameCore.useAnisotropic = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USEANISOTROPIC", GameCore.useAnisotropic);
			}
		}
	}

	public static bool useGore = true;
	public static bool UseGore
	{
		set
		{
			if(GameCore.useGore != value)
			{
				GameCore.changedOption = true;

				GameCore.useGore = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USEGORE", GameCore.useGore);
			}
		}
	}

	public static bool everyPlay = true;
	public static bool EveryPlay
	{
		set
		{
			if(GameCore.everyPlay != value)
			{
				GameCore.changedOption = true;

				GameCore.everyPlay = value;

				SaveDataMgr.WriteApplicationData<bool>("?tag=USEEVERYPLAY", GameCore.everyPlay);
			}
		}
	}

	//// 폰트
	private static dfFontBase font = null;
	/// <summary>
	/// Stays null until SetFont has run.
	/// </summary>
	public static dfFontBase Font
	{
		get
		{
			return GameCore.font;
		}
	}

	//! 기타
	//// SNS
	public static Action<bool> snsEventReceiver = null;
	#endregion

	#region 
	//! 변수
	private bool is_connect = false;
	/// <summary>
	/// Held so each check can stop the other on timeout and StopCheckRoutines can cancel both; null
	/// while not running.
	/// </summary>
	private IEnumerator input_routine = null;
	private IEnumerator network_routine = null;

	//! 접속 체크
	//// 입력
	public double disconnect_input = 600;
	/// <summary>
	/// Static so RefreshInputTime works without an instance. Update refreshes it on any key press.
	/// </summary>
	private static DateTime last_input = DateTime.Now;

	//// 네트워크
	public double disconnect_network = (60 * 30);
	/// <summary>
	/// Only RefreshNetworkTime and StartCheckTime(true) move this, so the network check expires
	/// 1800 seconds (60 * 30) after the last such call, whatever the player does.
	/// </summary>
	private static DateTime last_network = DateTime.Now;

	//! 번들버젼
	public string bundleversion = String.Empty;
	#endregion

	#region 

	/// <summary>
	/// IsInitialized is set before the options load and before the anti-cheat detectors start,
	/// because both the detector callbacks and GetCommonHeader return early while it is false.
	/// </summary>
	private void Awake()
	{
		//! 프레임 수 조절
		QualitySettings.vSyncCount = 0;
		// The frame-rate target only takes effect with vSyncCount at 0, which is why vSync is
		// switched off first.
		Application.targetFrameRate = MyDefine.TARGET_FRAME_RATE;

		//! 화면 sleep mode 방지
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		//! 씬넘어가도 남게하기
		GameObject.DontDestroyOnLoad(this);

		// Subscribing here is what keeps isRecording in step with Everyplay; without it
		// IsRecording would always return false.
		InitEveryPlay();

		// Keeps the player loop, and with it the timeout coroutines, running while the app is
		// unfocused.
		Application.runInBackground = true;

		GameCore.IsInitialized = true;

		// Raised when any key is missing, so all the defaults are saved together in one
		// SaveApplicationData call at the end.
		bool save = false;

		//! 옵션
		//// 사운드
		if(false == SaveDataMgr.LoadApplicationData<float>("?tag=BGMVOLUME", out GameCore.bgmVolume))
		{
			save = true;

			GameCore.bgmVolume = 1.0f;
		}
		if(false == SaveDataMgr.LoadApplicationData<float>("?tag=ETCVOLUME", out GameCore.etcVolume))
		{
			save = true;

			GameCore.etcVolume = 1.0f;
		}

		//// 그래픽
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USELIGHT", out GameCore.useLight))
		{
			// A missing key means first launch or cleared data. Light and shadow default on only
			// when shadows are supported and IsSuitableDevice passes.
			save = true;

			//! 그림자를 사용하며, Gallaxy S4 이상의 스팩이면 활성화 한다.
			if(SystemInfo.supportsShadows && this.IsSuitableDevice() == true)
			{
				GameCore.useLight = true;
			}
			else
			{
				GameCore.useLight = false;
			}
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USESHADOW", out GameCore.useShadow))
		{
			save = true;

			//! 그림자를 사용하며, Galaxy S4 이상의 스팩이면 활성화 한다.
			if(SystemInfo.supportsShadows && this.IsSuitableDevice() == true)
			{
				GameCore.useShadow = true;
			}
			else
			{
				GameCore.useShadow = false;
			}
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USEFOG", out GameCore.useFog))
		{
			save = true;

			// Fog depends on IsSuitableDevice alone, not on shadow support.
			GameCore.useFog = this.IsSuitableDevice();
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USEBLOOM", out GameCore.useBloom))
		{
			save = true;

			// Bloom, anisotropic filtering and Everyplay default off; gore defaults on.
			GameCore.useBloom = false;
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USEANISOTROPIC", out GameCore.useAnisotropic))
		{
			save = true;

			GameCore.useAnisotropic = false;
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USEGORE", out GameCore.useGore))
		{
			save = true;

			GameCore.useGore = true;
		}
		if(false == SaveDataMgr.LoadApplicationData<bool>("?tag=USEEVERYPLAY", out GameCore.everyPlay))
		{
			save = true;

			GameCore.everyPlay = false;
		}

		byte localize_value = MyDefine.DEFAULT_LANGUAGE;
		// The loaded value is not used here. When the key is missing, the system language is
		// stored as its byte value, which SetFont later casts back to SystemLanguage.
		if(false == SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out localize_value))
		{
			save = true;

			SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)Application.systemLanguage);
		}

		//! 변경사항 저장
		if(save == true)
		{
			// Defaults were assigned to the fields directly; clearing the flag here keeps startup
			// from showing up as a user change through ChangedOption.
			GameCore.changedOption = false;

			SaveDataMgr.SaveApplicationData();
		}

		GameCore.InitSNS();

		//! AntiHack 시작
		ObscuredCheatingDetector.StartDetection(OnObscuredTypeCheatingDetected);
		// Each detector reports to the server through its callback; the reply is ignored.
		InjectionDetector.StartDetection(OnInjectionDetected);
	}

	/// <summary>
	/// Needs at least 4 processor cores and a shader level of at least 30. For example, a 4-core
	/// device reporting level 20 fails, and so does a 2-core device reporting 50.
	/// </summary>
	private bool IsSuitableDevice()
	{
		//! 코어 수가 모자라면 안된다.
		if(SystemInfo.processorCount < 4)
		{
			return false;
		}

		//! 쉐이더 제한이면 걸린다.
		if(SystemInfo.graphicsShaderLevel < 30)
		{
			return false;
		}

		return true;
	}
	#endregion

	#region 
	//! AntiCheat

	//! 동적 변수 변조 감지
	private void OnObscuredTypeCheatingDetected() 
	{
		// Reports go out only after Awake has set IsInitialized; OnReportAbuse discards the server
		// reply.
		if(true == GameCore.IsInitialized)
		{
			WebController.Instance.ReportAbuse(AbuseType.ET_CHEAT, this.OnReportAbuse);
		}
	}

	//! 코드 인젝션 감지
	private void OnInjectionDetected()
	{
		if(true == GameCore.IsInitialized)
		{
			WebController.Instance.ReportAbuse(AbuseType.INJECTION, this.OnReportAbuse);
		}
	}

	//! 리포트 처리
	private void OnReportAbuse(object data)
	{
	}
	#endregion

	#region 
	//! Unity Analytics
	//! 초기화
	private void Start()
	{
		//! 준비
		if(UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID") != AnalyticsResult.Ok)
		{
			// A failed start only ends Start; the SDK result is not checked again elsewhere.
			return;
		}
	}
	#endregion

	#region 
	//! Font

	public static void SetFont()
	{
		GameObject obj = null;

		byte localize_value = MyDefine.DEFAULT_LANGUAGE;
		// Reads the language byte that Awake stored on first launch.
		SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out localize_value);

		SystemLanguage localize_type = (SystemLanguage)localize_value;
		// Korean loads the Nanum font resource; every other language value loads Arial.
		switch(localize_type)
		{
		case SystemLanguage.Korean:
			{
				obj = ResourcesMgr.LoadResource(MyDefine.BundlePath.FONT_NANUM) as GameObject;
			}
			break;

		default:
			{
				obj = ResourcesMgr.LoadResource(MyDefine.BundlePath.FONT_ARIAL) as GameObject;
			}
			break;
		}

		// The loaded resource must be a GameObject carrying a dfDynamicFont; the Font property
		// returns that component from here on.
		GameCore.font = obj.GetComponent<dfDynamicFont>();
	}
	#endregion

	#region 
	//! Connection 체크
	//// input
	public IEnumerator CheckInputTime()
	{
		// Waits exactly the time left, then measures again, because input during the wait moves
		// last_input; the loop ends only when more than disconnect_input seconds have passed.
		// Example: limit 600 with the last input 100 s ago waits 500 s; if a key was pressed 200 s
		// into that wait, remain is 300 and it waits 300 more. WaitForSeconds follows
		// Time.timeScale while remain is wall-clock time, so re-measuring matters.
		double remain = (DateTime.Now - GameCore.last_input).TotalSeconds;
		while(remain <= this.disconnect_input)
		{
			yield return new WaitForSeconds((float)(this.disconnect_input - remain));

			remain = (DateTime.Now - GameCore.last_input).TotalSeconds;
		}

		//! 접속 중이면
		if(true == this.is_connect)
		{
			// Clearing is_connect and stopping the network check keeps a second timeout popup from
			// appearing.
			this.is_connect = false;

			//! 코루틴 삭제
			this.StopCoroutine(this.network_routine);

			if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
			{
				// Only camp and game scenes show the popup. In other scenes the connection flag is
				// cleared and nothing else happens.
				PopupMgr.Clear();

				Popup popup = PopupMgr.AddPopup(PopupType.ONE, this.OnTimeOut);
				popup.SetData<string>("INPUTTIMEOUT");
			}
		}
	}

	/// <summary>
	/// Static so any code can count as activity. Update calls it on key or mouse-button presses.
	/// </summary>
	public static void RefreshInputTime()
	{
		GameCore.last_input = DateTime.Now;
	}

	private void Update()
	{
		if(Input.anyKeyDown)
		{
			GameCore.RefreshInputTime();
		}
	}

	//// network
	public IEnumerator CheckNetworkTime()
	{
		// Works like CheckInputTime, but against last_network and disconnect_network, and on
		// expiry it stops the input check instead.
		double remain = (DateTime.Now - GameCore.last_network).TotalSeconds;
		while(remain <= this.disconnect_network)
		{
			yield return new WaitForSeconds((float)(this.disconnect_network - remain));

			remain = (DateTime.Now - GameCore.last_network).TotalSeconds;
		}

		//! 접속 중이면
		if(true == this.is_connect)
		{
			this.is_connect = false;

			//! 코루틴 삭제
			this.StopCoroutine(this.input_routine);

			if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp || SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
			{
				PopupMgr.Clear();

				Popup popup = PopupMgr.AddPopup(PopupType.ONE, this.OnTimeOut);
				popup.SetData<string>("NETWORKTIMEOUT");
			}
		}
	}

	public static void RefreshNetworkTime()
	{
		GameCore.last_network = DateTime.Now;
	}

	//// 시작 && 종료
	public void StartCheckTime(bool initialize)
	{
		// With initialize false, as on refocus, both clocks keep their old values, so time spent
		// unfocused counts. Example: 700 s in the background with a 600 s input limit means the
		// input check expires at once on return, and the popup shows.
		this.is_connect = true;

		if(true == initialize)
		{
			GameCore.last_input = DateTime.Now;
			GameCore.last_network = DateTime.Now;
		}

		// Stops any running pair first, so repeated starts never leave two copies of each check
		// running.
		this.StopCheckRoutines();

		this.input_routine = this.CheckInputTime();
		this.network_routine = this.CheckNetworkTime();
		this.StartCoroutine(this.input_routine);
		this.StartCoroutine(this.network_routine);
	}

	/// <summary>
	/// A routine that is already null is skipped; clearing the references lets the next call skip
	/// it too.
	/// </summary>
	private void StopCheckRoutines()
	{
		if(null != this.input_routine)
		{
			this.StopCoroutine(this.input_routine);
			this.input_routine = null;
		}
		if(null != this.network_routine)
		{
			this.StopCoroutine(this.network_routine);
			this.network_routine = null;
		}
	}

	private void OnTimeOut(bool is_ok)
	{
		// Pushes the update scene whichever button closed the popup. SceneMgr queues it directly
		// and switches on its next Update.
		SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
	}

	public void StopCheckTime()
	{
		// Called when focus is lost, so no timeout fires while the app is in the background.
		this.is_connect = false;

		this.StopCheckRoutines();
	}
	#endregion

	#region
	//! 기본 유틸
	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogDebug(string strMsg)
	{
	}

	/// <summary>
	/// Calls are compiled in only where USE_LOG is defined at the call site. Passing a sender logs
	/// with that object as context; a null sender logs without it.
	/// </summary>
	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogDebug(MonoBehaviour sender, string strMsg)
	{
		if(sender != null)
		{
			Debug.Log(strMsg, sender);
		}
		else
		{
			Debug.Log(strMsg);
		}
	}

	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogWarning(string strMsg)
	{
	}

	/// <summary>
	/// Same as the LogDebug overload with a sender, but at warning level.
	/// </summary>
	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogWarning(MonoBehaviour sender, string strMsg)
	{
		if(sender != null)
		{
			Debug.LogWarning(strMsg, sender);
		}
		else
		{
			Debug.LogWarning(strMsg);
		}
	}

	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogError(string strMsg)
	{
	}

	/// <summary>
	/// Same as the LogDebug overload with a sender, but at error level.
	/// </summary>
	[System.Diagnostics.Conditional("USE_LOG")]
	public static void LogError(MonoBehaviour sender, string strMsg)
	{
		if(sender != null)
		{
			Debug.LogError(strMsg, sender);
		}
		else
		{
			Debug.LogError(strMsg);
		}
	}

	[System.Diagnostics.Conditional("USE_LOG")]
	public static void Assert(bool assert, string strMsg)
	{
	}

	[System.Diagnostics.Conditional("USE_LOG")]
	public static void Assert(MonoBehaviour sender, bool assert, string strMsg)
	{
		if(assert == false)
		{
		}
	}
	#endregion

	#region 
	//! SNS

	public static void RegisterGCM()
	{
		// The listener is added before registering, so the registration event cannot be missed.
		SA_Singleton<GoogleCloudMessageService>.instance.addEventListener("cloud_message_service_registration_recived", OnGCMRegistered);
		SA_Singleton<GoogleCloudMessageService>.instance.RgisterDevice();
	}

	public static void TryConnectSNS(Action<bool> receiver)
	{
		// When already connected this returns without calling receiver, so callers get no callback
		// in that case.
		if(GameCore.IsSNSConnected() == true)
		{
			return;
		}

		// Only one receiver is kept; a second call before the result replaces the first, and the
		// first is never called.
		GameCore.snsEventReceiver = receiver;

		SA_Singleton<GooglePlayConnection>.instance.connect();
	}

	private static void OnGCMRegistered()
	{
		// Removes itself, so each RegisterGCM call sends the registration id to the server once.
		SA_Singleton<GoogleCloudMessageService>.instance.removeEventListener("cloud_message_service_registration_recived", OnGCMRegistered);

		WebController.Instance.SendPushRegisteredId(SA_Singleton<GoogleCloudMessageService>.instance.registrationId, OnPushIdRegistered);
	}

	private static void InitSNS()
	{
		GameCore.snsEventReceiver = null;

		//! SNS에 로긴
		//// receiver 등록
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
	}

	private static void ActionConnectionResultReceived(GooglePlayConnectionResult res)
	{
		// SUCCESS reports true and SIGN_IN_REQUIRED keeps the receiver waiting for a later result.
		// Every other code reports false.
		switch(res.code)
		{
		case GP_ConnectionResultCode.SUCCESS:
			GameCore.CallSNSEventReceiver(true);
			break;

		case GP_ConnectionResultCode.SIGN_IN_REQUIRED:
			break;

		default:
			GameCore.CallSNSEventReceiver(false);
			break;
		}
	}

	private static void OnPushIdRegistered(object data)
	{
	}

	private static void CallSNSEventReceiver(bool res)
	{
		if(GameCore.snsEventReceiver == null)
		{
			return;
		}

		// Cleared after the call, so a receiver fires at most once and later results do not reach
		// it.
		GameCore.snsEventReceiver(res);
		GameCore.snsEventReceiver = null;
	}

	public static bool IsSNSConnected()
	{
		// Counts as connected only when the connection object is initialized and its state is
		// STATE_CONNECTED.
		if(SA_Singleton<GooglePlayConnection>.instance.isInitialized == false || GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
		{
			return false;
		}

		return true;
	}
	#endregion

	#region 
	//! Android focus handling
	private void OnApplicationFocus(bool focusStatus)
	{
		// Regaining focus restarts the checks without resetting the clocks; losing focus stops
		// them.
		if(focusStatus == true)
		{
			this.StartCheckTime(false);
		}
		else
		{
			this.StopCheckTime();
		}
	}
	#endregion

	#region 
	//! EveryPlay
	private void InitEveryPlay()
	{
		// hook up to various events
		Everyplay.RecordingStarted += RecordingStarted;
		// isRecording follows these events, not StartRecord or StopRecord calls.
		Everyplay.RecordingStopped += RecordingStopped;
	}

	//! delegate
	private static void RecordingStarted()
	{
		GameCore.isRecording = true;
	}

	private static void RecordingStopped()
	{
		GameCore.isRecording = false;
	}

	//! 녹화 여부
	private static bool isRecording = false;
	public static bool IsRecording()
	{
		return GameCore.isRecording;
	}
	
	//! 녹화 시작
	public static bool StartRecord()
	{
		// The flag turns true only when RecordingStarted fires, so this returns true once the
		// start has been requested, not once recording is confirmed.
		if(true == GameCore.IsRecording())
		{
			return false;
		}

		Everyplay.SetMaxRecordingMinutesLength(5);  // Record up to five minutes videos
		Everyplay.SetLowMemoryDevice(true);         // Reduce memory usage and use optimized video settings (recommended for iPhone4 and iPod 4th gen)
		
		Everyplay.StartRecording();

		return true;
	}

	//! 녹화 종료
	public static void StopRecord(bool stop_and_share)
	{
		// Does nothing while no recording is known to be running.
		if(false == GameCore.IsRecording())
		{
			return;
		}

		Everyplay.StopRecording();

		if(true == stop_and_share)
		{
			// Metadata is set before the sharing dialog opens, so the shared video carries it.
			GameCore.SetMetaData();

			Everyplay.ShowSharingModal();
		}
	}

	//! 메타 데이터
	private static void SetMetaData()
	{
		// In the game scene with no quest data, this returns before SetMetadata and sends nothing.
		// Every non-game scene is tagged "Camp". Quest types not listed get no scene_name.
		Dictionary<string, object> metadata = new Dictionary<string, object>();

		//! 장르
		metadata.Add("genre ", "Action");

		//! 레벨
		metadata.Add("player_level", Player.Instance.Level);

		//! 닉네임
		metadata.Add("player_name", Player.Instance.Name);

		if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
		{
			SDataQuest quest = GameMgr.quest_data;
			if(null != quest)
			{
				switch(quest.QuestType)
				{
				case QuestType.Quest:
					{
						string localize_name = Util.LocalizedNameString(quest.Index.ToString());
						// The localized name is used as a format string with the quest level as
						// its argument, so a name with a {0} placeholder gets the level number put
						// in there.
						string scene_name = string.Format(localize_name, quest.QuestLevel);

						metadata.Add("scene_name", scene_name);
					}
					break;

				case QuestType.SalvationRetry:
				case QuestType.SalvationRevenge:
				case QuestType.SalvationJudge:
					{
						metadata.Add("scene_name", quest.Scene);

						GameMgr gm = Util.GetGameManager();
						if(null != gm)
						{
							// The slot index goes into both keys, so each comrade gets its own
							// name and level entries. Null slots are skipped but keep their index,
							// for example entries for slots 0 and 2 only.
							for(int ii = 0; ii < gm.Comrades.Count; ++ii)
							{
								CharacterData comerade = gm.Comrades[ii];
								if(null != comerade)
								{
									metadata.Add(Util.AppendString("corrupt", ii.ToString(), "_name"), comerade.character_name);

									// The level is looked up from the comrade's experience, not
									// stored on the comrade.
									SecureSDataPlayer player_data = SystemDataMgr.Instance.PlayerMgr.FindByExp(comerade.character_exp);
									metadata.Add(Util.AppendString("corrupt", ii.ToString(), "_level"), player_data.Level);
								}
							}
						}
					}
					break;
				}
			}
			else
			{
				return;
			}
		}
		else
		{
			metadata.Add("scene_name", "Camp");
		}

		Everyplay.SetMetadata(metadata);
	}

	//! EveryPlay 창 보여주기
	public static void ShowEveryPlay()
	{
		Everyplay.Show();
	}
	#endregion

	//! AnalyticsTransaction
	public static void SendTransaction(string sku, float price)
	{
		// The float price becomes a decimal and is always tagged as USD; a failed result is
		// ignored.
		AnalyticsResult res = UnityAnalytics.Transaction(sku, (decimal)price, "USD");
		if(AnalyticsResult.Ok != res)
		{
			return;
		}
	}

	//! AnalyticsCustomEvent
	//// 공용
	#region 
	// 캠프에서 - 재료 구매
	public static void SendBuyMaterial(int item_index, int count)
	{
		// A null header means IsInitialized is false or there is no Player, and then the event is
		// dropped.
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		// The item index string becomes the key and the count its value.
		header.Add(item_index.ToString(), count);

		GameCore.SendEvent("BuyMaterial", header);
	}

	// 캠프에서 - 제조
	public static void SendManufactureItem(int item_index)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		header.Add(item_index.ToString(), 1);

		GameCore.SendEvent("ManufactureItem", header);
	}

	// 캠프에서 - 강화
	public static void SendUpgradeItem(int item_index)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		header.Add(item_index.ToString(), 1);

		GameCore.SendEvent("UpgradeItem", header);
	}

	// 캠프에서 - 부착
	public static void SendEquipShard(int item_index)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		header.Add(item_index.ToString(), 1);

		GameCore.SendEvent("EquipShard", header);
	}

	// 캠프에서 - 해제
	public static void SendRemoveShard(int item_index, string reason)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		header.Add(item_index.ToString(), 1);
		
		header.Add(reason, 1);
		
		GameCore.SendEvent("RemoveShard", header);
	}

	// 캠프에서 - 섹션
	public static void SendViewSection(double hold_time)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		CampMgr cm = CampMgr.Instance;
		if(null == cm)
		{
			return;
		}

		// The current section's name becomes the key; HoldTime is truncated toward zero, so 12.9
		// is sent as 12.
		header.Add(cm.CurSection.ToString(), 1);

		header.Add("HoldTime", Math.Truncate(hold_time));

		GameCore.SendEvent("ViewSection", header);
	}

	// 캠프에서 - 기타 해더 정보
	public static void SendInCampEvent(string event_name)
	{
		Dictionary<string, object> header = GameCore.GetInCampHeader();
		if(null == header)
		{
			return;
		}

		GameCore.SendEvent(event_name, header);
	}

	private static Dictionary<string, object> GetInCampHeader()
	{
		// Returns the common header unchanged; camp events add their own fields afterward.
		Dictionary<string, object> header = GameCore.GetCommonHeader();
		if(null == header)
		{
			return null;
		}

		return header;
	}
	#endregion

	//// 퀘스트
	#region
	// 퀘스트 - 지크와 접촉
	public static void SendBackAttack(int monster_index)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(monster_index.ToString(), 1);

		GameCore.SendEvent("BackAttack", header);
	}

	// 퀘스트 - 몬스터 파츠 파괴
	public static void SendPartBreak(int monster_index, BreakablePart breakable_part)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(monster_index.ToString(), 1);

		header.Add(breakable_part.part.ToString(), 1);

		GameCore.SendEvent("PartBreak", header);
	}

	// 퀘스트 - 플레이어 부활
	public static void SendPlayerRevive(string reason)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(reason, 1);

		GameCore.SendEvent("PlayerRevive", header);
	}

	// 퀘스트 - 로컬 획득 퀘스트 성공
	public static void SendSuccessQuest(double play_time)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add("PlayTime", Math.Truncate(play_time));

		GameCore.SendEvent("SuccessQuest", header);
	}

	// 퀘스트 - 로컬 획득 퀘스트 실패
	public static void SendFailQuest(string reason)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(reason, 1);

		GameCore.SendEvent("FailQuest", header);
	}

	// 퀘스트 - 퀘스트 타입별 시작
	public static void SendStartQuest(QuestType quest_type)
	{
		// These three quest types return before any header is built, so they are never reported.
		if(QuestType.VERYEASY == quest_type || QuestType.Prologue == quest_type | QuestType.ALTEO == quest_type)
		{
			return;
		}

		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(quest_type.ToString(), 1);

		GameCore.SendEvent("StartQuest", header);
	}
	
	// 퀘스트 - 난입 퀘스트 성공
	public static void SendSuccessSalvation(double play_time)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add("PlayTime", Math.Truncate(play_time));
		
		GameCore.SendEvent("SuccessSalvation", header);
	}

	// 퀘스트 - 난입 퀘스트 실패
	public static void SendFailSalvation(double play_time)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}
		
		header.Add("PlayTime", Math.Truncate(play_time));
		
		GameCore.SendEvent("FailSalvation", header);
	}

	// 퀘스트 - 플레이어 사망
	public static void SendPlayerDie(string reason)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		header.Add(reason, 1);
		
		GameCore.SendEvent("PlayerDie", header);
	}

	// 퀘스트 - 보스 몬스터 처치
	public static void SendKillBoss(int monster_index)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}
		
		header.Add(monster_index.ToString(), 1);

		GameCore.SendEvent("KillBoss", header);
	}

	// 퀘스트 - 기타 해더 정보
	public static void SendInQuestEvent(string event_name)
	{
		Dictionary<string, object> header = GameCore.GetInQuestHeader();
		if(null == header)
		{
			return;
		}

		GameCore.SendEvent(event_name, header);
	}

	private static void SendEvent(string event_name, Dictionary<string, object> header)
	{
		// A failed result is not acted on.
		AnalyticsResult res = UnityAnalytics.CustomEvent(event_name, header);
		if(AnalyticsResult.Ok != res)
		{
		}
	}

	private static Dictionary<string, object> GetInQuestHeader()
	{
		// Without a game manager this returns null and every quest event is dropped.
		Dictionary<string, object> header = GameCore.GetCommonHeader();
		if(null == header)
		{
			return null;
		}

		GameMgr gm = Util.GetGameManager();
		if(gm == null)
		{
			return null;
		}
		
		// The quest level comes from the static GameMgr.quest_data, not from the gm instance
		// checked above.
		header.Add("QuestLv", GameMgr.quest_data.QuestLevel);

		SecureSDataItem weapon_data = Player.Instance.InvenMgr.GetEquippedItemData(EquipSlot.Weapons);
		if(null != weapon_data)
		{
			// The equipped weapon's type name becomes a key with value 1; with no weapon equipped,
			// the key is left out.
			header.Add(weapon_data.Type.ToString(), 1);
		}
		
		return header;
	}
	#endregion

	//// 기본 정보
	#region 
	private static Dictionary<string, object> GetCommonHeader()
	{ 	
		// Returns null before Awake has run or while there is no Player, which drops every Send
		// method's event.
		if(false == GameCore.IsInitialized)
		{
			return null;
		}

		Player player = Player.Instance;
		if(player == null)
		{
			return null;
		}
		
		Dictionary<string, object> header = new Dictionary<string, object>();

		header.Add("PlayerLv", player.Level);

		// Seconds since startup, truncated toward zero, so 125.7 is sent as 125.
		header.Add("TotalPlayTime", Math.Truncate(Time.realtimeSinceStartup));
		
		return header;
	}
	#endregion
}
