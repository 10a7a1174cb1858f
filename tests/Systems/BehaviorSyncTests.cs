/*
 * Checks behavior synchronisation end to end. In one test, a BehaviorSyncMgr client and a second
 * BehaviorClient exchange positions through the test server, and remote copies follow only their
 * own unit. In the other, a BehaviorRecorder writes sampled positions and animator values to a
 * file, and a replaying recorder restores them. The GameSession base supplies the server, device
 * and game-object helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class BehaviorSyncTests : Tests.Start.GameSession
    {
        /// <summary>
        /// Character with the components that BehaviorSync drives; mine marks the locally
        /// controlled one whose state is sent.
        /// </summary>
        static GameObject Character(string name, Vector3 position, bool mine)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<Animator>();
            go.AddComponent<CharacterAnimation>();
            go.AddComponent<BehaviorSync>().IsMyCharacter = mine;
            return go;
        }

        static BehaviorInfo Info(Vector3 p, int motion)
        {
            // A message as the peer sends it: facing +z at speed 1, with the given position and
            // motion hash.
            return new BehaviorInfo { unit_sn = "peer", position = new[] { p.x, p.y, p.z }, forward = new[] { 0f, 0f, 1f }, motionHash = motion, speed = 1f };
        }

        [Fact]
        public void BS1_TwoClientsPositionsRelayThroughTheServer()
        {
            Server();
            Game.NewDevice();
            // Points the manager at the test server's behavior port before the manager is added.
            PlayerPrefs.SetInt("BehaviorPort", GameServer.BehaviorServer.port);
            Game.Add<BehaviorSyncMgr>("BehaviorSyncMgr").IsHost = false;
            Character("mine", new Vector3(3f, 0f, 4f), true);
            GameObject copy = Character("copy", Vector3.zero, false);
            // The copy takes messages whose unit_sn is "peer"; the stranger's id differs, so it
            // must stay at the origin.
            copy.GetComponent<BehaviorSync>().UnitHashString = "peer";
            // another remote character: the peer's messages are not its own
            GameObject stranger = Character("stranger", Vector3.zero, false);
            stranger.GetComponent<BehaviorSync>().UnitHashString = "someone else";

            // the other device: a second client of the same class, the host
            BehaviorClient peer = new BehaviorClient();
            // Created with new rather than as a component, so the loop below pumps it by calling
            // FixedUpdate itself.
            peer.IsHost = true;
            List<BehaviorInfo> got = new List<BehaviorInfo>();
            peer.onBehaviorReceived += got.Add;
            peer.Connect2Server("127.0.0.1", GameServer.BehaviorServer.port, "peer", 2, 6789);

            int run = Animator.StringToHash("Base Layer.Run");
            Vector3 seen = new Vector3(7.5f, 0f, 7.5f);
            bool relayed = Game.StepUntil(() =>
            {
                peer.FixedUpdate();
                // Sends the (10,0,10) Run message every fifth frame, until the peer has received
                // something and the copy is within 0.05 of (7.5,0,7.5).
                if (Time.frameCount % 5 == 0)
                    peer.SendBehavior(Info(new Vector3(10f, 0f, 10f), run));
                return got.Count > 0 && Vector3.Distance(copy.transform.position, seen) < 0.05f;
            });
            Assert.True(relayed);
            // The first message the peer gets is the local character's position (3,0,4) under this
            // device's MyID.
            Assert.Equal(new[] { 3f, 0f, 4f }, got[0].position);
            Assert.Equal(BehaviorSyncMgr.MyID, got[0].unit_sn);
            Assert.Equal(Vector3.zero, stranger.transform.position);
            Assert.Equal(run, copy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash);
            peer.Disconnect();
        }

        static GameObject Actor(string guid, Vector3 position)
        {
            GameObject go = new GameObject(guid);
            // Built inactive so the GUID and the disabled MoveController are in place before the
            // components' Awake and OnEnable run on activation.
            go.SetActive(false);
            go.AddComponent<MoveController>().GUID = guid;
            go.GetComponent<MoveController>().enabled = false;
            go.AddComponent<Animator>();
            go.AddComponent<CharacterAnimation>();
            go.transform.position = position;
            go.SetActive(true);
            return go;
        }

        static void Frames(int n)
        {
            // Each frame waits 110 ms of real time after stepping.
            for (int i = 0; i < n; i++) { Engine.Step(); Thread.Sleep(110); }
        }

        [Fact]
        public void BS2_RecorderWritesItsFileAndReplaysIt()
        {
            Game.NewDevice();
            string file = Path.Combine(Application.persistentDataPath, "behaviors.json");
            GameObject a = Actor("unit-a", new Vector3(1f, 0f, 1f));
            GameObject b = Actor("unit-b", new Vector3(5f, 0f, 5f));
            BehaviorRecorder recorder = Game.Add<BehaviorRecorder>("BehaviorRecorder");
            recorder.file_path = file;
            Engine.Step();
            for (int i = 1; i <= 3; i++)
            {
                // Three samples move unit-a to x 2, 3 and 4 with Speed 1, 2 and 3, while unit-b
                // stays at (5,0,5).
                a.transform.position = new Vector3(1f + i, 0f, 1f);
                a.GetComponent<Animator>().SetFloat("Speed", i);
                Frames(1);
            }
            // Destroying the recorder and stepping once more leaves the file written.
            Object.Destroy(recorder.gameObject);
            Engine.Step();
            Assert.Contains("unit-b", File.ReadAllText(file));

            a.transform.position = b.transform.position = Vector3.zero;
            GameObject player = new GameObject("BehaviorReplayer");
            // Created inactive so isRePlay and file_path are set before the recorder starts.
            player.SetActive(false);
            BehaviorRecorder replay = player.AddComponent<BehaviorRecorder>();
            replay.isRePlay = true;
            replay.file_path = file;
            player.SetActive(true);
            Frames(2);
            // Replay restores unit-b after two frames, and unit-a's last sample, (4,0,1) with
            // Speed 3, after four more.
            Assert.Equal(new Vector3(5f, 0f, 5f), b.transform.position);
            Frames(4);
            Assert.Equal(new Vector3(4f, 0f, 1f), a.transform.position);
            Assert.Equal(3f, a.GetComponent<Animator>().GetFloat("Speed"));
        }
    }
}
