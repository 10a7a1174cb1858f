/*
 * A startup screen that sets the font and then waits for the main OBB expansion file. If no main
 * path is found, it starts a download. In both cases it polls once per second until a path
 * appears, then pushes the update scene.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/GUI/InitGUI")]
public class InitGUI : MonoBehaviour {
    private string expPath = string.Empty;

    private void Start()
    {
        GameCore.SetFont();
        expPath = GooglePlayDownloader.GetExpansionFilePath();
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (string.IsNullOrEmpty(mainPath))
        {
            GooglePlayDownloader.FetchOBB();
            StartCoroutine(LoadLevel());
        }
        else
        {
            StartCoroutine(LoadLevel());
        }
    }

    private IEnumerator LoadLevel()
    {
        string mainPath = string.Empty;
        while (string.IsNullOrEmpty(mainPath))
        {
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            yield return new WaitForSeconds(1.0f);
        }
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
    }
}
