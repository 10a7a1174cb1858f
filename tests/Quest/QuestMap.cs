using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using BMNet;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // A quest map as its scene holds it: Init's WebController and SceneMgr, then GameMgr, PlayerHUD, PlayerSpawner,
    // the main camera and a Mother with one MonsterSpawner (UID 1). The web client talks to a loopback server.
    class QuestMap : IDisposable
    {
        public const int SpawnerUID = 1;
        public readonly Server server = new Server();
        public GameMgr gm;
        public Mother mother;
        public MonsterSpawner spawner;

        public PlayerHUD hud;
        public ToastController toasts;

        public PlayerController Player { get { return gm.LocalPlayer; } }

        // Texts of the HUD toasts shown so far.
        public List<string> Toasts()
        {
            var texts = new List<string>();
            foreach (dfLabel label in toasts.GetComponentsInChildren<dfLabel>(true))
                texts.Add(label.Text);
            return texts;
        }

        // The HUD's picker button (the HUD's button script, missing here, hands it to PlayerHUD.SetPickerButton).
        static void PickerButton(PlayerHUD hud)
        {
            dfButton button = new GameObject("PickerButton").AddComponent<dfButton>();
            button.AddControl<dfLabel>();
            hud.SetPickerButton(button);
        }

        public static QuestMap Open(int bone = 100, int monster = 10001, Action<GameObject> build = null, Action<Res_CreateQuest> server_data = null)
        {
            Application.RunFolder = Path.Combine(Path.GetTempPath(), "quest-" + Guid.NewGuid().ToString("N"));
            Engine.Reset();
            Scenes.Builder = null; // this map is built below, not by the scene table an earlier session left
            typeof(global::Player).GetField("m_Instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SystemDataMgr.Instance.Initialize(Resources.Load<GameObject>("SystemDataPrefabAll"));
            GameCore.IsInitialized = true;

            var map = new QuestMap();
            Engine.Batch(() =>
            {
                var scenes = new GameObject("SceneMgr").AddComponent<SceneMgr>();
                foreach (string id in Enum.GetNames(typeof(SCENE_ID)))
                    if (id != "Scene_None") scenes.all_scenes.Add(id);
                new GameObject("WebController").AddComponent<WebController>();
            });
            Engine.Step();
            object client = typeof(WebController).GetField("bmWebClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(WebController.Instance);
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, map.server.url);

            var info = new CharacterData { character_name = "tester", character_bone = bone };
            int sn = 1;
            foreach (int index in new[] { 30000, 55000, 60000, 65000, 70000, 75000 })
                info.wear_item.Add(new WearItemData { inven_sn = sn++, item_index = index });
            global::Player.Instance.Init(info, null, new List<MyAchievementData>(), "");

            GameMgr.quest_data = SystemDataMgr.Instance.QuestMgr.Find("200011");
            // the camp pushes the Game scene: Loading comes first, and the HUD ends it once the map is up
            SceneMgr.Instance.PushScene(SCENE_ID.Scene_Game, GameMgr.quest_data.Scene);
            Engine.Step(3);
            GameMgr.quest = new Res_CreateQuest { revive_count = 1, recovery_count = 3 };
            GameMgr.quest.monster_data.Add(new SpawnMonsterData { uid = SpawnerUID, spawner_type = SpawnerType.Mosnter });
            if (server_data != null) server_data(GameMgr.quest);

            GameCore.IsInitialized = true;
            Engine.Batch(() =>
            {
                new GameObject("GUI Manager").AddComponent<dfGUIManager>();
                new GameObject("PopupPanel").AddComponent<dfPanel>();
                var ground = new GameObject("Ground");
                ground.layer = LayerMask.NameToLayer("ground");
                ground.transform.position = new Vector3(0, -0.5f, 0);
                ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
                ground.AddComponent<Floor>();
                var camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                camera.AddComponent<CameraMan>();
                map.hud = new GameObject("PlayerHUD").AddComponent<PlayerHUD>();
                map.toasts = new GameObject("Toast").AddComponent<ToastController>();
                map.toasts.panel = map.toasts.gameObject.AddComponent<dfPanel>();
                map.hud.toast = map.toasts;
                map.hud.bossHPList = new GameObject("BossHPList").AddComponent<ToastController>();
                map.hud.bossHPList.panel = map.hud.bossHPList.gameObject.AddComponent<dfPanel>();
                Placeholder.FillAll(map.hud.gameObject);
                for (int i = 0; i < 3; i++)
                {
                    dfSprite icon = new GameObject("BuffIcon" + i).AddComponent<dfSprite>();
                    icon.AddControl<dfLabel>();
                    icon.gameObject.AddComponent<BuffIcon>();
                }
                new GameObject("PotionCount").AddComponent<ItemCount>().count = new GameObject("Count").AddComponent<dfLabel>();

                var player_spawner = new GameObject("PlayerSpawner").AddComponent<PlayerSpawner>();
                player_spawner.weapon = 30000;
                player_spawner.upper = 55000;
                player_spawner.lower = 60000;
                player_spawner.head = 65000;
                player_spawner.gloves = 70000;
                player_spawner.boots = 75000;
                player_spawner.start_animation = new string[0];

                map.spawner = Group<MonsterSpawner>(new Vector3(0, 0, 20), SpawnerUID, "OnAttack");
                map.spawner.monster_index = new[] { monster, monster, monster, monster, monster };
                GameObject mother_go = map.spawner.transform.parent.gameObject;
                map.mother = mother_go.GetComponent<Mother>();

                var gm_go = new GameObject("GameMgr");
                gm_go.tag = "GameManager";
                map.gm = gm_go.AddComponent<GameMgr>();
                map.gm.systemDataPrefabAll = Resources.Load<GameObject>("SystemDataPrefabAll");
                map.gm.playerSpawner = player_spawner;
                map.gm.playerMaterial = new GameMgr.SkinMaterial();
                map.gm.monsterMaterial = new GameMgr.SkinMaterial();
                if (build != null) build(mother_go);
            });
            PickerButton(map.hud);
            return map;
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
            var mother_go = new GameObject(typeof(T).Name.Replace("Spawner", "Mother"));
            mother_go.transform.position = pos;
            SphereCollider area = mother_go.AddComponent<SphereCollider>();
            area.radius = 8f;
            area.isTrigger = true;
            Mother mother = mother_go.AddComponent<Mother>();
            T spawner = new GameObject(typeof(T).Name).AddComponent<T>();
            spawner.transform.parent = mother_go.transform;
            spawner.transform.localPosition = Vector3.zero;
            spawner.UID = uid;
            mother.InAttackDistance = new[] { new ComponentBinding(spawner, method) };
            Placeholder.FillAll(mother_go);
            return spawner;
        }

        // The spawned Deadman held still at (0,0,20), facing monster_forward if given; the player at player_pos facing +z.
        public MonsterController Meet(Vector3 player_pos, Vector3? monster_forward = null)
        {
            Play();
            Walk(new Vector3(0, 0, 18.5f));
            Assert.True(StepUntil(() => gm.Enemies.Count > 0, 5f));
            MonsterController monster = gm.Enemies[0];
            Hold(monster, new Vector3(0, 0, 20), monster_forward, player_pos);
            return monster;
        }

        // Stops monster's behaviour and moves it to pos (facing forward if given); the player at player_pos facing +z.
        public void Hold(MonsterController monster, Vector3 pos, Vector3? forward, Vector3 player_pos)
        {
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
            var picker_go = new GameObject("Picker");
            picker_go.transform.position = pos;
            SphereCollider area = picker_go.AddComponent<SphereCollider>();
            area.radius = 2f;
            area.isTrigger = true;
            Picker picker = picker_go.AddComponent<Picker>();
            T spawner = new GameObject(typeof(T).Name).AddComponent<T>();
            spawner.transform.parent = picker_go.transform;
            spawner.transform.localPosition = Vector3.zero;
            spawner.UID = uid;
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

        public void Dispose() { server.Stop(); GameCore.IsInitialized = false; }

        // Keeps the characters, which the map puts with their feet below the ground's top, standing on it.
        public class Floor : MonoBehaviour
        {
            void LateUpdate()
            {
                foreach (CharacterController c in FindObjectsOfType<CharacterController>())
                    if (c.transform.position.y < 0f)
                        c.transform.position = new Vector3(c.transform.position.x, 0f, c.transform.position.z);
            }
        }

        // The game web server on loopback: keeps every request and answers the response class of the same name.
        public sealed class Server
        {
            public readonly List<PurePacket> requests = new List<PurePacket>();
            public readonly string url;
            public Func<PurePacket, object> answer = p => null;
            readonly HttpListener http = new HttpListener();

            public Server()
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                url = "http://127.0.0.1:" + port + "/game/proxy";
                http.Prefixes.Add("http://127.0.0.1:" + port + "/");
                http.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (http.IsListening)
                        {
                            HttpListenerContext c = http.GetContext();
                            string form = new StreamReader(c.Request.InputStream).ReadToEnd();
                            PurePacket req = null;
                            foreach (string field in form.Split('&'))
                                if (field.StartsWith("payload="))
                                    req = PurePacket.Deserialize(WebUtility.UrlDecode(field.Substring(8)));
                            lock (requests) requests.Add(req);
                            object res = answer(req) ?? Activator.CreateInstance(typeof(Res_CreateQuest).Assembly.GetType("BMNet.Res_" + ((PACKET_ID)req.pid).ToString().Substring(4)));
                            MethodInfo create = typeof(PurePacket).GetMethod("Create").MakeGenericMethod(res.GetType());
                            byte[] bytes = Encoding.UTF8.GetBytes(((PurePacket)create.Invoke(null, new[] { res })).Serialize());
                            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            c.Response.Close();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            public PurePacket Find(PACKET_ID id)
            {
                lock (requests) return requests.Find(p => p != null && p.pid == (int)id);
            }
            public void Stop() { http.Close(); }
        }
    }
}
