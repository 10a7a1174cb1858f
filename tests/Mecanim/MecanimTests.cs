using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Mecanim
{
    [Collection("Engine")]
    public class MecanimTests
    {
        static MecanimStates Character(out Animator animator)
        {
            Engine.Reset();
            var go = new GameObject("character");
            animator = go.AddComponent<Animator>();
            var states = go.AddComponent<MecanimStates>();
            go.GetComponent<MecanimEvents>().layerEnabled.Add(true);
            return states;
        }

        [Fact]
        public void ME1_StateFunctionsFollowTheAnimatorState()
        {
            Animator animator;
            var states = Character(out animator);
            var log = new List<string>();
            states["Base Layer.Idle"].Start(() => log.Add("idle start")).Update(() => log.Add("idle update")).Finally(() => log.Add("idle exit"));
            states["Base Layer.Run"].Start(() => log.Add("run start"));

            Engine.Step();
            Assert.Equal(new[] { "idle start", "idle update" }, log);
            Engine.Step(2);
            Assert.Equal(3, log.FindAll(s => s == "idle update").Count);

            animator.Play("Base Layer.Run");
            log.Clear();
            Engine.Step(3);
            // the animator is polled after Update, so idle updates once more, then never again
            Assert.Equal(new[] { "idle update", "idle exit", "run start" }, log);
        }

        [Fact]
        public void ME1_StateNameWithoutLayerIsRefused()
        {
            Animator animator;
            var states = Character(out animator);
            var e = Assert.Throws<Exception>(() => states["Idle"] = new MecanimState());
            Assert.Contains("layer name", e.Message);
        }

        [Fact]
        public void ME2_EventsRaiseStateChangeAndMapParameters()
        {
            Animator animator;
            var states = Character(out animator);
            var events = states.GetComponent<MecanimEvents>();
            var changes = new List<int>();
            events.OnStateChanged += p => changes.Add(p.nextState);
            float speed = 2.5f;
            events[() => speed] = "Speed";

            Engine.Step();
            animator.Play("Base Layer.Attack");
            Engine.Step();
            speed = 4f;
            Engine.Step();

            Assert.Equal(new[] { Animator.StringToHash("Base Layer.Idle"), Animator.StringToHash("Base Layer.Attack") }, changes);
            Assert.Equal(4f, animator.GetFloat("Speed"));
        }

        [Fact]
        public void ME4_SetStateOnClickSetsTheTargetsState()
        {
            Engine.Reset();
            var target = new GameObject("target");
            var animator = target.AddComponent<Animator>();
            var button = new GameObject("button").AddComponent<SetState>();
            button.target = target;
            button.state = "Base Layer.Open";

            button.SendMessage("OnClick");

            Assert.Equal(Animator.StringToHash("Base Layer.Open"), animator.GetCurrentAnimatorStateInfo(0).nameHash);
        }

        [Fact]
        public void ME5_TriangleClosestPointAndDistance()
        {
            var t = new Triangle(new Vector3(1f, 1f, 1f), new Vector3(3f, 1f, 1f), new Vector3(1f, 3f, 1f));

            Assert.True(t.ClosestPointOnTriangle(new Vector3(1.5f, 1.5f, 4f)) == new Vector3(1.5f, 1.5f, 1f));
            Assert.Equal(3f, t.DistanceFromTriangle(new Vector3(1.5f, 1.5f, 4f)), 4);
            Assert.True(t.ClosestPointOnTriangle(new Vector3(4f, 0f, 1f)) == new Vector3(3f, 1f, 1f));
            Assert.Equal(Mathf.Sqrt(2f), t.DistanceFromTriangle(new Vector3(4f, 0f, 1f)), 4);
        }
    }
}
