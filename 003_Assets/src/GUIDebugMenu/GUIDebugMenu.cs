using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Provides the ability for artists, designers and developers to create multi-level debug menus consisting of user-defined types and callbacks. Displayed in a toolbar or
/// form, the menu can be shown or hidden at runtime. 
/// </summary>
public class GUIDebugMenu : MonoBehaviour
{
  /// <summary>
  /// Where to locate the toolbar menu.
  /// </summary>
  public enum eMenuLocation
  {
    Top,
    Bottom
  }

  private enum eMenuAnchor
  {
    _anchorLeft,
    _anchorCenter,
    _anchorRight,
  }

  public const int kInvalidItemIndex = -1;
  private static readonly string kPrecacheFontGlyphsString = @"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@#$%^&*()-_+=~`[]{}|\:;""'<>,.?/ ";

  /// <summary>
  /// Determines where to locate the toolbar menu.
  /// </summary>
  [SerializeField]
  public eMenuLocation Location = eMenuLocation.Top;

  /// <summary>
  /// Forces during application start up whether the debug menu appears.
  /// </summary>
  [SerializeField]
  bool InitiallyVisible = false;

  /// <summary>
  /// Determines whether a toggle button should always be visible above the debug menu.
  /// </summary>
  [SerializeField]
  public bool MenuToggleButton = true;

  /// <summary>
  /// Prefetches the font glyphs at runtime to avoid hitches.
  /// </summary>
  [SerializeField]
  bool PrecacheFontData = true;

  /// <summary>
  /// List of platform display setting overrides to be evaluated in order given the platform.
  /// </summary>
  [SerializeField]
  List<GUIDebugMenuDisplaySettings> PlatformSettingsList;

  // ----------------------------------------------------------------------
  // Members
  // ----------------------------------------------------------------------
  
  // Instance
  private GUIDebugMenuDisplaySettings mDisplaySettings;

  // Cached Menu data
  GUIDebugMenuEntrySubmenu mRoot;
  Stack<GUIDebugMenuEntrySubmenu> mActiveSubmenuStack;
  int mShowMenuCount; // <=0=Hide, >0=Show the menu
  bool mExpanded;     // true=Show the rest of the menu if MenuToggleButton is on

  public GUIDebugMenuDisplaySettings DisplaySettings
  {
    get
    {
      return this.mDisplaySettings;
    }
  }

  private void Awake()
  {
    LoadPlatformSpecificDisplaySettings();

    useGUILayout = false;

    mRoot = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Debug Menu", this, null));

    mActiveSubmenuStack = new Stack<GUIDebugMenuEntrySubmenu>();
    mShowMenuCount = InitiallyVisible ? 1 : 0;
    mExpanded = (!MenuToggleButton && InitiallyVisible);
  }

  void Start()
  {
    DebugManager.Instance.CrashReporterUIShown += (object sender, EventArgs eventArgs) => { 
      this.SetVisible(false);
    };
    DebugManager.Instance.CrashReporterUIDismissed += (object sender, EventArgs eventArgs) => {
      this.SetVisible(true);
    };
  }

  private bool GetVisible()
  {
    return ((0 < mShowMenuCount) && (null != mRoot));
  }
  
  /// <summary>
  /// Raises or lowers the show count; the menu is visible while the count is positive.
  /// </summary>
  public void SetVisible(bool visible)
  {
    mShowMenuCount += (visible ? 1 : -1);
  }
  
  public bool GetExpanded()
  {
    return mExpanded;
  }
  
  public void SetExpanded(bool expanded)
  {
    this.mExpanded = expanded;
  }
  
  /// <summary>
  /// Determines whether the toolbar menu size cannot support a fit as shown. It would need to be truncated (or the debug menu override settings would need to be modified).
  /// </summary>
  public bool ToolbarMenuScrolls()
  {
    return ((this.MenuToggleButton ? this.DisplaySettings.guiMenuToggleButtonWidth : 0) + (this.mRoot.GetItemCount() * this.mDisplaySettings.guiToolbarButtonWidth) > Screen.width);
  }
  
