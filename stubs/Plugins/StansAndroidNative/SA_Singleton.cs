// Stand-in for Stan's Assets common core (SA_Singleton): written from the project's callers.
using System;
using System.Collections;
using UnityEngine;
using UnionAssets.FLE;

public class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
				if(_instance == null)
				{
					GameObject go = new GameObject(typeof(T).Name);
					UnityEngine.Object.DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}

	// the device answers a call on a later frame, as the native side does
	protected void Later(Action answer)
	{
		StartCoroutine(Answer(answer));
	}

	private IEnumerator Answer(Action answer)
	{
		yield return null;
		answer();
	}
}
