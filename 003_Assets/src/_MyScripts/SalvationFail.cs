/*
 * Match-end result popup that clears the HUD before fading in. It shows the previous, reward and
 * total fame from a Res_BloodPactMatchEnd and lists each comrade in the scroll panel.
 */
using BMNet;
using UnityEngine;

public class SalvationFail : Popup
{
    public dfLabel own_faith;
    public dfLabel reward_faith;
    public dfLabel total_faith;
    public dfScrollPanel corrupts;

    protected override void FadeIn()
    {
        PlayerHUD.Instance.ClearHUD();
        base.FadeIn();
    }
    
    public override void SetData<T>(T data)
    {
        Res_BloodPactMatchEnd res = data as Res_BloodPactMatchEnd;

        own_faith.Text = Util.ConvertNumberForm(res.prev_fame);
        reward_faith.Text = Util.ConvertNumberForm(res.reward_fame);
        total_faith.Text = Util.ConvertNumberForm(res.total_fame);

        GameObject prefab = ResourcesMgr.LoadResource("UI/HUD/ComradeList") as GameObject;
        for (int i = 0, length = res.comrade_datas.Count; i < length; ++i)
        {
            PvpComradeData comradeData = res.comrade_datas[i];
            dfControl comradeControl = corrupts.AddPrefab(prefab);
            // Only direct child controls are scanned. ComradeName gets the name, and ComradeLevel
            // gets the level that PlayerMgr.FindByExp derives from the comrade's experience.
            for (int j = 0, size = comradeControl.Controls.Count; j < size; ++j)
            {
                dfControl control = comradeControl.Controls[j];
                dfLabel label = control as dfLabel;
                string name = control.name;
                switch (name)
                {
                    case "ComradeName":
                        label.Text = comradeData.character_name;
                        break;
                    case "ComradeLevel":
                        label.Text = SystemDataMgr.Instance.PlayerMgr.FindByExp(comradeData.character_exp).Level.ToString();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Routes OK to OnCancel, so the receiver gets false, and OK is ignored in every case where
    /// Cancel would be, including ONE popups.
    /// </summary>
    public override void OnOK()
    {
        OnCancel();
    }
}