  private void OnGUIToggleButton(float top, float left)
  {
    Rect toggleRect = new Rect(left, top, this.DisplaySettings.guiMenuToggleButtonWidth, GetDefaultElementHeight());
    bool expanded = GetExpanded();

    if (null != this.DisplaySettings.guiMenuToggleButtonTexture)
    {
      if (GUI.Button(toggleRect, this.DisplaySettings.guiMenuToggleButtonTexture))
      {
        SetExpanded(!expanded);
      }
    }
    else if (!String.IsNullOrEmpty(this.DisplaySettings.guiMenuToggleButtonLabel))
    {
      if (GUI.Button(toggleRect, this.DisplaySettings.guiMenuToggleButtonLabel))
      {
        SetExpanded(!expanded);
      }
    }
  }

  private void OnGUI()
  {
    if (!GetVisible())
      return;
    float top = (eMenuLocation.Top == Location) ? 0f : Screen.height - GetDefaultElementHeight();
    float left = MenuToggleButton ? DisplaySettings.guiMenuToggleButtonWidth : 0f;
    if (MenuToggleButton)
      OnGUIToggleButton(top, 0f);
    GUIDebugMenuEntrySubmenu active = GetActiveSubmenu();
    if (!mRoot.OnGUI(top, left) && null != active && GetExpanded())
      active.OnGUI((eMenuLocation.Top == Location) ? top + GetDefaultElementHeight() : top - active.GetExpandedMenuHeight(),
        left + Mathf.Max(0, mRoot.GetSelectedItemIndex()) * DisplaySettings.guiToolbarButtonWidth - mRoot.GetScrollPosition().x);
  }

  /// <returns>The root menu.</returns>
  public GUIDebugMenuEntrySubmenu GetRootMenu()
  {
    return mRoot;
  }

  /// <returns>The current submenu.</returns>
  public GUIDebugMenuEntrySubmenu GetActiveSubmenu()
  {
    return ((null == mActiveSubmenuStack || 0 >= mActiveSubmenuStack.Count) ? null : mActiveSubmenuStack.Peek());
  }

  /// <summary>
  /// Sets a new active submenu where all subsequent menu entries will be added to.
  /// </summary>
  /// <param name="submenu">Menu to now be considered the active one.</param>
  public void SetActiveSubmenu(GUIDebugMenuEntrySubmenu submenu)
  {
    mActiveSubmenuStack.Push (submenu);
  }

  /// <summary>
  /// Pops the currently active submenu and returns to the previous menu.
  /// </summary>
  /// <returns>The popped submenu.</returns>
  public GUIDebugMenuEntrySubmenu PopActiveSubmenu()
  {
    GUIDebugMenuEntrySubmenu poppedMenu = mActiveSubmenuStack.Pop();

    // When the root is popped off, allow it to refresh its state the 2nd time it is made active.
    if (0 == mActiveSubmenuStack.Count)
    {
      mRoot.ResetSelectionData();
    }

    return poppedMenu; 
  }
  
  public float GetMenuWidth()
  {
    return mDisplaySettings.guiDebugMenuWidth;
  }
  
  public float GetDefaultElementHeight()
  {
    return mDisplaySettings.guiElementHeight;
  }

  /// <summary>
  /// Adds a submenu to a branch menu.
  /// </summary>
  /// <param name="branchMenu"></param>
  /// <param name="childMenu"></param>
  public void AddMenu(GUIDebugMenuEntrySubmenu branchMenu, GUIDebugMenuEntrySubmenu childMenu)
  {
    if (null == this.mRoot)
    {
      this.mRoot = branchMenu;
    }

    // Lock and load (another submenu)
    List<GUIDebugMenuEntry> values = GUIDebugMenuEntrySubmenu.QueryCurrentValue(branchMenu);
    values.Add (childMenu);
  }
  
