/*
 * Options screen. Init copies the GameCore settings and the saved language into the controls, and
 * Clear writes them back and saves the application data. Volume sliders apply immediately, while
 * the checkboxes take effect only in Clear. If GameCore reports a changed option or the language
 * index differs, Clear asks through a two-button popup whether to restart now; confirming fades
 * out and pushes the update scene. The light and shadow checkboxes are linked.
 */
using UnityEngine;

public class Option : Section {
    public dfSlider bgm;
    public dfSlider etc;

    public dfCheckbox use_light;
    public dfCheckbox use_shadow;
    public dfCheckbox use_fog;
    public dfCheckbox use_bloom;
    public dfCheckbox use_anisotropy;
    public dfCheckbox use_gore;
    public dfCheckbox use_everyplay;
    
    public dfDropdown language;
    
    public DeviceLink link = null;

    public dfLabel version;

    /// <summary>
    /// Dropdown index loaded in Init: 1 when the saved language is Korean, and 0 otherwise or when
    /// nothing was saved. Clear compares against it to detect a language change.
    /// </summary>
    private int selected_language = 0;

    private void Start() {
        // The light and shadow links are subscribed before the generic toast handler, so they run
        // first.
        use_light.CheckChanged += OnChangedLight;
        use_shadow.CheckChanged += OnChangedShadow;

        use_light.CheckChanged += OnChangedCheck;
        use_shadow.CheckChanged += OnChangedCheck;
        use_fog.CheckChanged += OnChangedCheck;
        use_bloom.CheckChanged += OnChangedCheck;
        use_gore.CheckChanged += OnChangedCheck;
        use_anisotropy.CheckChanged += OnChangedCheck;
        use_everyplay.CheckChanged += OnChangedCheck;
    }

    #region Common Methods
    protected override void Init() {
        base.Init();

        bgm.Value = GameCore.bgmVolume;
        etc.Value = GameCore.etcVolume;

        use_light.IsChecked = GameCore.useLight;
        use_shadow.IsChecked = GameCore.useShadow;
        use_fog.IsChecked = GameCore.useFog;
        use_bloom.IsChecked = GameCore.useBloom;
        use_anisotropy.IsChecked = GameCore.useAnisotropic;
        use_gore.IsChecked = GameCore.useGore;
        use_everyplay.IsChecked = GameCore.everyPlay;

        bgm.ValueChanged += BGMChanged;
        etc.ValueChanged += EffectChanged;

        byte language = 0;
        // Any saved language other than Korean maps to index 0.
        if (SaveDataMgr.LoadApplicationData<byte>("?tag=LOCALIZE", out language)) {
            switch ((SystemLanguage)language) {
                case SystemLanguage.Korean:
                    this.language.SelectedIndex = selected_language = 1;
                    break;
                default:
                    this.language.SelectedIndex = selected_language = 0;
                    break;
            }
        }

        GameCore core = FindObjectOfType(typeof(GameCore)) as GameCore;
        version.Text = Util.AppendString("v", core.bundleversion);
    }

    protected override void SetTitle() {
        CampMgr.Instance.SetTitle("OPTION");
    }

    private void OnChangedLight(dfControl control, bool is_checked) {
        // Unchecking light forces shadow off. Rechecking it restores shadow to the stored GameCore
        // value, which Clear has not overwritten yet.
        if (!is_checked) {
            use_shadow.IsChecked = false;
        }
        else {
            use_shadow.IsChecked = GameCore.useShadow;
        }
    }

    private void OnChangedShadow(dfControl control, bool is_checked) {
        // Checking shadow while light is off immediately unchecks it again.
        if (is_checked) {
            use_shadow.IsChecked = use_light.IsChecked;
        }
    }

    private void OnApply(bool is_ok) {
        if (is_ok) {
            // Fades from 0 to 1 and then restarts. Declining does nothing more, and the settings
            // stay saved.
            StartCoroutine(CampMgr.Instance.FadeOut(0f, 1f, OnRestart));
        }
    }

    protected override void Clear() {
        GameCore.BGMVolume = bgm.Value;
        GameCore.ETCVolume = etc.Value;

        GameCore.UseLight = use_light.IsChecked;
        GameCore.UseShadow = use_shadow.IsChecked;
        GameCore.UseFog = use_fog.IsChecked;
        GameCore.UseBloom = use_bloom.IsChecked;
        GameCore.UseAnisotropic = use_anisotropy.IsChecked;
        GameCore.UseGore = use_gore.IsChecked;
        GameCore.EveryPlay = use_everyplay.IsChecked;

        // Read after all the setters above, so it reflects the values just written.
        bool isRestart = GameCore.ChangedOption;

        // Index 0 stores English and index 1 stores Korean. Any other index still triggers the
        // restart prompt but writes nothing.
        if (language.SelectedIndex != selected_language) {
            isRestart = true;
            switch (language.SelectedIndex) {
                case 0:
                    SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)SystemLanguage.English);
                    break;
                case 1:
                    SaveDataMgr.WriteApplicationData<byte>("?tag=LOCALIZE", (byte)SystemLanguage.Korean);
                    break;
            }
        }

        // Saved before the popup, so the changes persist whether or not the restart is accepted.
        SaveDataMgr.SaveApplicationData();

        if(isRestart) {
            Popup popup = PopupMgr.AddPopup(PopupType.TWO, OnApply);
            popup.SetData<string>("APPLYNOW");
        }

        base.Clear();
    }
    #endregion

    #region Event Listener

    private void BGMChanged(object control, float value) {
        // Volume changes are applied immediately rather than waiting for Clear.
        GameCore.bgmVolume = value;
        Util.SetVolume();
    }

    private void EffectChanged(object control, float value) {
        GameCore.etcVolume = value;
        Util.SetVolume();
    }

    public void OpenAccountLink() {
        link.Init();
    }

    public void CloseAccountLink() {
        link.Clear();
    }

    public void ShowEveryPlay() {
        GameCore.ShowEveryPlay();
    }

    #endregion

    private void OnChangedCheck(dfControl control, bool is_ckecked) {
        // Shows a toast whenever any graphics checkbox becomes checked.
        if (is_ckecked) {
            CampMgr.Instance.AddToast(Util.LocalizedContentsString("OPTION"));
        }
    }

    private void OnRestart() {
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
    }

    public void PrivacyPolicy() {
        // Opens the privacy policy page in an external browser.
        Application.OpenURL("http://www.studio.example/Main/PrivacyPolicy");
    }

    public void AccessTerms() {
        Application.OpenURL("http://www.studio.example/Main/TermsofService");
    }
}
