// Stand-in for Daikon Forge dfGUI (the control kinds: panel, label, button, sprites, slider, progress bar, checkbox, dropdown, textbox, tabstrip, scroll panel): written from the project's callers.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class dfPanel : dfControl
{
}

public class dfLabel : dfControl
{
	[SerializeField] protected string text = "";
	[SerializeField] protected Color32 bottomColor = new Color32(255, 255, 255, 255);

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Color32 BottomColor { get { return bottomColor; } set { bottomColor = value; } }
	public override string ShownText { get { return text; } }
}

public class dfButton : dfControl
{
	[SerializeField] protected string text = "";
	[SerializeField] protected Color32 textColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 normalBackgroundColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 focusBackgroundColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 pressedBackgroundColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 normalTextColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 focusTextColor = new Color32(255, 255, 255, 255);
	[SerializeField] protected Color32 pressedTextColor = new Color32(255, 255, 255, 255);

	public string Text { get { return text; } set { text = value ?? ""; } }
	public Color32 TextColor { get { return textColor; } set { textColor = value; } }
	public Color32 NormalBackgroundColor { get { return normalBackgroundColor; } set { normalBackgroundColor = value; } }
	public Color32 FocusBackgroundColor { get { return focusBackgroundColor; } set { focusBackgroundColor = value; } }
	public Color32 PressedBackgroundColor { get { return pressedBackgroundColor; } set { pressedBackgroundColor = value; } }
	public Color32 NormalTextColor { get { return normalTextColor; } set { normalTextColor = value; } }
	public Color32 FocusTextColor { get { return focusTextColor; } set { focusTextColor = value; } }
	public Color32 PressedTextColor { get { return pressedTextColor; } set { pressedTextColor = value; } }
	public override string ShownText { get { return text; } }
}

public class dfSprite : dfControl
{
	[SerializeField] protected string spriteName;

	public string SpriteName { get { return spriteName; } set { spriteName = value; } }
	public override string ShownText { get { return string.IsNullOrEmpty(spriteName) ? null : "[" + spriteName + "]"; } }
}

public class dfSlicedSprite : dfSprite
{
}

public class dfRadialSprite : dfSprite
{
	[SerializeField] protected float fillAmount = 1f;

	public float FillAmount { get { return fillAmount; } set { fillAmount = Mathf.Clamp01(value); } }
}

public class dfTextureSprite : dfControl
{
	[SerializeField] protected Texture2D texture;
	[SerializeField] protected bool cropTexture;
	[SerializeField] protected Rect cropRect = new Rect(0f, 0f, 1f, 1f);

	public Texture2D Texture { get { return texture; } set { texture = value; } }
	public bool CropTexture { get { return cropTexture; } set { cropTexture = value; } }
	public Rect CropRect { get { return cropRect; } set { cropRect = value; } }
}

public class dfWebSprite : dfTextureSprite
{
	[SerializeField] protected string url;

	public PropertyChangedEventHandler<Texture> DownloadComplete;

	public string URL
	{
		get { return url; }
		set { url = value; if (Application.isPlaying && gameObject.activeInHierarchy) StartCoroutine(Download()); }
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(url)) StartCoroutine(Download());
	}

	// Only loopback addresses are fetched; any other URL is just kept.
	IEnumerator Download()
	{
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.IsLoopback) yield break;
		var www = new WWW(url);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) yield break;
		Texture = www.texture;
		if (DownloadComplete != null) DownloadComplete(this, Texture);
		Notify("OnDownloadComplete", this, Texture);
	}
}

public class dfSlider : dfControl
{
	[SerializeField] protected float minValue;
	[SerializeField] protected float maxValue = 1f;
	[SerializeField] protected float rawValue;

	public event PropertyChangedEventHandler<float> ValueChanged;

	public float MinValue { get { return minValue; } set { minValue = value; Value = rawValue; } }
	public float MaxValue { get { return maxValue; } set { maxValue = value; Value = rawValue; } }

	public float Value
	{
		get { return rawValue; }
		set
		{
			// No step size is applied in this stub: the value is only clamped to the range, while
			// dfGUI's slider also rounds it to its StepSize.
			value = Mathf.Max(minValue, Mathf.Min(maxValue, value));
			if (value == rawValue) return;
			rawValue = value;
			if (ValueChanged != null) ValueChanged(this, value);
			Notify("OnValueChanged", this, value);
		}
	}

	public override bool SetByUser(string value)
	{
		float v;
		if (!CanUse || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return false;
		Value = v;
		return true;
	}

	public override string ShownText { get { return rawValue.ToString(CultureInfo.InvariantCulture); } }
}

public class dfProgressBar : dfControl
{
	[SerializeField] protected float minValue;
	[SerializeField] protected float maxValue = 1f;
	[SerializeField] protected float rawValue;

	/// <summary>
	/// Values are not snapped here, and the bar has no MinValue or MaxValue properties; dfGUI's
	/// progress bar exposes both, so in this stub the range stays at the serialized 0 to 1 unless
	/// the fields are set in data.
	/// </summary>
	public float Value { get { return rawValue; } set { rawValue = Mathf.Max(minValue, Mathf.Min(maxValue, value)); } }
	public override string ShownText { get { return rawValue.ToString(CultureInfo.InvariantCulture); } }
}

public class dfCheckbox : dfControl
{
	[SerializeField] protected bool isChecked;
	[SerializeField] protected string text = "";

