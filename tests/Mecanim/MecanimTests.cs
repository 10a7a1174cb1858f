/*
 * Exercises the Mecanim helper components against the stepped Engine. It covers per-state
 * callbacks in MecanimStates, state-change events and parameter mapping in MecanimEvents, command
 * handling in a MecanimStateMachineBehaviour, the SetState click component and the Triangle
 * closest-point math. All tests share the "Engine" xUnit collection, so they do not run in
 * parallel while resetting and stepping the same engine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Mecanim
{
    [Collection("Engine")]
    public class MecanimTests
    {
        /// <summary>
        /// Builds a fresh character: resets the engine, adds an Animator and MecanimStates, and
        /// enables the first layer in the MecanimEvents found on the object. The out Animator lets
        /// tests switch states directly.
        /// </summary>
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

            // The animator starts in Idle, so the first step both starts and updates it; two more
            // steps give three updates in total.
            Engine.Step();
            Assert.Equal(new[] { "idle start", "idle update" }, log);
            Engine.Step(2);
            Assert.Equal(3, log.FindAll(s => s == "idle update").Count);

            animator.Play("Base Layer.Run");
            // Clearing here leaves only the callbacks from the switch. Run has no update callback,
            // so its later steps add nothing after "run start".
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
            // Keys must carry the layer prefix, as in "Base Layer.Idle"; a bare state name throws
            // with a message about the layer name.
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
            // The initial entry into Idle counts as a change, so two hashes are expected.
            events.OnStateChanged += p => changes.Add(p.nextState);
            float speed = 2.5f;
            // Maps the getter to the float parameter "Speed". It is read on each step, so changing
            // the local to 4 shows up after the next step.
            events[() => speed] = "Speed";

            Engine.Step();
            animator.Play("Base Layer.Attack");
            Engine.Step();
            speed = 4f;
            Engine.Step();

            Assert.Equal(new[] { Animator.StringToHash("Base Layer.Idle"), Animator.StringToHash("Base Layer.Attack") }, changes);
            Assert.Equal(4f, animator.GetFloat("Speed"));
        }

        /// <summary>
        /// Minimal subclass used as the component under test.
        /// </summary>
        class Door : MecanimStateMachineBehaviour { }

        [Fact]
        public void ME3_BehaviourRunsItsStateAndACommandHoldsUntilTheStateEnds()
        {
            Engine.Reset();
            var go = new GameObject("door");
            var animator = go.AddComponent<Animator>();
            var door = go.AddComponent<Door>();
            var log = new List<string>();
            // A state definition with start and exit callbacks; IssueCommand sets the animator
            // bool named "Open".
            door.state = SimpleStateDefinition.New.Start(() => log.Add("open start")).Finally(() => log.Add("open exit"));
            Engine.Step();
            door.IssueCommand("Open");
            Assert.True(animator.GetBool("Open"));

            // Replacing the definition and stepping ends the old state: its exit runs, the new
            // start runs and the command bool is cleared.
            door.state = SimpleStateDefinition.New.Start(() => log.Add("closed start"));
            Engine.Step();
            Assert.False(animator.GetBool("Open"));
            Assert.Equal(new[] { "open start", "open exit", "closed start" }, log);

            // another door's machine runs after this one: the command still goes to this door's animator
            var other = new GameObject("other door");
            var other_animator = other.AddComponent<Animator>();
            other.AddComponent<Door>().state = SimpleStateDefinition.New;
            Engine.Step();
            door.IssueCommand("Open");
            Assert.True(animator.GetBool("Open"));
            Assert.False(other_animator.GetBool("Open"));
        }

        [Fact]
        public void ME4_SetStateOnClick_StartsTheTargetsMecanimState()
        {
            Animator animator;
            var states = Character(out animator);
            var log = new List<string>();
            states["Base Layer.Open"].Start(() => log.Add("open start"));
            // The button targets the character and names a layer-qualified state. OnClick is sent
            // as a message, and after two steps the open state has started exactly once.
            var button = new GameObject("button").AddComponent<SetState>();
            button.target = states.gameObject;
            button.state = "Base Layer.Open";
            Engine.Step();

            button.SendMessage("OnClick");
            Engine.Step(2);

            Assert.Equal(new[] { "open start" }, log);
        }

        [Fact]
        public void ME5_TriangleClosestPointAndDistance()
        {
            // A right triangle in the plane z = 1, with legs along x and y.
            var t = new Triangle(new Vector3(1f, 1f, 1f), new Vector3(3f, 1f, 1f), new Vector3(1f, 3f, 1f));

            // A point above the interior projects straight down, so its distance is the height 3.
            // A point past vertex (3,1,1) snaps to that vertex, at distance sqrt(1 + 1).
            Assert.True(t.ClosestPointOnTriangle(new Vector3(1.5f, 1.5f, 4f)) == new Vector3(1.5f, 1.5f, 1f));
            Assert.Equal(3f, t.DistanceFromTriangle(new Vector3(1.5f, 1.5f, 4f)), 4);
            Assert.True(t.ClosestPointOnTriangle(new Vector3(4f, 0f, 1f)) == new Vector3(3f, 1f, 1f));
            Assert.Equal(Mathf.Sqrt(2f), t.DistanceFromTriangle(new Vector3(4f, 0f, 1f)), 4);
            // beyond one edge only: the nearest point of that edge
            Assert.True(t.ClosestPointOnTriangle(new Vector3(3f, 3f, 1f)) == new Vector3(2f, 2f, 1f));
        }
    }
}
