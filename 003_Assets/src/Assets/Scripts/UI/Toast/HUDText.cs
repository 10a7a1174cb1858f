/*
 * Floating text that starts at the target's screen position and drifts with it. It moves sideways
 * at a random rate and vertically along the position curve, scales by the scale curve, and
 * destroys its object after duration seconds. SetHUDText must run before Start, because Start
 * reads target, control and text.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(dfLabel))]
public class HUDText : MonoBehaviour
{
	public Vector3 offset = Vector2.zero;

	public AnimationCurve position;

	public AnimationCurve scale;

	public float duration = 2f;

	private Transform target;

	private dfLabel control;

	private string text = string.Empty;

	private float elapsedTime;

	private Vector2 dropArrow = Vector2.zero;

	public void SetHUDText(Transform _target, dfControl _control, string _text)
	{
		target = _target;
		control = _control as dfLabel;
		text = _text;
		elapsedTime = 0f;
		Invoke("Disable", duration);
	}

	private void Start()
	{
		// The sideways drift is between -1 and 1 world units per second of elapsed time.
		dropArrow = new Vector2(UnityEngine.Random.Range(-1f, 1f), 1f);
		control.RelativePosition = control.GUIManager.ScreenToGui(target.position + offset);
		control.Text = text;
	}

	private void Update()
	{
		elapsedTime += Time.deltaTime;
		control.RelativePosition = control.GUIManager.WorldPointToGUI(target.position + offset + new Vector3(dropArrow.x * elapsedTime, position.Evaluate(elapsedTime)));
		float num = scale.Evaluate(elapsedTime);
		base.transform.localScale = new Vector3(num, num);
	}

	private void Disable()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
