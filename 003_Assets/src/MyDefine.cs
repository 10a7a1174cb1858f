using UnityEngine;

//@brief scene ID = build index, SceneMgr.all_scenes 이름과 같아야 한다.
public enum SCENE_ID
{
	Scene_None = -1,
	Scene_Init = 0,
	Scene_Update,
	Scene_Login,
	Scene_DevLogin,
	Scene_CreateCharacter,
	Scene_Loading,
	Scene_Camp,
	Scene_Game,
}

public class MyDefine
{
	public const int TARGET_FRAME_RATE = 30;
	public const byte DEFAULT_LANGUAGE = (byte)SystemLanguage.English;

	public class BundlePath
	{
		public const string FONT_NANUM = "UI/Font/NanumGothic";
		public const string FONT_ARIAL = "UI/Font/Arial";
	}
}

public class Define
{
	//! SDataPlayerMgr가 테이블을 읽으며 채운다.
	public static int MaxPlayerLv = 0;
}
