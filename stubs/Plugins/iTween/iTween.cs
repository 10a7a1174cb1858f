// Stand-in for iTween: written from the project's callers; MoveTo moves the object over time and sends "oncomplete".
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
	}

	private Vector3 from;
	private Vector3 to;
	private float duration;
	private float elapsed;
	private string oncomplete;

	/// <summary>
	/// Only position, time, speed and oncomplete are read; easetype, delay and oncompleteparams are
	/// ignored, and motion is always linear, unlike iTween's easeOutExpo default.
	/// </summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach(iTween running in target.GetComponents<iTween>())
		{
			running.enabled = false;
			Destroy(running);
		}

		iTween tween = target.AddComponent<iTween>();
		tween.from = target.transform.position;
		tween.to = (Vector3)args["position"];
		if(args.Contains("time"))
			tween.duration = System.Convert.ToSingle(args["time"]);
		else if(args.Contains("speed"))
			tween.duration = Vector3.Distance(tween.from, tween.to) / System.Convert.ToSingle(args["speed"]);
		else
			tween.duration = 1f;
		tween.oncomplete = args["oncomplete"] as string;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		transform.position = Vector3.Lerp(from, to, t);
		if(t < 1f)
			return;

		Destroy(this);
		if(!string.IsNullOrEmpty(oncomplete))
			gameObject.SendMessage(oncomplete, SendMessageOptions.DontRequireReceiver);
	}
}
