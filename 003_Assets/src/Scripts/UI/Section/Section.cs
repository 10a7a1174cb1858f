/*
 * Base for camp sections. ViewSection runs Init, which sets the title and start time, and then
 * shows the panel. HideSection runs Clear, hides the panel and reports the seconds elapsed since
 * Init.
 */
using UnityEngine;
using System;

public abstract class Section : MonoBehaviour
{
	public dfPanel panel;
	private DateTime start_time;

	protected abstract void SetTitle();

	private void Start()
	{
		if (this.panel != null)
		{
			// A panel that is hidden at startup also has its GameObject deactivated.
			if (!this.panel.IsVisible)
			{
				this.panel.gameObject.SetActive(false);	
			}
		}
	}
	
	protected virtual void Init()
	{
		this.SetTitle();
		this.start_time = DateTime.Now;
	}

		
	protected virtual void Clear()
	{
		
	}
	
	public virtual void ViewSection()
	{
		this.Init();
		if (!this.panel.IsVisible)
		{
			this.panel.gameObject.SetActive(true);
			this.panel.IsVisible = true;
		}
	}

	public virtual void HideSection()
	{
		this.Clear();

		// 숨기기.
		if (this.panel.IsVisible)
		{
			this.panel.IsVisible = false;
			this.panel.gameObject.SetActive(false);
		}

		// 분석 데이터.
		GameCore.SendViewSection((DateTime.Now - this.start_time).TotalSeconds);
	}
}
