/*
 * Opening the popup pauses the game and any running Everyplay recording, and OK resumes the game.
 * The other handlers resume or start recording, stop it, replay the last clip, or open the
 * Everyplay views.
 */
using UnityEngine;

public class EveryPlayPopup : Popup
{
	protected override void KeyUpdate()
	{
	}

	protected override void StartPopup()
	{
		GameMgr mgr = Util.GetGameManager();
		if(mgr != null) {
			mgr.Pause();
		}

		if(Everyplay.IsRecording()) {
			Everyplay.PauseRecording();
		}

		base.StartPopup();
	}

	public override void OnOK()
	{
		GameMgr mgr = Util.GetGameManager();
		if(mgr != null) {
			mgr.Resume();
		}

		base.OnOK();
	}

	public void Record()
	{
		OnOK();

		// A recording paused when the popup opened is resumed; otherwise a new one starts only if
		// supported.
		if(Everyplay.IsRecording()) {
			Everyplay.ResumeRecording();
		} else {
			if(Everyplay.IsSupported() && Everyplay.IsRecordingSupported()) {
				Everyplay.StartRecording();
			}
		}
	}

	public void Stop()
	{
		if(Everyplay.IsRecording()) {
			Everyplay.StopRecording();
		}
	}

	public void Play()
	{
		Everyplay.PlayLastRecording();
	}

	public void Upload()
	{
		Everyplay.ShowSharingModal();
	}

	public void Visit()
	{
		Everyplay.Show();
	}
}
