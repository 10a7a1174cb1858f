/*
 * Quest-failure popup that clears the HUD before fading in and counts down its duration once per
 * second, starting when the fade-in completes.
 */
using System.Collections;
using UnityEngine;

public class QuestFail : Popup
{
    string format = string.Empty;

    float remainTime;

    public dfLabel timer;

    protected override void FadeIn()
    {
        PlayerHUD.Instance.ClearHUD();
        base.FadeIn();
    }

    protected override void SetPopupContents()
    {
        remainTime = popupData.duration;
        format = Util.LocalizedContentsString("EndGameTimer");
        timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
    }
    
    /// <summary>
    /// With a duration of 5, SetPopupContents shows 5; this then shows 4, 3, 2 and 1 a second
    /// apart, and the end text at 0.
    /// </summary>
    IEnumerator CheckTime()
    {
        while (true)
        {
            --remainTime;
            if (remainTime > 0)
            {
                timer.Text = string.Format(format, Mathf.RoundToInt(remainTime));
            }
            else
            {
                timer.Text = Util.LocalizedNameString("EndGameTimer");
                break;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    protected override void StartPopup()
    {
        StartCoroutine(CheckTime());
        base.StartPopup();
    }
}
