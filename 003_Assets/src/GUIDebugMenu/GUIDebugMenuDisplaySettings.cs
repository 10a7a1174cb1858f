using UnityEngine;

/// <summary>
/// Encapsulates values used by the library to manage the theme palate for the debug menu.
/// </summary>
/// <remarks>
/// Serves to encapsulate a per-platform theme like style sheet for the debug menu variants.
/// </remarks>
public class GUIDebugMenuDisplaySettings : ScriptableObject
{
  /// <summary>
  /// Comma delimited list of platforms that are handled by the controlling GUIDebugMenu component on the Prefab of Scene containing it.
  /// </summary>
  public string platformNames;

  // Skin
  public GUISkin debugMenuSkin;
  public Texture2D guiMenuToggleButtonTexture;

  // Theme
  public Color defaultColor = Color.white;
  public Color booleanToggleColor = Color.white;
  public Color numericLabelColor = Color.white;
  public Color numericSliderColor = Color.white;
  public Color enumLabelColor = Color.white;
  public Color enumValueColor = Color.white;
  public Color textLabelColor = Color.white;
  public Color textValueColor = Color.white;
  public Color submenuLabelColor = Color.white;
  public Color callbackLabelColor = Color.white;
  public string toolbarCollapsedPrefix = "[+]";
  public string toolbarExpandedPrefix = "[-]";
  public string submenuPostfix = "...";

  // Layout
  public float guiMenuToggleButtonWidth = 64f;
  public string guiMenuToggleButtonLabel = "DEBUG";
  public float guiToolbarButtonWidth = 200f;
  public float guiElementHeight = 64f;
  public float guiDebugMenuWidth = 300f;
  public float guiElementPadding = 5f;
  public float guiScrollBarThicknessHint = 18f;
}
