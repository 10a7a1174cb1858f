// Stand-in for UniWebView (in-app web view): written from the project's callers; it loads nothing from the network.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UniWebViewOrientation
{
	Portrait,
	LandScape,
}

public struct UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		this.top = top;
		this.left = left;
		this.bottom = bottom;
		this.right = right;
	}
}

public struct UniWebViewMessage
{
	public string rawMessage;
	public string path;
	public Dictionary<string, string> args;

	// "uniwebview://path?key=value&..."
	public UniWebViewMessage(string rawMessage)
	{
		this.rawMessage = rawMessage;
		args = new Dictionary<string, string>();
		string rest = rawMessage.Substring(rawMessage.IndexOf("://") + 3);
		int query = rest.IndexOf('?');
		path = query < 0 ? rest : rest.Substring(0, query);
		if(query >= 0)
		{
			foreach(string pair in rest.Substring(query + 1).Split('&'))
			{
				string[] kv = pair.Split('=');
				if(kv[0].Length > 0)
					args[System.Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? System.Uri.UnescapeDataString(kv[1]) : string.Empty;
			}
		}
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
	public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
	public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

	public event LoadCompleteDelegate OnLoadComplete;
	public event ReceivedMessageDelegate OnReceivedMessage;
	public event WebViewShouldCloseDelegate OnWebViewShouldClose;
	public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

	public string url;

	/// <summary>
	/// Nothing is fetched: OnLoadComplete reports success with no error a frame later, whatever the
	/// url; the plugin reports the real page load result.
	/// </summary>
	public void Load()
	{
		Debug.Log("UniWebView: Load " + url);
		StartCoroutine(LoadComplete());
	}

	private IEnumerator LoadComplete()
	{
		yield return null;
		if(OnLoadComplete != null)
			OnLoadComplete(this, true, null);
	}

	/// <summary>
	/// Only computes and logs the insets; the plugin puts the web view on screen.
	/// </summary>
	public void Show()
	{
		UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets();
		if(InsetsForScreenOreitation != null)
			insets = InsetsForScreenOreitation(this, Screen.width > Screen.height ? UniWebViewOrientation.LandScape : UniWebViewOrientation.Portrait);
		Debug.Log("UniWebView: Show " + url + " insets " + insets.top + "," + insets.left + "," + insets.bottom + "," + insets.right);
	}

	public void Hide()
	{
		Debug.Log("UniWebView: Hide " + url);
	}

	// Host-facing: the page sends a "uniwebview://path?args" link; the device's back button.
	public void Receive(string rawMessage)
	{
		if(OnReceivedMessage != null)
			OnReceivedMessage(this, new UniWebViewMessage(rawMessage));
	}

	public void Back()
	{
		if(OnWebViewShouldClose == null || OnWebViewShouldClose(this))
			Debug.Log("UniWebView: closed " + url);
	}
}
