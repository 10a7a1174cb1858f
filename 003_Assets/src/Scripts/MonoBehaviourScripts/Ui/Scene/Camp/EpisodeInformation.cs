/*
 * Fills one episode entry in the camp UI from a quest row and opens the episode popup for it.
 * SetInformation must run before Episode, since Episode reads the stored quest.
 */
using UnityEngine;

public class EpisodeInformation : MonoBehaviour 
{
    public dfLabel  label;
    public dfLabel  terms;
    public dfButton episode;

    SDataQuest cur_quest;

    public void SetInformation(SDataQuest quest, bool open)
    {
        cur_quest = quest;
        label.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
        if (open)
        {
            terms.gameObject.SetActive(false);
        }
        else
        {
            episode.IsEnabled = false;
            if (cur_quest.PrevIndex != 0)
            {
                string condition  = Util.LocalizedContentsString("QUESTCONDITION");
                string prev_level = Util.LocalizedNameString(cur_quest.PrevIndex.ToString());

                // The previous quest's localized name is itself used as a format string with 1 as
                // its argument, and the result fills the QUESTCONDITION text.
                terms.Text = string.Format(condition, string.Format(prev_level, 1));
            }
            else
            {
                string condition = Util.LocalizedContentsString("LEVELCONDITION");                
                terms.Text = string.Format(condition, cur_quest.PlayLevel);
            }
        }
    }

    public void Episode()
    {
        Popup popup = PopupMgr.AddPopup(PopupType.EPISODE);
        popup.SetData<string>(cur_quest.Index.ToString());
    }
}
