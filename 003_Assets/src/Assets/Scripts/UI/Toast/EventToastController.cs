/*
 * Shows a queue of messages one at a time in a panel. Each message is formatted with the player's
 * name, faded in, held for alive_time seconds and faded out, and the panel hides when the queue is
 * empty. is_cancel is set by CancelToast and checked by the coroutines to break out early;
 * RemoveToast then restarts ViewToast instead of hiding. OnEnable resumes an unfinished queue.
 */
using System.Collections;
using System.Collections.Generic;
using BMNet;
using UnityEngine;

public class EventToastController : MonoBehaviour
{
	public dfPanel panel;

	public dfLabel label;

	private Queue<string> message_queue;

	public float alive_time = 5f;

	private bool is_cancel;

	private void Awake()
	{
		panel.IsVisible = false;
	}

	public void AddToast(string[] messages)
	{
		CancelToast();
		message_queue = new Queue<string>(messages);
		// If a queue was already showing, CancelToast has set is_cancel, so no second coroutine
		// starts here; the running one breaks out and RemoveToast restarts ViewToast on the new
		// queue.
		if (base.gameObject.activeSelf && !is_cancel)
		{
			StartCoroutine(ViewToast());
		}
	}

	private IEnumerator ViewToast()
	{
		is_cancel = false;
		panel.IsVisible = true;
		while (base.enabled && message_queue != null && message_queue.Count > 0)
		{
			string text = message_queue.Dequeue();
			// Each message is a format string; {0} becomes the player's name.
			label.Text = string.Format(text, Player.Instance.Name);
			yield return StartCoroutine(FadeIn());
			yield return new WaitForSeconds(alive_time);
			yield return StartCoroutine(FadeOut());
			if (is_cancel)
			{
				break;
			}
		}
		RemoveToast();
	}

	private IEnumerator FadeIn()
	{
		float opacity = 0f;
		while (opacity < 1f)
		{
			label.Opacity = opacity;
			yield return new WaitForEndOfFrame();
			// Opacity changes by 5 per second, so a full fade takes about 0.2 seconds.
			opacity += Time.deltaTime * 5f;
			if (is_cancel)
			{
				break;
			}
		}
		opacity = 1f;
		label.Opacity = opacity;
	}

	private IEnumerator FadeOut()
	{
		// The fade-out is skipped when a cancel is pending.
		if (!is_cancel)
		{
			float opacity = 1f;
			while (opacity > 0f)
			{
				label.Opacity = opacity;
				yield return new WaitForEndOfFrame();
				opacity -= Time.deltaTime * 5f;
				if (is_cancel)
				{
					break;
				}
			}
			opacity = 0f;
			label.Opacity = opacity;
		}
	}

	private void RemoveToast()
	{
		if (is_cancel)
		{
			// ViewToast clears is_cancel when it starts, so this restart runs normally.
			StartCoroutine(ViewToast());
			return;
		}
		if (message_queue != null)
		{
			message_queue.Clear();
			message_queue = null;
		}
		label.Text = string.Empty;
		panel.IsVisible = false;
	}

	public void CancelToast()
	{
		if (message_queue != null)
		{
			is_cancel = true;
			StopCoroutine(ViewToast());
			StopCoroutine(FadeIn());
			StopCoroutine(FadeOut());
		}
	}

	private void OnEnable()
	{
		if (message_queue != null && message_queue.Count > 0)
		{
			StartCoroutine(ViewToast());
		}
	}

	private void OnDisable()
	{
		StopCoroutine(ViewToast());
	}
}
