/*
 * A loading screen that shows a random tip picked from a per-level index range and a localized
 * label. A progress bar updates while the current scene loads asynchronously.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game/GUI/LoadingGUI")]
public class LoadingGUI : MonoBehaviour {
    public dfTextureSprite image;
    public dfLabel tip;
    public dfLabel description;
    public dfProgressBar progress;

    public Vector2[] tips = new Vector2[Define.MaxPlayerLv];

    private void Start()
    {
        // tips is indexed by level minus 1, so level 1 uses tips[0]; x and y give the tip index
        // range.
        Vector2 range = tips[Player.Instance.Level - 1];
        // The integer Range leaves out the upper bound: range (3,7) picks 3 to 6.
        int index = UnityEngine.Random.Range((int)range.x, (int)range.y);
        // The index is padded to three digits, so 5 becomes Tip_005.
        string id = Util.AppendString("Tip_", string.Format("{0:000}", index));
        SDataLocalize data = SystemDataMgr.Instance.LocalizeMgr.Find(id);
        if (data != null)
        {
            if (!string.IsNullOrEmpty(data.Name))
            {
                Texture2D tex = ResourcesMgr.LoadResource(Util.AppendString("UI/Tip/", data.Name)) as Texture2D;
                image.Texture = tex;
                image.Size = new Vector2(tex.width, tex.height);
            }
            tip.Text = data.Contents;
        }
        else
        {
            tip.Text = string.Empty;
        }

        description.Text = Util.LocalizedNameString("LOADING");

        // With no scene name, the scene is loaded by the build index held in additive.
        if (string.IsNullOrEmpty(SceneMgr.Instance.CurScene.scene_name))
        {
            StartCoroutine(LoadSceneAsync(Application.LoadLevelAsync((int)SceneMgr.Instance.CurScene.additive)));
        }
        else
        {
            StartCoroutine(LoadSceneAsync(Application.LoadLevelAsync(SceneMgr.Instance.CurScene.scene_name)));
        }
    }

    private IEnumerator LoadSceneAsync(AsyncOperation async)
    {
        // The bar is updated once per frame until loading finishes.
        while (!async.isDone)
        {
            if (progress != null)
            {
                progress.Value = async.progress;
            }
            yield return null;
        }
    }

}
