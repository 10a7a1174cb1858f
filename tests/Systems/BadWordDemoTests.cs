/*
 * Puts the Crosstales BadWord demo page on a fresh device, runs its check and replace handlers,
 * and reads the results back by reflection from the shared static text field and the page's status
 * label.
 */
using System.Collections;
using System.Reflection;
using Crosstales.BadWord;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    // The Crosstales demo page: the engine runs its Start/Update/OnGUI; the buttons' handlers are started as OnGUI starts them.
    [Collection("Engine")]
    public class BadWordDemoTests
    {
        /// <summary>
        /// Both static and instance members of any visibility, since textFieldString is read as
        /// static and labelStatus per page.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static GUIManual Page()
        {
            Game.NewDevice();
            GameObject go = new GameObject("GUIManual");
            // The object is inactive while the component is added, so FilterKorean is set before
            // the component wakes.
            go.SetActive(false);
            GUIManual page = go.AddComponent<GUIManual>();
            page.FilterKorean = true;
            go.SetActive(true);
            Engine.Step(30);   // past IntervalCheck / IntervalReplace
            return page;
        }

        /// <summary>
        /// textFieldString is static, so the target is null and all pages share one text.
        /// </summary>
        static void Type(string text) { typeof(GUIBase).GetField("textFieldString", Any).SetValue(null, text); }
        static string Text() { return (string)typeof(GUIBase).GetField("textFieldString", Any).GetValue(null); }
        static string Shown(GUIManual page) { return (string)typeof(GUIBase).GetField("labelStatus", Any).GetValue(page); }

        static void Press(GUIManual page, string handler)
        {
            // The handler is a private coroutine method; it is started on the page and given two
            // frames to run.
            page.StartCoroutine((IEnumerator)typeof(GUIBase).GetMethod(handler, Any).Invoke(page, null));
            Engine.Step(2);
        }

        [Fact]
        public void BW2_DemoFindsAndReplacesBadWords()
        {
            GUIManual page = Page();
            Assert.Equal("Bad words: not tested", Shown(page));
            // The sample holds an English and a Korean word, so the check must use both lists;
            // Page turned the Korean filter on.
            Type("you bastard 병신");
            Press(page, "checkBadWords");
            Assert.StartsWith("Bad words: '", Shown(page));
            Assert.Contains("bastard", Shown(page));
            Assert.Contains("병신", Shown(page));

            // Replace works on the same static text: the bad words change while the leading "you "
            // stays.
            Press(page, "replaceBadWords");
            Assert.StartsWith("you ", Text());
            Assert.DoesNotContain("bastard", Text());
            Assert.DoesNotContain("병신", Text());

            Rotator logo = new GameObject("Logo").AddComponent<Rotator>();
            logo.Speed = new Vector3(0f, 90f, 0f);
            // A speed of 90 over 50 steps should land near 90 degrees, which holds when the 50
            // steps add up to one second of frame time.
            Engine.Step(50);
            Assert.InRange(logo.transform.eulerAngles.y, 89f, 91f);
        }

        [Fact]
        public void BW2_CleanTextShowsNoBadWords()
        {
            GUIManual page = Page();
            Type("hello friend");
            Press(page, "checkBadWords");
            Assert.Equal("Bad words: no bad words detected :-)", Shown(page));
        }
    }
}
