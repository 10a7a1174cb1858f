/*
 * Adds to the shared GUI a manual-check header, a fuzzy recognition toggle, a button that loads
 * scene 0, and two buttons that start the check or replace coroutine on the shared text, each
 * ignored until its interval has passed since its last use.
 */
namespace Crosstales.BadWord
{
   public class GUIManual : GUIBase
   {
      public GUIManual() : base() { }

      public override void OnGUI()
      {
         base.OnGUI();

         UnityEngine.GUI.Label(new UnityEngine.Rect((UnityEngine.Screen.width - 90) / 2, 36, 90f, 24f), "Manual check");

         BadWordFilter.FuzzyMode = UnityEngine.GUI.Toggle(new UnityEngine.Rect((UnityEngine.Screen.width - 140) / 2, 72, 140f, 24f), BadWordFilter.FuzzyMode, "Fuzzy recognition");

         if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width - 166, 16, 150f, 30f), "Switch to automatic"))
         {
            UnityEngine.Application.LoadLevel(0);
         }

         // A click counts only after more than IntervalCheck seconds; the counter resets only when
         // non-empty text is checked, so a click on empty text reports no bad words without
         // starting the cooldown.
         if (UnityEngine.GUI.Button(new UnityEngine.Rect((UnityEngine.Screen.width - 200) / 2, UnityEngine.Screen.height - 96, 200f, 30f), "Test for bad words") && this.elapsedTimeCheck > this.IntervalCheck)
         {
            if (!string.IsNullOrEmpty(GUIBase.textFieldString))
            {
               StartCoroutine(this.checkBadWords());

               this.elapsedTimeCheck = 0f;
            }
            else
            {
               labelStatus = "Bad words: no bad words detected :-)";
            }
         }

         if (UnityEngine.GUI.Button(new UnityEngine.Rect((UnityEngine.Screen.width - 200) / 2, UnityEngine.Screen.height - 46, 200f, 30f), "Replace all bad words") && this.elapsedTimeReplace > this.IntervalReplace)
         {
            if (!string.IsNullOrEmpty(GUIBase.textFieldString))
            {
               StartCoroutine(this.replaceBadWords());

               this.elapsedTimeReplace = 0f;
            }

            labelStatus = "Bad words: no bad words detected :-)";
         }
      }
   }
}
