/*
 * Shows a full-screen UniWebView for a section. Init adds the view when none is attached, wires
 * its events, and loads url with a /KR suffix when the saved language is Korean or /EN otherwise.
 * The page is shown only after a successful load. A "close" message, or the view's own close
 * request, hides the section, and Clear then tears the view down.
 */
using UnityEngine;
using ES2Types;

public class WebViewSection : Section 
{
	private UniWebView webView;
	protected string url = string.Empty;

	protected override void SetTitle()
	{
		
	}

	protected override void Init()
	{
		base.Init();
		
		this.webView = this.GetComponent<UniWebView>();
		if (this.webView == null)
		{
			this.webView = this.gameObject.AddComponent<UniWebView>();	
			this.webView.OnReceivedMessage += this.OnReceivedMessage;
			this.webView.OnLoadComplete += this.OnLoadComplete;
			this.webView.OnWebViewShouldClose += this.OnWebViewShouldClose;
			this.webView.InsetsForScreenOreitation += InsetsForScreenOreitation;
			
			var localize = "/EN";
			byte app_localize = 40;
			// When no LOCALIZE value is saved, the English suffix stays.
			if (SaveDataMgr.LoadApplicationData("?tag=LOCALIZE", out app_localize))
			{
				if ((SystemLanguage)app_localize == SystemLanguage.Korean)
				{
					localize = "/KR";
				}
			}
			this.webView.url = this.url + localize;
			this.webView.Load();
		}
	}

	protected override void Clear()
	{
		if (this.webView != null)
		{
			this.webView.Hide();
			UnityEngine.Object.Destroy(this.webView);
			this.webView.OnReceivedMessage -= this.OnReceivedMessage;
			this.webView.OnLoadComplete -= this.OnLoadComplete;
			this.webView.OnWebViewShouldClose -= this.OnWebViewShouldClose;
			this.webView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
			this.webView = null;
		}
		base.Clear();
	}
	
	private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) 
	{
		if (string.Equals(message.path, "close"))
		{
			CampMgr.Instance.HideSection();
		}
	}

	private void OnLoadComplete(UniWebView webView, bool success, string errorMessage) 
	{
		if (success) 
		{
			webView.Show();
		}

	}
	
	private bool OnWebViewShouldClose(UniWebView webview) 
	{
		// Only the view this section created may close; for any other view the close is refused.
		if (webview == this.webView) 
		{
			CampMgr.Instance.HideSection();

			// Return true to allow the webview to be closed, false otherwise.
			return true;
		}
		// Return false to cancel the close operation if the webview is NOT the one we created.
		return false;
	}

	private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation) {
		// Zero insets make the view fill the screen in every orientation.
		return new UniWebViewEdgeInsets(0, 0, 0, 0);
	}
}
