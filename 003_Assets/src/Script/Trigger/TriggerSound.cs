/*
 * Plays the configured sound through AudioController whenever OnPlaySound is invoked, such as by a
 * Trigger binding.
 */
using UnityEngine;

public class TriggerSound : MonoBehaviour
{
	public string	sound = string.Empty;

	public void OnPlaySound()
	{
		AudioController.Play(sound);
	}
}
