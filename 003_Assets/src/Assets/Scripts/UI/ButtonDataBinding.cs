/*
 * Passes data to the binding callback whenever the attached dfControl is clicked or Send is
 * called; with no binding set, nothing happens.
 */
using System;
using UnityEngine;

public class ButtonDataBinding : MonoBehaviour
{
	public Action<object> binding;
	public object data;

	private void Awake()
	{
		dfControl control = GetComponent<dfControl>();
		control.Click += OnClick;
	}

	private void OnClick(dfControl sender, dfMouseEventArgs args)
	{
		Send();
	}

	public void Send()
	{
		if (binding == null)
		{
			return;
		}
		binding(data);
	}
}
