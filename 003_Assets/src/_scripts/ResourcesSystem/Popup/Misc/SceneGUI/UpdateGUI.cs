/*
 * Loads the SystemData resources into the system data manager, then runs the update check and, on
 * its callback, pushes the login scene.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/GUI/UpdateGUI")]
public class UpdateGUI : MonoBehaviour {
    private void Start()
    {
        SystemDataMgr.Instance.Initialize(Resources.LoadAll("SystemData"));
        WebController.Instance.CheckUpdate(OnCheckUpdate);
    }

    private void OnCheckUpdate(object data)
    {
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Login);
    }
}
