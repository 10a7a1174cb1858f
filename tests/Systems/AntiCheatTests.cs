using System.Reflection;
using BMNet;
using UnityEngine;
using Tests.Quest;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class AntiCheatTests
    {
        // Init scene: GameCore (starts the detectors) and WebController; the web client is pointed at the test's server.
        static QuestMap.Server Boot()
        {
            Game.NewDevice();
            QuestMap.Server server = new QuestMap.Server();
            Game.Add<WebController>("WebController");
            Game.Add<GameCore>("GameCore");
            Engine.Step();
            object client = typeof(WebController).GetField("bmWebClient", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(WebController.Instance);
            client.GetType().GetField("serverURL", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(client, server.url);
            return server;
        }

        // what a memory editor does: the plain copy of the value is changed, the hidden one is not
        static void Tamper(SecureAbility ability, float value)
        {
            FieldInfo f = typeof(SecureAbility).GetField("AttackPower");
            object boxed = f.GetValue(ability);
            boxed.GetType().GetField("fake", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boxed, value);
            f.SetValue(ability, boxed);
        }

        [Fact]
        public void B10_TamperedObscuredValueIsReported()
        {
            QuestMap.Server server = Boot();
            try
            {
                SecureAbility ability = new SecureAbility();
                ability.AttackPower = 120f;
                Tamper(ability, 9999f);
                float attack = ability.AttackPower; // reading the value is what checks it
                Assert.True(Game.StepUntil(() => server.Find(PACKET_ID.Req_ReportAbuse) != null));
                PurePacket sent = server.Find(PACKET_ID.Req_ReportAbuse);
                Assert.Equal((byte)AbuseType.ET_CHEAT, sent.GetPacket<Req_ReportAbuse>().abuse_type);
            }
            finally { server.Stop(); }
        }
    }
}
