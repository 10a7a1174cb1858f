/*
 * Timer on a toast control that asks its ToastController to remove the control after time seconds;
 * with a time of 0, no removal is scheduled.
 */
using UnityEngine;

public class Toast : MonoBehaviour
{
	private ToastController toast;

	private dfControl control;

	private float time;

	public void Set(ToastController toast, dfControl control, float time)
	{
		this.toast = toast;
		this.control = control;
		this.time = time;
		Play();
	}

	public void Play()
	{
		if (time != 0f)
		{
			Invoke("Destroy", time);
		}
	}

	private void Destroy()
	{
		toast.RemoveToast(control);
	}

	private void OnDestroy()
	{
		CancelInvoke();
	}
}
