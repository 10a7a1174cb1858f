/*
 * Provides the shared immediate-mode GUI for the bad word filter test screens. Each OnGUI pass
 * draws language and special filter toggles, the replacement characters field and a text area, and
 * writes every change straight back into static fields or BadWordFilter settings. The static
 * filter flags are seeded once from the first instance's inspector values and then kept for later
 * instances. activeFilters turns the flags into the source identifiers that the check and replace
 * coroutines pass to BadWordFilter. Update only advances two timers, which subclasses compare with
 * the intervals to throttle their buttons; overrides must call the base Start, Update and OnGUI.
 */
using System.Collections;
using System.Collections.Generic;

namespace Crosstales.BadWord
{
   public abstract class GUIBase : UnityEngine.MonoBehaviour
   {
      #region Variables

      /// <summary>
      /// Inspector defaults only: Start copies them into the matching static fields once, and after
      /// that the toggles read and write only the statics, so changing these at run time has no
      /// effect.
      /// </summary>
      public bool FilterEnglish = true;
      public bool FilterArabic;
      public bool FilterChinese;
      public bool FilterCzech;
      public bool FilterDanish;
      public bool FilterDutch;
      public bool FilterFinnish;
      public bool FilterFrench;
      public bool FilterGerman;
      public bool FilterHungarian;
      public bool FilterItalian;
      public bool FilterJapanese;
      public bool FilterKorean;
      public bool FilterNorwegian;
      public bool FilterPolish;
      public bool FilterPortuguese;
      public bool FilterRussian;
      public bool FilterSpanish;
      public bool FilterSwedish;
      public bool FilterThai;
      public bool FilterTurkish;
      public bool FilterUserNames;
      /// <summary>
      /// Hidden from the inspector and true by default, so the global source stays in activeFilters
      /// unless code clears it.
      /// </summary>
      [UnityEngine.HideInInspector]
      public bool FilterGlobal = true;

      public UnityEngine.Texture Logo = null;

      /// <summary>
      /// Minimum seconds between two checks and between two replacements; subclasses compare the
      /// elapsed counters against them.
      /// </summary>
      public float IntervalCheck = 0.5f;
      public float IntervalReplace = 0.5f;

      /// <summary>
      /// Seconds since the last check or replacement; Update adds each frame's delta, and only a
      /// subclass resets them to zero.
      /// </summary>
      protected float elapsedTimeCheck = 0f;
      protected float elapsedTimeReplace = 0f;

      /// <summary>
      /// Text shown below the text area; checkBadWords overwrites it with its result.
      /// </summary>
      protected string labelStatus = "Bad words: not tested";

      /// <summary>
      /// While true, the next textGUI pass moves keyboard focus to the text area and clears the
      /// flag, so focus is forced only once.
      /// </summary>
      protected bool refocus = true;

      /// <summary>
      /// Pixels between the tops of consecutive toggles in every column.
      /// </summary>
      private int rowSpace = 28;
      #endregion


      #region Private variables

      /// <summary>
      /// Static, like the flags below, so the values outlive this component: only the first GUIBase
      /// to run Start seeds them, and any later instance, even one in a newly loaded scene, keeps
      /// the choices made through the toggles.
      /// </summary>
      private static bool baseInitalized = false;

      private static bool filterArabic = false;
      private static bool filterChinese = false;
      private static bool filterCzech = false;
      private static bool filterDanish = false;
      private static bool filterDutch = false;
      private static bool filterEnglish = true;
      private static bool filterFinnish = false;
      private static bool filterFrench = false;
      private static bool filterGerman = false;
      private static bool filterHungarian = false;
      private static bool filterItalian = false;
      private static bool filterJapanese = false;
      private static bool filterKorean = false;
      private static bool filterNorwegian = false;
      private static bool filterPolish = false;
      private static bool filterPortuguese = false;
      private static bool filterRussian = false;
      private static bool filterSpanish = false;
      private static bool filterSwedish = false;
      private static bool filterThai = false;
      private static bool filterTurkish = false;
      private static bool filterUserNames = false;
      private static bool filterGlobal = true;

