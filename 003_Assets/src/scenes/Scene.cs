/*
 * Base scene type: Initialize stores the ID, and LoadScene loads the level whose build index is
 * that ID's integer value.
 */
using UnityEngine;
public class Scene
{
	public SCENE_ID scene;
	public SCENE_ID additive;

	public string scene_name;

	public Scene()
	{
	}
	
	public virtual void LoadScene()
	{
		Application.LoadLevel((int)scene);
	}

	public virtual void EndScene()
	{
	}

	//@biref SCENE_ID 설정만
	public void Initialize(SCENE_ID scene)
	{
		this.scene = scene;
	}
}
