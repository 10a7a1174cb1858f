// Stand-in for the Google Play OBB Downloader plugin: written from the project's callers; the device holds the main OBB file.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		if(expansionFilePath == null)
			return null;

		string path = Path.Combine(expansionFilePath, "main.obb");
		if(!File.Exists(path))
		{
			Directory.CreateDirectory(expansionFilePath);
			File.WriteAllBytes(path, new byte[0]);
		}
		return path;
	}

	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: FetchOBB");
	}
}