      /// <summary>
      /// Text area contents, static so the text survives a switch to another GUIBase instance.
      /// </summary>
      protected static string textFieldString = string.Empty;

      #endregion


      #region MonoBehaviour methods

      public virtual void Start()
      {
         if (!GUIBase.baseInitalized)
         {
            GUIBase.filterArabic = this.FilterArabic;
            GUIBase.filterChinese = this.FilterChinese;
            GUIBase.filterCzech = this.FilterCzech;
            GUIBase.filterDanish = this.FilterDanish;
            GUIBase.filterDutch = this.FilterDutch;
            GUIBase.filterEnglish = this.FilterEnglish;
            GUIBase.filterFinnish = this.FilterFinnish;
            GUIBase.filterFrench = this.FilterFrench;
            GUIBase.filterGerman = this.FilterGerman;
            GUIBase.filterHungarian = this.FilterHungarian;
            GUIBase.filterItalian = this.FilterItalian;
            GUIBase.filterJapanese = this.FilterJapanese;
            GUIBase.filterKorean = this.FilterKorean;
            GUIBase.filterNorwegian = this.FilterNorwegian;
            GUIBase.filterPolish = this.FilterPolish;
            GUIBase.filterPortuguese = this.FilterPortuguese;
            GUIBase.filterRussian = this.FilterRussian;
            GUIBase.filterSpanish = this.FilterSpanish;
            GUIBase.filterSwedish = this.FilterSwedish;
            GUIBase.filterThai = this.FilterThai;
            GUIBase.filterTurkish = this.FilterTurkish;
            GUIBase.filterUserNames = this.FilterUserNames;
            GUIBase.filterGlobal = this.FilterGlobal;

            baseInitalized = true;
         }

         // Starting the counters at their intervals lets the buttons work almost at once: with
         // IntervalCheck 0.5 the counter is 0.5 plus the first frame's delta after one Update,
         // already greater than 0.5.
         this.elapsedTimeCheck = this.IntervalCheck;
         this.elapsedTimeReplace = this.IntervalReplace;
      }

      /// <summary>
      /// MonoBehaviour method called once per frame.
      /// </summary>
      public virtual void Update()
      {
         // No upper bound is kept; the counters only need to exceed the intervals.
         this.elapsedTimeCheck += UnityEngine.Time.deltaTime;
         this.elapsedTimeReplace += UnityEngine.Time.deltaTime;
      }

      /// <summary>
      /// Main GUI method.
      /// </summary>
      public virtual void OnGUI()
      {
         // Screen.width is an int, so the centering uses integer division: width 800 gives x =
         // (800 - 130) / 2 = 335.
         UnityEngine.GUI.Label(new UnityEngine.Rect((UnityEngine.Screen.width - 130) / 2, 16, 130f, 24f), Constants.ASSET_NAME + " " + Constants.ASSET_VERSION);

         if (UnityEngine.GUI.Button(new UnityEngine.Rect(16, 16, 150f, 30f), "Visit AssetStore"))
         {
            UnityEngine.Application.OpenURL("https://www.assetstore.unity3d.com/en/#!/content/26255");
         }

         // OnGUI can run several times per frame, once per GUI event, and every pass redraws all
         // of these controls.
         this.languageGUI();
         this.specialGUI();
         this.textGUI();
      }

      #endregion


      #region Protected methods

