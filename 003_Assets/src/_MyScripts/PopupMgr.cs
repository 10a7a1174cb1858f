/*
 * Shows popups one at a time. The first request becomes curPopup; later ones are created hidden
 * and queued in arrival order, and each is promoted when the current one closes. All popups are
 * added as prefabs under one shared panel found by the name "PopupPanel", and Attach switches that
 * panel's interactivity by the current popup's type. A byte counter pairs StartWaitForLoading and
 * CancelWaitForLoading calls, so nested loads share one waiting popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupMgr
{
    public static Popup curPopup = null;

    /// <summary>
    /// Waiting popups, oldest first; ClosePopup takes from the front.
    /// </summary>
    static List<Popup> popupsQueue = new List<Popup>();

    static dfPanel panel = null;

    /// <summary>
    /// Number of outstanding StartWaitForLoading calls.
    /// </summary>
    static byte wait = 0;

    public static Popup AddPopup(PopupType type, System.Action<bool> receiver = null)
    {
        SDataPopup popupData = SystemDataMgr.Instance.PopupMgr.Find(type);
        // The popup is created at once even when it is queued, so its content is set before it
        // shows.
        Popup popup = CreatePopup(popupData, receiver);
        if (curPopup != null)
        {
            popup.Active(false);
            popupsQueue.Add(popup);
        }
        else
        {
            curPopup = popup;
            popup.Active(true);
            Attach();
        }
        return popup;
    }

    static Popup CreatePopup(SDataPopup popupData, System.Action<bool> receiver)
    {
        // The panel is looked up lazily and cached; Reset refreshes it.
        if (panel == null)
        {
            GameObject popupPanel = GameObject.Find("PopupPanel");
            if (popupPanel != null)
            {
                panel = popupPanel.GetComponent<dfPanel>();
                panel.IsInteractive = false;
            }
        }

        GameObject prefab = ResourcesMgr.LoadResource(Util.AppendString("UI/", popupData.Type, "Popup")) as GameObject;

        dfControl popupControl = panel.AddPrefab(prefab);
        popupControl.RelativePosition = Vector3.zero;
        Popup popup = popupControl.GetComponent<Popup>();
        popup.SetPopup(popupData, receiver);
        return popup;
    }

    static void Attach()
    {
        if (panel == null)
            return;

        if (curPopup != null)
        {
            // These types leave the shared panel non-interactive; any other current type turns it
            // on.
            if (curPopup.PopupType == PopupType.INFO
             || curPopup.PopupType == PopupType.PROLOGUE
             || curPopup.PopupType == PopupType.PROLOGUEEND
             || curPopup.PopupType == PopupType.WAITFORSERVERINGAME)
            {
                panel.IsInteractive = false;
            }
            else
            {
                panel.IsInteractive = true;
            }
        }
        else
        {
            panel.IsInteractive = false;
        }
    }

    public static void Reset()
    {
        wait = 0;

        GameObject popupPanel = GameObject.Find("PopupPanel");
        if (popupPanel != null)
        {
            panel = popupPanel.GetComponent<dfPanel>();
            panel.IsInteractive = false;
        }
    }

    public static void OnOK(Popup popup)
    {
        ClosePopup(popup);
    }

    public static void OnCancel(Popup popup)
    {
        ClosePopup(popup);
    }

    public static void CancelPopup(PopupType type)
    {
        // Popups of these types cannot be cancelled by type, and the call does nothing.
        if (type == PopupType.INFO
         || type == PopupType.ONE
         || type == PopupType.CLOSE
         || type == PopupType.PROLOGUE
         || type == PopupType.PROLOGUEEND)
        {
            return;
        }

        if (curPopup != null && curPopup.PopupType == type)
        {
            curPopup.CancelPopup();
        }
        else if (popupsQueue.Count > 0)
        {
            // Searches from the newest queued entry and removes only the first match, so with two
            // queued REVIVE popups the later one goes.
            for (int index = popupsQueue.Count - 1; index >= 0; --index)
            {
                Popup popup = popupsQueue[index];
                if (popup.PopupType == type)
                {
                    popupsQueue.Remove(popup);
                    break;
                }
            }
        }
    }

    public static void ClosePopup(Popup popup)
    {
        GameObject.Destroy(popup.gameObject);
        // Only closing the current popup promotes the next one; the oldest queued popup becomes
        // current and starts its delayed fade-in.
        if (curPopup == popup)
        {
            curPopup = null;
            if (popupsQueue.Count > 0)
            {
                curPopup = popupsQueue.First();
                popupsQueue.Remove(curPopup);
                curPopup.Active(true);
            }
            Attach();
        }
    }

    public static void StartWaitForLoading()
    {
        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
        {
            // Only the first of nested calls opens a popup; in the game scene the in-game variant
            // is used, which Attach leaves non-interactive.
            if (wait == 0)
            {
                Popup popup = AddPopup(PopupType.WAITFORSERVERINGAME, null);
                popup.SetData("WAITFORSERVER");
            }
            ++wait;
        }
        else if (SceneMgr.Instance.CurScene.scene != SCENE_ID.Scene_Game)
        {
            if (wait == 0)
            {
                Popup popup = AddPopup(PopupType.WAITFORSERVER, null);
                popup.SetData("WAITFORSERVER");
            }
            ++wait;
        }
    }

    public static void CancelWaitForLoading()
    {
        if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
        {
            // Two starts then one cancel leave wait at 1 and the popup open; the second cancel
            // brings it to 0 and cancels the popup.
            --wait;
            if (wait == 0)
            {
                CancelPopup(PopupType.WAITFORSERVERINGAME);
            }
        }
        else if (SceneMgr.Instance.CurScene.scene != SCENE_ID.Scene_Game)
        {
            --wait;
            if (wait == 0)
            {
                CancelPopup(PopupType.WAITFORSERVER);
            }
        }
    }

    public static void CancelRevive()
    {
        CancelPopup(PopupType.REVIVE);
    }

    public static void Clear()
    {
        // Emptying the queue first keeps ClosePopup from promoting a queued popup.
        popupsQueue.Clear();
        if (curPopup != null)
        {
            ClosePopup(curPopup);
        }
        curPopup = null;
    }
}