	public event PropertyChangedEventHandler<bool> CheckChanged;

	public string Text { get { return text; } set { text = value ?? ""; } }

	public bool IsChecked
	{
		get { return isChecked; }
		set
		{
			if (value == isChecked) return;
			isChecked = value;
			if (CheckChanged != null) CheckChanged(this, value);
			Notify("OnCheckChanged", this, value);
		}
	}

	protected override void OnPressed() { IsChecked = !IsChecked; }

	public override bool SetByUser(string value)
	{
		bool v;
		if (!CanUse || !bool.TryParse(value, out v)) return false;
		IsChecked = v;
		return true;
	}

	public override string ShownText { get { return (isChecked ? "[x] " : "[ ] ") + text; } }
}

public class dfDropdown : dfControl
{
	[SerializeField] protected string[] items = new string[0];
	[SerializeField] protected int selectedIndex = -1;

	public event PropertyChangedEventHandler<int> SelectedIndexChanged;

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			value = Mathf.Max(-1, items.Length > 0 ? Mathf.Min(items.Length - 1, value) : value);
			if (value == selectedIndex) return;
			selectedIndex = value;
			if (SelectedIndexChanged != null) SelectedIndexChanged(this, value);
			Notify("OnSelectedIndexChanged", this, value);
		}
	}

	public override bool SetByUser(string value)
	{
		if (!CanUse) return false;
		int i = Array.IndexOf(items, value);
		if (i < 0 && !int.TryParse(value, out i)) return false;
		if (i < 0 || i >= items.Length) return false;
		SelectedIndex = i;
		return true;
	}

	public override string ShownText { get { return selectedIndex >= 0 && selectedIndex < items.Length ? items[selectedIndex] : ""; } }
}

public class dfTextbox : dfControl
{
	[SerializeField] protected string text = "";

	public event PropertyChangedEventHandler<string> TextChanged;
	public event PropertyChangedEventHandler<string> TextSubmitted;
	public event PropertyChangedEventHandler<string> TextCancelled;

	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value == text) return;
			text = value;
			if (TextChanged != null) TextChanged(this, value);
			Notify("OnTextChanged", this, value);
		}
	}

	// The user focuses the box, types text and presses enter.
	public bool TypeText(string value)
	{
		if (!CanUse) return false;
		RaiseFocus(true);
		Text = value;
		if (TextSubmitted != null) TextSubmitted(this, text);
		Notify("OnTextSubmitted", this, text);
		RaiseFocus(false);
		return true;
	}

	public override bool SetByUser(string value) { return TypeText(value); }

	public override string ShownText { get { return text; } }
}

public class dfTabstrip : dfControl
{
	[SerializeField] protected dfControl tabPages;
	[SerializeField] protected int selectedIndex;

	public event PropertyChangedEventHandler<int> SelectedIndexChanged;

	public dfControl TabPages { get { return tabPages; } set { tabPages = value; ShowPage(); } }

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			int count = Mathf.Max(Controls.Count, tabPages != null ? tabPages.Controls.Count : 0);
			value = Mathf.Max(0, count > 0 ? Mathf.Min(count - 1, value) : value);
			if (value == selectedIndex) return;
			selectedIndex = value;
			ShowPage();
			if (SelectedIndexChanged != null) SelectedIndexChanged(this, value);
			Notify("OnSelectedIndexChanged", this, value);
		}
	}

	void Start() { ShowPage(); }

	void ShowPage()
	{
		if (tabPages == null) return;
		var pages = tabPages.Controls;
		for (int i = 0; i < pages.Count; i++) pages[i].IsVisible = i == selectedIndex;
	}

	public override bool SetByUser(string value)
	{
		int i;
		if (!CanUse || !int.TryParse(value, out i) || i < 0 || i >= Controls.Count) return false;
		SelectedIndex = i;
		return true;
	}

	public override string ShownText { get { return "tab " + selectedIndex; } }
}

public class dfScrollPanel : dfControl
{
	public enum LayoutDirection { Horizontal, Vertical }

	[SerializeField] protected Vector2 scrollPosition;
	[SerializeField] protected LayoutDirection flowDirection = LayoutDirection.Horizontal;
	[SerializeField] protected RectOffset flowPadding = new RectOffset();
	[SerializeField] protected RectOffset scrollPadding = new RectOffset();
	[SerializeField] protected bool autoReset = true;

	public event PropertyChangedEventHandler<Vector2> ScrollPositionChanged;

	/// <summary>
	/// In this stub the position is only stored and reported: no child control is moved, and
	/// FlowDirection, FlowPadding and ScrollPadding lay nothing out, unlike dfGUI's scroll panel,
	/// which offsets its children as it scrolls.
	/// </summary>
	public Vector2 ScrollPosition
	{
		get { return scrollPosition; }
		set
		{
			if (value == scrollPosition) return;
			scrollPosition = value;
			if (ScrollPositionChanged != null) ScrollPositionChanged(this, value);
			Notify("OnScrollPositionChanged", this, value);
		}
	}

	public LayoutDirection FlowDirection { get { return flowDirection; } set { flowDirection = value; } }
	public RectOffset FlowPadding { get { return flowPadding; } set { flowPadding = value; } }
	public RectOffset ScrollPadding { get { return scrollPadding; } set { scrollPadding = value; } }
	public bool AutoReset { get { return autoReset; } set { autoReset = value; } }
}
