using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class SceneMgr : MonoBehaviour
{
	#region member var
	//! instance
	static SceneMgr m_Instance;
	public static SceneMgr Instance
	{
		get
		{
			return m_Instance;
		}
	}
	#endregion

	#region game property
	//! 현재 scene
	Scene curScene;
	public Scene CurScene
	{
		get
		{
			return curScene;
		}
	}
	#endregion

	//! 초기화
	#region initialize
	//@brief 외부에서 추가하여 사용할 scene, MyDefine.cs의 SCENE_ID에도 추가해야 한다.
	public List<string> all_scenes = new List<string>();
	//@brief scene 모음
	Dictionary<SCENE_ID, Scene> scenes = new Dictionary<SCENE_ID, Scene>();
	//@brief scene 스택
	Queue<SCENE_ID> sceneQueue = new Queue<SCENE_ID>();	
	
	public void Awake()
	{
		if(SceneMgr.m_Instance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		//! assign instance
		SceneMgr.m_Instance = this;
		//! dont destroy
		GameObject.DontDestroyOnLoad(this.gameObject);

		Initialize();

		string scene_name = "Scene_" + Application.loadedLevelName;
		curScene = CreateSceneInstance(ParseSceneID(scene_name));

		//! 편리한 디버깅을 위해, 게임씬에서 바로 시작하는 경우 처리
		if(null == curScene)
		{
			curScene = new Scene_Game();
		}

		this.LoadComplete();
	}

	//@brief 맵 초기화 
	private void Initialize()
	{
		//! 모든 씬 map에 추가
		foreach(string scene in all_scenes)
		{
			SCENE_ID scene_id = ParseSceneID(scene);
			Scene ss = CreateSceneInstance(scene_id);
			ss.Initialize(scene_id); //! scene_id 설정
			scenes.Add(scene_id, ss);
		}
		all_scenes.Clear();
	}

	private void ExtractName(string path, out string name)
	{
		name = path;
		name = name.Remove(0, name.LastIndexOf('/') + 1);
		name = name.Remove(name.IndexOf('.'));
	}
	#endregion

	#region scene management
	//@brief 다음으로 넘어갈 씬을 등록한다.
	public void PushScene(SCENE_ID scene)
	{
		if((scene == SCENE_ID.Scene_Camp)
		   || (scene == SCENE_ID.Scene_Game))
		{
			sceneQueue.Enqueue(SCENE_ID.Scene_Loading);			//! 로딩 페이지 먼저 띄우고
			scenes[SCENE_ID.Scene_Loading].additive = scene;	//! 로딩 페이지에서 띄울 페이지 지정
			scenes[SCENE_ID.Scene_Loading].scene_name = string.Empty;
		}
		else
		{
			sceneQueue.Enqueue(scene);
		}
	}

	public void PushScene(SCENE_ID scene, string name)
	{
		this.PushScene(scene);
	
		if((scene == SCENE_ID.Scene_Camp)
		|| (scene == SCENE_ID.Scene_Game))
		{
			scenes[SCENE_ID.Scene_Loading].scene_name = name;
		}
		else
		{
			scenes[scene].scene_name = name;
		}
	}

	//@brief 다음으로 넘어갈 씬으로 설정
	private void PopScene()
	{
		PopupMgr.Clear();
		isCompleteSceneLoading = false;

		curScene.EndScene();

		SCENE_ID scene = sceneQueue.Dequeue();
		scenes[scene].LoadScene();
		curScene = scenes[scene];
	}

	//@brief 로딩씬 다음으로 넘어간다.
	public void EndLoadingScene()
	{
		PopupMgr.Reset();
		curScene.EndScene();
		curScene = scenes[curScene.additive];
	}

	private void LoadComplete()
	{
		isCompleteSceneLoading = true;
	}
	
	//! 로딩 완료를 알린다.
	bool isCompleteSceneLoading = true;

	//@brief scene 스택에서 꺼내어 진행
	public void Update()
	{
		//! 이 조건이 실행되었다는 것은 로딩 실패한 것이므로 바로 load complete를 보낸다.
		if(false == this.isCompleteSceneLoading && false == Application.isLoadingLevel)
		{
			this.LoadComplete();
		}
		//! scene ready -> pop scene -> remove queued scene
		else if(sceneQueue.Count > 0)
		{
			PopScene();
		}
	}
	#endregion

	#region utility
	private SCENE_ID ParseSceneID(string scene_name)
	{
		if(Enum.IsDefined(typeof(SCENE_ID), scene_name))
		{
			return (SCENE_ID)Enum.Parse(typeof(SCENE_ID), scene_name);
		}

		return SCENE_ID.Scene_None;
	}

	private Scene CreateSceneInstance(SCENE_ID sceneID)
	{
		Type t = Type.GetType(sceneID.ToString());

		if(t != null)
		{
			return Activator.CreateInstance(t) as Scene;
		}
		return null;
	}
	#endregion
}
