/*
 * Popup whose child label shows localized text for the passed data.
 */
using UnityEngine;

public class EpisodePopup : Popup
{
	public override void SetData<T>(T data)
	{
		dfLabel lb = GetComponentInChildren<dfLabel>();
		lb.Text = Util.LocalizedContentsString(data.ToString());
	}
}
