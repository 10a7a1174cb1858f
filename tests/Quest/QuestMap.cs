using System;
using System.Collections.Generic;
using System.Reflection;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // A quest run from the start against the server stand-in: a new character (its server-side state set first) starts
    // the altar's first quest in the camp, and the quest's map, which the scene would hold, gets the ground's floor and a
    // Mother with one MonsterSpawner at (0,0,20), plus what a test builds (before the scene's own objects wake).
    class QuestMap : Tests.Start.GameSession
    {
        public GameMgr gm;
        public PlayerHUD hud;
        /// <summary>
        /// Each map gets its own device, hence a fresh user and character in the shared server
        /// store.
        /// </summary>
        readonly string device = "q-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public PlayerController Player { get { return gm.LocalPlayer; } }
        // This character in the server's store.
        public GameServer.Character Stored() { return Char(device); }

        // bone: the character's bone; setup: more server-side state; build: the map's own objects;
        // start: the camp's commands that start the quest (the altar's first quest unless given).
        public static QuestMap Open(int bone = 100, int monster = 10001, Action<GameObject> build = null, Action<GameServer.Store, GameServer.Character> setup = null, params string[] start)
        {
            return new QuestMap().Start(bone, monster, build, setup, start);
        }

        public QuestMap Start(int bone = 100, int monster = 10001, Action<GameObject> build = null, Action<GameServer.Store, GameServer.Character> setup = null, params string[] start)
        {
            // Named "Q" plus the 10 hex characters after "q-". For example, "q-0123456789ab" gives
            // "Q0123456789". Bone is set before login, so the client reads it.
            ToCamp(device, "Q" + device.Substring(2, 10), (s, c) => { c.bone = bone; if (setup != null) setup(s, c); });
            Action<int, string> scene = Scenes.Builder;
            // Wraps the builder already installed, which records loaded scenes. The wrapper stays
            // in place for later loads too.
            Scenes.Builder = (i, n) =>
            {
                // Only scenes missing from the scene table get built. Build runs before the
                // chained builder, so the test's objects exist before the scene's own objects
                // wake.
                if (!UnityPlayer.SceneTable.Entries.ContainsKey(n)) Build(monster, build);
                scene(i, n);
            };
            // With no commands given, the altar's first quest is started.
            Do(start.Length > 0 ? start : new[] { "press quest_btn", "press Start" });
            // The assignment inside the condition keeps the GameMgr that was found.
            if (!StepUntil(() => (gm = UnityEngine.Object.FindObjectOfType<GameMgr>()) != null))
                throw new Exception("the quest map did not load");
            hud = PlayerHUD.Instance;
            return this;
        }

        // Another player, made from the start on another device (before Start); its character in the server's store.
        public GameServer.Character Other(Action<GameServer.Store, GameServer.Character> setup = null)
        {
            string other = "o-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            NewPlayer(other, "O" + other.Substring(2, 10));
            // The store is changed under its lock, since the server runs on its own thread.
            if (setup != null) lock (GameServer.Program.store.sync) setup(GameServer.Program.store, Char(other));
            return Char(other);
        }

        void Build(int monster, Action<GameObject> build)
        {
            new GameObject("Floor").AddComponent<Floor>();
            // The group's uid is 10. The Mother calls OnAttack when the player comes near.
            MonsterSpawner spawner = Group<MonsterSpawner>(new Vector3(0, 0, 20), 10, "OnAttack");
            // All five spawn slots hold the same monster index.
            spawner.monster_index = new[] { monster, monster, monster, monster, monster };
            // build receives the Mother's GameObject, the spawner's parent.
            if (build != null) build(spawner.transform.parent.gameObject);
        }

        // The user's commands (README's player): a press on a control, the screen, any other.
        public string Press(string control) { return Do("press " + control); }

        public string Show() { return Do("show"); }

        public new string Do(params string[] commands) { return base.Do(commands); }

        // The player's motions (animator states) entered while the user's commands run.
        public List<string> Motions(params string[] commands)
        {
            var names = new List<string>();
            // Records the name of each state entered, in order.
            Action<MecanimEvents.AnimationPacket> entered = p => names.Add(MecanimStates.GetStateName(p.nextState));
            MecanimEvents events = Player.GetComponentInChildren<MecanimEvents>();
            events.OnStateChanged += entered;
            // The handler is removed even if a command throws, so later commands add nothing to
            // this list.
            try { Do(commands); } finally { events.OnStateChanged -= entered; }
            return names;
        }

        // Texts of the HUD toasts shown so far.
        public List<string> Toasts()
        {
            var texts = new List<string>();
            // With true, inactive labels are included, so toasts that have already hidden still
            // count.
            foreach (dfLabel label in hud.toast.GetComponentsInChildren<dfLabel>(true))
                texts.Add(label.Text);
            return texts;
        }

        // Req_StartQuest answered and the fade-in done: the quest is in play.
        public void Play()
        {
            if (!StepUntil(() => gm.CurProcess == GameMgr.GameProcess.Play))
                throw new Exception("the quest did not start");
        }

        // A group at pos: a Mother whose area (radius 8) calls method on its spawner child T when the player comes near.
        public static T Group<T>(Vector3 pos, int uid, string method) where T : Spawner
        {
            // The root is named from the type; for example, MonsterSpawner gives "MonsterMother".
            T spawner = Area<T>(typeof(T).Name.Replace("Spawner", "Mother"), pos, 8f, uid);
            GameObject mother_go = spawner.transform.parent.gameObject;
            // Added after the spawner exists, since the binding refers to it.
            mother_go.AddComponent<Mother>().InAttackDistance = new[] { new ComponentBinding(spawner, method) };
            Placeholder.FillAll(mother_go);
            return spawner;
        }

        // A trigger sphere at pos holding a spawner child T.
        static T Area<T>(string name, Vector3 pos, float radius, int uid) where T : Spawner
        {
            var go = new GameObject(name);
            go.transform.position = pos;
            SphereCollider area = go.AddComponent<SphereCollider>();
            area.radius = radius;
            area.isTrigger = true;
            T spawner = new GameObject(typeof(T).Name).AddComponent<T>();
            spawner.transform.parent = go.transform;
            // At the area's centre, so the spawner shares pos.
            spawner.transform.localPosition = Vector3.zero;
            spawner.UID = uid;
            return spawner;
        }

        // The spawned Deadman held still at (0,0,20), facing monster_forward if given; the player at player_pos facing +z.
        public MonsterController Meet(Vector3 player_pos, Vector3? monster_forward = null)
        {
            Play();
            // This is 1.5 units from the Mother at z=20, well inside its radius of 8.
            Walk(new Vector3(0, 0, 18.5f));
            Assert.True(StepUntil(() => gm.Enemies.Count > 0, 5f));
            MonsterController monster = gm.Enemies[0];
            Hold(monster, new Vector3(0, 0, 20), monster_forward, player_pos);
            return monster;
        }

        // Stops monster's behaviour and moves it to pos (facing forward if given); the player at player_pos facing +z.
        public void Hold(MonsterController monster, Vector3 pos, Vector3? forward, Vector3 player_pos)
        {
            // The behavior tree is disabled before the agent stops, so nothing moves the monster
            // off pos again.
            monster.GetComponent<global::BehaviorTree>().DisableBehavior();
            monster.GetComponent<NavMeshAgent>().Stop();
            monster.transform.position = pos;
            if (forward != null) monster.transform.rotation = Quaternion.LookRotation(forward.Value);
            Player.transform.position = player_pos;
            Player.transform.rotation = Quaternion.LookRotation(Vector3.forward);
        }

        // A picker (trigger) at pos holding a spawner child, with its InTrigger and HitTrigger bindings.
        public static T Picker<T>(Vector3 pos, int uid, string in_method, string hit_method) where T : Spawner
        {
            T spawner = Area<T>("Picker", pos, 2f, uid);
            Picker picker = spawner.transform.parent.gameObject.AddComponent<Picker>();
            // A null in_method gives an empty binding array rather than null.
            picker.InTrigger = in_method == null ? new ComponentBinding[0] : new[] { new ComponentBinding(spawner, in_method) };
            picker.HitTrigger = new[] { new ComponentBinding(spawner, hit_method) };
            return spawner;
        }

        // Walks the player to pos and lets the physics step run.
        public void Walk(Vector3 pos)
        {
            Player.transform.position = pos;
            Engine.Step(2);
        }

        public bool StepUntil(Func<bool> done, float seconds = 10f)
        {
            return Tests.Systems.Game.StepUntil(done, seconds, 2);
        }

        // Keeps the characters, which the map puts with their feet below the ground's top, standing on it.
        public class Floor : MonoBehaviour
        {
            /// <summary>
            /// Runs after the frame's movement, so the correction is what stays. Only a y below 0
            /// is raised; characters above the ground are left alone.
            /// </summary>
            void LateUpdate()
            {
                foreach (CharacterController c in FindObjectsOfType<CharacterController>())
                    if (c.transform.position.y < 0f)
                        c.transform.position = new Vector3(c.transform.position.x, 0f, c.transform.position.z);
            }
        }
    }
}
