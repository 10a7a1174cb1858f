/*
 * Builds a debug menu as a scene would, then checks when its entries are drawn by counting calls
 * to each entry's getter. An entry stays undrawn while the menu is collapsed or hidden and is
 * drawn once the menu is expanded, visible and showing its submenu. Flipping the gore entry
 * changes the option and saves it.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class DebugMenuTests
    {
        // as a scene holds it: the serialised fields set before Awake
        static GUIDebugMenu Menu()
        {
            GameObject go = new GameObject("GUIDebugMenu");
            go.SetActive(false);
            GUIDebugMenu menu = go.AddComponent<GUIDebugMenu>();
            // Both fields are private and set by reflection while the object is inactive; the
            // empty list gives the menu no platform settings.
            typeof(GUIDebugMenu).GetField("InitiallyVisible", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, true);
            typeof(GUIDebugMenu).GetField("PlatformSettingsList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu, new List<GUIDebugMenuDisplaySettings>());
            go.SetActive(true);
            return menu;
        }

        [Fact]
        public void DB1_OpenedMenuDrawsItsEntryAndTheEntryChangesTheOption()
        {
            Game.NewDevice();
            GameCore.useGore = true;
            GUIDebugMenu menu = Menu();
            GUIDebugMenuEntrySubmenu root = menu.GetRootMenu();
            // Options is a submenu under root, and the entries go into it rather than into root.
            GUIDebugMenuEntrySubmenu options = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Options", menu, root));
            menu.AddMenu(root, options);
            int drawn = 0;
            GUIDebugMenuEntryValueType<bool> gore = new GUIDebugMenuEntryValueType<bool>(GUIDebugMenuItemDefinition.CreateForObject("Gore", menu, options,
                v => GameCore.UseGore = (bool)v, e => { drawn++; return GameCore.useGore; }));
            options.AddEntry(gore);

            Engine.Step(2);
            Assert.Equal(0, drawn);          // only the DEBUG button shows
            menu.SetExpanded(true);          // what the DEBUG button does
            menu.SetActiveSubmenu(options);  // what the toolbar button does
            Engine.Step(2);
            // Two steps after opening, the getter has run at least twice.
            Assert.True(drawn >= 2);

            gore.OnChange(!(bool)gore.GetCurrentValue());   // what the toggle does when it flips
            Assert.False(GameCore.useGore);
            // Saving and reading the USEGORE tag back shows the property setter also stored the
            // new value in application data.
            SaveDataMgr.SaveApplicationData();
            bool saved;
            Assert.True(SaveDataMgr.LoadApplicationData<bool>("?tag=USEGORE", out saved));
            Assert.False(saved);
        }

        [Fact]
        public void DB1_HiddenMenuDrawsNothing()
        {
            Game.NewDevice();
            GUIDebugMenu menu = Menu();
            GUIDebugMenuEntrySubmenu root = menu.GetRootMenu();
            GUIDebugMenuEntrySubmenu options = new GUIDebugMenuEntrySubmenu(GUIDebugMenuItemDefinition.CreateForSubmenu("Options", menu, root));
            menu.AddMenu(root, options);
            int drawn = 0;
            options.AddEntry(new GUIDebugMenuEntryValueType<int>(GUIDebugMenuItemDefinition.CreateForData("Level", menu, options, v => { }, e => { drawn++; return 5; }, 1, 60)));
            menu.SetExpanded(true);
            menu.SetActiveSubmenu(options);
            // Hidden after being expanded on the submenu, so visibility alone keeps the entry
            // undrawn; shown again, it is drawn within one step.
            menu.SetVisible(false);
            Engine.Step(3);
            Assert.Equal(0, drawn);
            menu.SetVisible(true);
            Engine.Step(1);
            Assert.True(drawn > 0);
        }
    }
}
