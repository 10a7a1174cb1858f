// Stand-in for the Unity player (the scenes): each scene is its entry objects, their inspector values and placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
    public static class SceneTable
    {
        // Build index -> scene name (SCENE_ID less "Scene_").
        public static readonly string[] Names = Enum.GetNames(typeof(SCENE_ID)).Where(n => n != "Scene_None").Select(n => n.Substring(6)).ToArray();

        // Scene -> entry objects, "Object: Component, Component" (a lone class names its object). Any other name is a quest map.
        public static readonly Dictionary<string, string[]> Entries = new Dictionary<string, string[]>
        {
            { "Init", new[] { "GameCore", "SceneMgr", "WebController", "InitGUI" } },
            { "Update", new[] { "UpdateGUI" } },
            { "Login", new[] { "LoginGUI" } },
            { "DevLogin", new string[0] },
            { "CreateCharacter", new[] { "CreateCharacterGUI", "TabController", "DummySpawner" } },
            { "Loading", new[] { "LoadingGUI" } },
            { "Camp", new[] { "CampMgr", "Altar", "Barracks", "Manufacture", "Pact: Pact, BloodPact", "FriendsSection", "PostBox", "AchievementSection", "Shop", "Option: Option, DeviceLink", "NoticeSection", "GuideSection", "Comunity", "DummySpawner", "ToastController", "EventToastController", "Main Camera: Camera" } },
            { "Game", new[] { "GameMgr", "PlayerHUD", "PlayerSpawner", "Main Camera: Camera, CameraMan", "toast: ToastController", "bossHPList: ToastController", "event_toast: EventToastController", "notice_toast: EventToastController", "Ground: BoxCollider" } },
        };

        // Inspector values the scenes hold.
        public static readonly Dictionary<string, Func<object>> Values = new Dictionary<string, Func<object>>
        {
            { "GameCore.bundleversion", () => "1.0" },
            { "SceneMgr.all_scenes", () => Names.Select(n => "Scene_" + n).ToList() },
            { "LoadingGUI.tips", () => Enumerable.Repeat(new Vector2(1, 2), 100).ToArray() },
            { "GameMgr.systemDataPrefabAll", () => Resources.Load("SystemDataPrefabAll") },
            { "GameMgr.playerMaterial", () => new GameMgr.SkinMaterial() },
            { "GameMgr.monsterMaterial", () => new GameMgr.SkinMaterial() },
        };

        /// <summary>
        /// Unlike Unity, which loads a scene's saved objects and inspector values, this stub builds
        /// each scene from the tables above. So only listed values, components of the same scene
        /// and controls named after a field get filled.
        /// </summary>
        public static void Build(int index, string name)
        {
            string[] entries;
            if (!Entries.TryGetValue(name, out entries)) entries = Entries["Game"];
            var made = new List<Component>();
            foreach (string entry in entries)
            {
                string[] parts = entry.Split(':');
                var go = Layout(entries == Entries["Game"] ? "Game" : name, parts[0].Trim());
                if (go.name == "Main Camera") go.tag = "MainCamera";
                if (go.name == "GameMgr") go.tag = "GameManager";
                foreach (string type in (parts.Length > 1 ? parts[1] : parts[0]).Split(','))
                    made.Add(go.GetComponent(Engine.FindType(type.Trim())) ?? go.AddComponent(Engine.FindType(type.Trim())));
            }
            var gui = new GameObject("GUI Manager");
            gui.AddComponent<dfGUIManager>();
            Control(typeof(dfPanel), gui.transform, "PopupPanel");
            new GameObject("AudioController").AddComponent<AudioController>().AudioCategories = new[] { new AudioCategory { Name = "BGM" }, new AudioCategory { Name = "SFX" } };

            if (name == "CreateCharacter") Tabs(made);
            foreach (Component c in made) Fill(c, made);
            foreach (Component c in made) Placeholder.FillAll(c.gameObject);
            if (entries == Entries["Game"]) Map(made);
        }

        // Inspector fields: listed values, the scene's own component of that type, a control named after the field.
        static void Fill(Component c, List<Component> made)
        {
            dfPanel root = c.GetComponent<Section>() != null ? c.GetComponent<Section>().panel : null;
            if (c is Section && ((Section)c).panel == null)
            {
                root = c.gameObject.AddComponent<dfPanel>();
                ((Section)c).panel = root = (dfPanel)Control(typeof(dfPanel), root.transform, "panel");
                root.IsVisible = false;
            }
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsInitOnly) continue;
                Func<object> v;
                if (Values.TryGetValue(c.GetType().Name + "." + f.Name, out v)) { f.SetValue(c, v()); continue; }
                if (f.GetValue(c) != null) continue;
                if (typeof(dfControl).IsAssignableFrom(f.FieldType))
                {
                    if (root == null) root = c.GetComponent<dfPanel>() ?? c.gameObject.AddComponent<dfPanel>();
                    f.SetValue(c, Control(f.FieldType, root.transform, f.Name));
                }
                else if (typeof(MonoBehaviour).IsAssignableFrom(f.FieldType))
                    f.SetValue(c, made.FirstOrDefault(m => f.FieldType.IsInstanceOfType(m) && m.name == f.Name) ?? made.FirstOrDefault(m => f.FieldType.IsInstanceOfType(m) && m != c));
            }
        }

        // An object may come from a layout prefab, Resources/Layout/<scene>/<object>.json (its inner controls and the fields pointing at them).
        static GameObject Layout(string scene, string name)
        {
            bool has = System.IO.File.Exists(System.IO.Path.Combine(Resources.Root, "Layout", scene, name + ".json"));
            var go = has ? (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Layout/" + scene + "/" + name)) : new GameObject(name);
            go.name = name;
            return go;
        }

        static dfControl Control(Type type, Transform parent, string name)
        {
            dfControl p = parent.GetComponent<dfControl>();
            dfControl c = p != null ? (dfControl)typeof(dfControl).GetMethod("AddControl").MakeGenericMethod(type).Invoke(p, null) : (dfControl)new GameObject(name).AddComponent(type);
            c.name = name;
            if (p == null) c.transform.parent = parent;
            return c;
        }

        // A quest map: the ground at the player's spawn point; the HUD's picker button handed to the HUD (as its script would).
        static void Map(List<Component> made)
        {
            var ground = made.OfType<BoxCollider>().First().gameObject;
            ground.layer = LayerMask.NameToLayer("ground");
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.GetComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            var hud = made.OfType<PlayerHUD>().First();
            hud.SetPickerButton(hud.hud.transform.Find("picker").GetComponent<dfButton>());
        }

        // Character creation: a tab per starter weapon set, each page driving the preview.
        static void Tabs(List<Component> made)
        {
            var tabs = made.OfType<TabController>().First();
            var gui = made.OfType<CreateCharacterGUI>().First();
            var panel = gui.GetComponent<dfPanel>();
            var strip = (dfTabstrip)Control(typeof(dfTabstrip), panel.transform, "strip");
            var pages = (dfPanel)Control(typeof(dfPanel), panel.transform, "pages");
            foreach (BMNet.ItemType type in new[] { BMNet.ItemType.Disposable, BMNet.ItemType.Strong, BMNet.ItemType.Legendary })
            {
                Control(typeof(dfButton), strip.transform, type.ToString());
                var page = pages.AddControl<dfPanel>();
                page.name = type + "Page";
                var tab = page.gameObject.AddComponent<GenerateTabControl>();
                tab.type = type;
                tab.gui = gui;
                tab.spawner = made.OfType<DummySpawner>().First();
            }
            strip.TabPages = pages;
            tabs.strip = strip;
        }
    }
}
