using System.Reflection;
using BMNet;
using Xunit;

namespace Tests.Systems
{
    [Collection("Engine")]
    public class AntiCheatTests : Tests.Start.GameSession
    {
        // what a memory editor does: the plain copy of the value is changed, the hidden one is not
        static void Tamper(SecureAbility ability, float value)
        {
            // AttackPower holds a struct, so GetValue returns a boxed copy.
            FieldInfo f = typeof(SecureAbility).GetField("AttackPower");
            object boxed = f.GetValue(ability);
            boxed.GetType().GetField("fake", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boxed, value);
            // The changed box must be written back, or the ability keeps its untouched value.
            f.SetValue(ability, boxed);
        }

        [Fact]
        public void B10_TamperedObscuredValueIsReported()
        {
            Boot("b10-device-0001");
            SecureAbility ability = new SecureAbility();
            ability.AttackPower = 120f;
            Tamper(ability, 9999f);
            float attack = ability.AttackPower; // reading the value is what checks it
            // "wait 1" lets the report go out.
            Assert.Contains("abuse reported: type " + (int)AbuseType.ET_CHEAT, Printed("wait 1"));
        }
    }
}