      protected void languageGUI()
      {
         UnityEngine.GUI.Label(new UnityEngine.Rect(16, 128, 500, 24), "Enabled language filters:");

         // Two columns start at y 160 and step 28 pixels: eleven toggles at x 16 ending at y 440,
         // then ten at x 128 ending at y 412.
         int yPos = 160;

         // GUI.Toggle returns the possibly clicked state, and storing it back into the static
         // field is what makes a click stick for the next pass.
         GUIBase.filterArabic = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterArabic, "Arabic");
         yPos += this.rowSpace;
         GUIBase.filterChinese = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterChinese, "Chinese");
         yPos += this.rowSpace;
         GUIBase.filterCzech = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterCzech, "Czech");
         yPos += this.rowSpace;
         GUIBase.filterDanish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterDanish, "Danish");
         yPos += this.rowSpace;
         GUIBase.filterDutch = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterDutch, "Dutch");
         yPos += this.rowSpace;
         GUIBase.filterEnglish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterEnglish, "English");
         yPos += this.rowSpace;
         GUIBase.filterFinnish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterFinnish, "Finnish");
         yPos += this.rowSpace;
         GUIBase.filterFrench = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterFrench, "French");
         yPos += this.rowSpace;
         GUIBase.filterGerman = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterGerman, "German");
         yPos += this.rowSpace;
         GUIBase.filterHungarian = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterHungarian, "Hungarian");
         yPos += this.rowSpace;
         GUIBase.filterItalian = UnityEngine.GUI.Toggle(new UnityEngine.Rect(16, yPos, 80, 24), GUIBase.filterItalian, "Italian");


         yPos = 160;

         GUIBase.filterJapanese = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterJapanese, "Japanese");
         yPos += this.rowSpace;
         GUIBase.filterKorean = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterKorean, "Korean");
         yPos += this.rowSpace;
         GUIBase.filterPortuguese = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterPortuguese, "Portuguese");
         yPos += this.rowSpace;
         GUIBase.filterPolish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterPolish, "Polish");
         yPos += this.rowSpace;
         GUIBase.filterNorwegian = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterNorwegian, "Norwegian");
         yPos += this.rowSpace;
         GUIBase.filterRussian = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterRussian, "Russian");
         yPos += this.rowSpace;
         GUIBase.filterSpanish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterSpanish, "Spanish");
         yPos += this.rowSpace;
         GUIBase.filterSwedish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterSwedish, "Swedish");
         yPos += this.rowSpace;
         GUIBase.filterThai = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterThai, "Thai");
         yPos += this.rowSpace;
         GUIBase.filterTurkish = UnityEngine.GUI.Toggle(new UnityEngine.Rect(128, yPos, 128, 24), GUIBase.filterTurkish, "Turkish");
      }

      protected void specialGUI()
      {
         // The column is anchored 236 pixels from the right edge, so it follows the screen width.
         UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width - 236, 128, 220, 24), "Enabled special filters:");

         int yPos = 160;

         // The first three toggles edit BadWordFilter's own settings directly; only Names changes
         // a GUIBase flag that activeFilters reads.
         BadWordFilter.CapitalizationCheckMode = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 236, yPos, 220, 24), BadWordFilter.CapitalizationCheckMode, "Prevent excessive capitalization");
         yPos += this.rowSpace;
         BadWordFilter.PunctuationCheckMode = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 236, yPos, 220, 24), BadWordFilter.PunctuationCheckMode, "Prevent excessive punctuation");
         yPos += this.rowSpace;
         BadWordFilter.DomainCheckMode = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 236, yPos, 168, 24), BadWordFilter.DomainCheckMode, "Domains");
         yPos += this.rowSpace;
         GUIBase.filterUserNames = UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 236, yPos, 168, 24), GUIBase.filterUserNames, "Names");
         yPos += this.rowSpace;
         UnityEngine.GUI.Toggle(new UnityEngine.Rect(UnityEngine.Screen.width - 236, yPos, 168, 24), GUIBase.filterGlobal, "Global");
      }

      protected void textGUI()
      {
         UnityEngine.GUI.Label(new UnityEngine.Rect((UnityEngine.Screen.width - 400) / 2, (UnityEngine.Screen.height - 200) / 2 - 44, 100, 30), "Replace chars:");
         // Edits BadWordFilter.ReplaceCharacters live, so the next replacement uses whatever is
         // typed here.
         BadWordFilter.ReplaceCharacters = UnityEngine.GUI.TextField(new UnityEngine.Rect((UnityEngine.Screen.width - 400) / 2 + 100, (UnityEngine.Screen.height - 200) / 2 - 48, 300, 30), BadWordFilter.ReplaceCharacters);

         // Naming the next control lets FocusControl below target the text area.
         UnityEngine.GUI.SetNextControlName("MyTextField");
         GUIBase.textFieldString = UnityEngine.GUI.TextArea(new UnityEngine.Rect((UnityEngine.Screen.width - 400) / 2, (UnityEngine.Screen.height - 200) / 2, 400, 200), GUIBase.textFieldString);

         // The status label sits under the text area: for height 600 the area spans y 200 to 400
         // and the label starts at (600 - 100) / 2 + 176 = 426.
         UnityEngine.GUI.Label(new UnityEngine.Rect((UnityEngine.Screen.width - 400) / 2, (UnityEngine.Screen.height - 100) / 2 + 176, 400, 100), this.labelStatus);

         // The logo is drawn at its native size, 8 pixels in from the bottom-right corner, and
         // skipped when none is assigned.
         if (Logo != null)
            UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(UnityEngine.Screen.width - Logo.width - 8, UnityEngine.Screen.height - Logo.height - 8, Logo.width, Logo.height), Logo);

         if (this.refocus)
         {
            UnityEngine.GUI.FocusControl("MyTextField");
            this.refocus = false;
         }
      }

      /// <summary>
      /// Builds the source identifiers in a fixed order from the static flags: German adds two
      /// entries, names and global come last, and with every flag off the array is empty; with the
      /// defaults, English and Global, the result is en followed by global.
      /// </summary>
      protected string[] activeFilters()
      {
         List<string> filters = new List<string>();

         if (GUIBase.filterArabic)
            filters.Add("ar");

         if (GUIBase.filterChinese)
            filters.Add("zh");

         if (GUIBase.filterCzech)
            filters.Add("cs");

         if (GUIBase.filterDanish)
            filters.Add("da");

         if (GUIBase.filterDutch)
            filters.Add("nl");

         if (GUIBase.filterEnglish)
            filters.Add("en");

         if (GUIBase.filterFinnish)
            filters.Add("fi");

         if (GUIBase.filterFrench)
            filters.Add("fr");

         if (GUIBase.filterGerman)
         {
            filters.Add("de");
            filters.Add("de_ch");
         }

         if (GUIBase.filterHungarian)
            filters.Add("hu");

         if (GUIBase.filterItalian)
            filters.Add("it");

         if (GUIBase.filterJapanese)
            filters.Add("ja");

         if (GUIBase.filterKorean)
            filters.Add("ko");

         if (GUIBase.filterNorwegian)
            filters.Add("no");

         if (GUIBase.filterPolish)
            filters.Add("pl");

         if (GUIBase.filterPortuguese)
            filters.Add("pt");

         if (GUIBase.filterRussian)
            filters.Add("ru");

         if (GUIBase.filterSpanish)
            filters.Add("es");

         if (GUIBase.filterSwedish)
            filters.Add("sv");

         if (GUIBase.filterThai)
            filters.Add("th");

         if (GUIBase.filterTurkish)
            filters.Add("tr");

         if (GUIBase.filterUserNames)
            filters.Add("names");

         if (GUIBase.filterGlobal)
            filters.Add("global");

         return filters.ToArray();
      }

      /// <summary>
      /// Runs Contains at once, then waits one frame before writing the status; on a hit it calls
      /// GetAll with a freshly built filter list on the text as it stands then and joins the words
      /// in quotes, so two hits x and y give Bad words: 'x', 'y'.
      /// </summary>
      protected IEnumerator checkBadWords()
      {
         bool found = BadWordFilter.Contains(GUIBase.textFieldString, this.activeFilters());

         yield return null;

         if (found)
         {
            this.labelStatus = "Bad words: '" + string.Join("', '", BadWordFilter.GetAll(GUIBase.textFieldString, this.activeFilters()).ToArray()) + "'";
         }
         else
         {
            this.labelStatus = "Bad words: no bad words detected :-)";
         }

      }

      protected IEnumerator replaceBadWords()
      {
         // Replacement happens synchronously when the coroutine starts, before the yield; the
         // yield only makes the coroutine end a frame later.
         GUIBase.textFieldString = BadWordFilter.ReplaceAll(GUIBase.textFieldString, this.activeFilters());

         yield return null;
      }
      #endregion
   }
}
