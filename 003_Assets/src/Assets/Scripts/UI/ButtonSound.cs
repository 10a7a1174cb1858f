/*
 * Plays the sound named by audio_id through AudioController each time the attached dfControl is
 * clicked.
 */
using UnityEngine;

public class ButtonSound : MonoBehaviour
{
	public string audio_id = "Ui_Main_button_01";

	private void Awake()
	{
		dfControl control = GetComponent<dfControl>();
		control.Click += OnClick;
	}

	private void OnClick(dfControl sender, dfMouseEventArgs args)
	{
		AudioController.Play(audio_id);
	}
}
