// Stand-in for ClockStone Audio Toolkit (AudioController): written from the project's callers; it plays nothing.
using UnityEngine;

[System.Serializable]
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
}

/// <summary>
/// Only holds the ID; the toolkit's AudioObject is a component on the sound's GameObject.
/// </summary>
public class AudioObject
{
	public string audioID;

	public AudioObject(string audioID)
	{
		this.audioID = audioID;
	}
}

public class AudioController : MonoBehaviour
{
	public AudioCategory[] AudioCategories = new AudioCategory[0];
	public bool UnloadAudioClipsOnDestroy;

	private static AudioObject currentMusic;

	public static AudioObject Play(string audioID)
	{
		return new AudioObject(audioID);
	}

	public static AudioObject PlayMusic(string audioID)
	{
		currentMusic = string.IsNullOrEmpty(audioID) ? null : new AudioObject(audioID);
		return currentMusic;
	}

	public static void StopMusic()
	{
		currentMusic = null;
	}

	public static AudioObject GetCurrentMusic()
	{
		return currentMusic;
	}
}