  private void LoadPlatformSpecificDisplaySettings()
  {
    string runtimePlatform = GetRuntimePlatformString();
    string compareTo;

    // Find the override list
    if (0 < this.PlatformSettingsList.Count)
    {
      runtimePlatform = runtimePlatform.ToLower() + ",";

      // Until a platform name is found in another comma-separated list
      foreach (GUIDebugMenuDisplaySettings settings in PlatformSettingsList)
      {
        if (null != settings && !String.IsNullOrEmpty(settings.platformNames))
        {
          // Strip whitespace for accurate comparisons
          compareTo = Regex.Replace(settings.platformNames, @"\s+", string.Empty);
          compareTo = compareTo.ToLower() + ",";
          if (compareTo.Contains(runtimePlatform)) // e.g. "windows," and "windowseditor,"
          {
            mDisplaySettings = settings;
            break;
          }
        }
      }
    }

    // No override found, create the default version of this object
    if (null == mDisplaySettings)
    {
      mDisplaySettings = ScriptableObject.CreateInstance<GUIDebugMenuDisplaySettings>();
    }

    if (PrecacheFontData && (null != (mDisplaySettings.debugMenuSkin)))
    {
      Font guiSkinFont = mDisplaySettings.debugMenuSkin.font;
      GUIStyle[] styles = new GUIStyle[] { 
        mDisplaySettings.debugMenuSkin.button, 
        mDisplaySettings.debugMenuSkin.toggle, 
        mDisplaySettings.debugMenuSkin.label, 
        mDisplaySettings.debugMenuSkin.textArea, 
        mDisplaySettings.debugMenuSkin.textField
      };

      CachedFont[] cachedFonts = new CachedFont[styles.Length];
      bool cachedFontDefault = false;
      int cachedFontCount = 0;

      for (int styleIndex = 0; styleIndex < styles.Length; styleIndex++)
      {
        if (null != styles[styleIndex].font && styles[styleIndex].font.dynamic)
        {
          // .font defined in the GUIStyle. Cache it unless already cached.
          if (false == CachedFontAlreadyCached(cachedFonts, cachedFontCount, styles[styleIndex].font.name, styles[styleIndex].fontSize, styles[styleIndex].fontStyle))
          {
            cachedFonts[cachedFontCount].name = styles[styleIndex].font.name;
            cachedFonts[cachedFontCount].size = styles[styleIndex].fontSize;
            cachedFonts[cachedFontCount].style = styles[styleIndex].fontStyle;
            cachedFontCount++;
            StartCoroutine(PrecacheFontGlyphs(styles[styleIndex].font, styles[styleIndex].fontSize, 
              styles[styleIndex].fontStyle, kPrecacheFontGlyphsString));
          }
        }
        else if ( (0 < styles[styleIndex].fontSize) || FontStyle.Normal != styles[styleIndex].fontStyle )
        {
          // .font undefined but not .fontSize or .fontStyle. Cache Skin .font.
          if (null != guiSkinFont && guiSkinFont.dynamic &&
            false == CachedFontAlreadyCached(cachedFonts, cachedFontCount, guiSkinFont.name, styles[styleIndex].fontSize, styles[styleIndex].fontStyle))
          {
            cachedFonts[cachedFontCount].name = guiSkinFont.name;
            cachedFonts[cachedFontCount].size = styles[styleIndex].fontSize;
            cachedFonts[cachedFontCount].style = styles[styleIndex].fontStyle;
            cachedFontCount++;
            StartCoroutine(PrecacheFontGlyphs(guiSkinFont, styles[styleIndex].fontSize, 
              styles[styleIndex].fontStyle, kPrecacheFontGlyphsString));
            // Remember whether the non-overridden style has been cached.
            cachedFontDefault |= (0 == styles[styleIndex].fontSize && FontStyle.Normal == styles[styleIndex].fontStyle);
          }
        }
      }

      if (!cachedFontDefault && null != guiSkinFont)
      {
        StartCoroutine(PrecacheFontGlyphs(guiSkinFont, 0, FontStyle.Normal, kPrecacheFontGlyphsString));
      }
    }
  }

  private bool CachedFontAlreadyCached(CachedFont[] cachedFonts, int cachedFontCount, string name, int size, FontStyle style)
  {
    int index;
    for (index = 0; index < cachedFontCount; index++)
    {
      if (true == String.Equals(cachedFonts[index].name, name, StringComparison.Ordinal) &&
        cachedFonts[index].size == size && cachedFonts[index].style == style)
      {
        return true;
      }
    }
    return false;
  }

  private IEnumerator PrecacheFontGlyphs(Font theFont, int fontSize, FontStyle style, string glyphs)
  {
    int index = 0;
    while (index < glyphs.Length)
    {
      theFont.RequestCharactersInTexture(glyphs[index].ToString(), fontSize, style);
      yield return null;
      index++;
    }

    yield break;
  }

  private string GetRuntimePlatformString()
  {
    return UnityEngine.Application.platform.ToString();
  }
  
  private struct CachedFont
  {
    public string name;
    public int size;
    public FontStyle style;
  }
}
