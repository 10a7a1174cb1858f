// Stand-in for the Google Play OBB Downloader plugin: written from the project's callers; FetchOBB puts the main OBB file on the device.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	public static string GetExpansionFilePath()
	{
		return Path.Combine(Application.persistentDataPath, "obb");
	}

	// the main OBB's path once it is on the device, else null
	public static string GetMainOBBPath(string expansionFilePath)
	{
		if(expansionFilePath == null)
			return null;

		string path = Path.Combine(expansionFilePath, "main.obb");
		return File.Exists(path) ? path : null;
	}

	// the download: the main OBB lands under the expansion path
	public static void FetchOBB()
	{
		Debug.Log("GooglePlayDownloader: FetchOBB");
		Directory.CreateDirectory(GetExpansionFilePath());
		File.WriteAllBytes(Path.Combine(GetExpansionFilePath(), "main.obb"), new byte[0]);
	}
}
