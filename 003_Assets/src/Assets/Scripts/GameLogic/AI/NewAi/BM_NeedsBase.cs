/*
 * Composite task gated by up to eight configurable conditions, each a Needs, Compare and value
 * triple checked by its own BM_Determine. CanExecute tests the conditions in order and stops at
 * the first failure. A slot set to LOOP_COUNT is checked against the number of completed passes
 * over the children instead of its own test. The loop count advances in OnChildExecuted and
 * returns to 1 in OnEnd, and TrueCount counts successful checks until the behavior tree raises its
 * reset event. OnStart has to run before CanExecute, because that is where the evaluators are
 * built.
 */
using Immortal;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [System.Serializable]
    public abstract class BM_NeedsBase : BM_Composite
    {
        /// <summary>
        /// Only the first slot has non-default settings; slots 2 to 8 start at the enums' zero
        /// values and a value of 0.
        /// </summary>
        public NeedsNumeric Needs = NeedsNumeric.LOOP_COUNT;
        public NeedsCompare Compare = NeedsCompare.LESS_OR_EQUAL;
        public float value = 1;

        public NeedsNumeric Needs2;
        public NeedsCompare Compare2;
        public float value2;

        public NeedsNumeric Needs3;
        public NeedsCompare Compare3;
        public float value3;

        public NeedsNumeric Needs4;
        public NeedsCompare Compare4;
        public float value4;

        public NeedsNumeric Needs5;
        public NeedsCompare Compare5;
        public float value5;

        public NeedsNumeric Needs6;
        public NeedsCompare Compare6;
        public float value6;

        public NeedsNumeric Needs7;
        public NeedsCompare Compare7;
        public float value7;

        public NeedsNumeric Needs8;
        public NeedsCompare Compare8;
        public float value8;

        /// <summary>
        /// One evaluator per slot, all created together in OnStart and kept across later starts.
        /// </summary>
        protected BM_Determine determine;
        protected BM_Determine determine2;
        protected BM_Determine determine3;
        protected BM_Determine determine4;
        protected BM_Determine determine5;
        protected BM_Determine determine6;
        protected BM_Determine determine7;
        protected BM_Determine determine8;

        /// <summary>
        /// Incremented for each finished child and compared with the last child index to detect the
        /// end of a pass.
        /// </summary>
        protected int currentChildIndex;
        protected TaskStatus executionStatus;

        /// <summary>
        /// Number of the current pass over the children, starting at 1.
        /// </summary>
        protected int CurrentloopCount = 1;

        /// <summary>
        /// Count of CanExecute calls that returned true since the last tree reset.
        /// </summary>
        public int TrueCount = 0;

        public override void OnStart()
        {
            base.OnStart();
            // Because of the null check, the evaluators are built and the reset handler subscribed
            // only on the first start. Later edits to the slot settings are therefore not picked
            // up by the existing evaluators.
            if (determine == null)
            {
                determine = new BM_Determine(this, (MoveController)monsterController, Needs, Compare, value);

                determine2 = new BM_Determine(this, (MoveController)monsterController, Needs2, Compare2, value2);

                determine3 = new BM_Determine(this, (MoveController)monsterController, Needs3, Compare3, value3);

                determine4 = new BM_Determine(this, (MoveController)monsterController, Needs4, Compare4, value4);

                determine5 = new BM_Determine(this, (MoveController)monsterController, Needs5, Compare5, value5);

                determine6 = new BM_Determine(this, (MoveController)monsterController, Needs6, Compare6, value6);

                determine7 = new BM_Determine(this, (MoveController)monsterController, Needs7, Compare7, value7);

                determine8 = new BM_Determine(this, (MoveController)monsterController, Needs8, Compare8, value8);

                behaviorTree.OnBehaviorRest += behaviorTree_OnBehaviorRest;
            }
        }

        void behaviorTree_OnBehaviorRest(System.Object o)
        {
            TrueCount = 0;
        }

        public override bool CanExecute()
        {
            bool result = true;

            // LOOP_COUNT slots test CurrentloopCount through CompareValue instead of the
            // evaluator's own check.
            if (Needs != NeedsNumeric.LOOP_COUNT)
            {
                result = determine.CanExecute();
            }
            else
            {
                result = determine.CompareValue(CurrentloopCount);
            }

            //모든몬스터가 던젼내에서 동작하도록 수정
            var gameManager = Util.GetGameManager();

            // For units whose controller is not a ComradeController, the result is forced to false
            // whenever a game manager exists and its CurProcess does not parse to 2. Unparseable
            // text counts as 0. This overrides the first condition's outcome.
            if (null != gameManager && !(monsterController is ComradeController) && GlobalParser.Parse<int>(gameManager.CurProcess, 0) != 2)
                result = false;
            

            // Each later slot runs only if all earlier ones passed, so a failing slot skips every
            // evaluator after it.
            if (result)
            {
                if (Needs2 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine2.CanExecute();
                }
                else
                {
                    result = determine2.CompareValue(CurrentloopCount);
                }
            }



            if (result)
            {
                if (Needs3 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine3.CanExecute();
                }
                else
                {
                    result = determine3.CompareValue(CurrentloopCount);
                }
            }

            if (result)
            {
                if (Needs4 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine4.CanExecute();
                }
                else
                {
                    result = determine4.CompareValue(CurrentloopCount);
                }
            }

            if (result)
            {
                if (Needs5 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine5.CanExecute();
                }
                else
                {
                    result = determine5.CompareValue(CurrentloopCount);
                }
            }

            if (result)
            {
                if (Needs6 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine6.CanExecute();
                }
                else
                {
                    result = determine6.CompareValue(CurrentloopCount);
                }
            }

            if (result)
            {
                if (Needs7 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine7.CanExecute();
                }
                else
                {
                    result = determine7.CompareValue(CurrentloopCount);
                }
            }

            if (result)
            {
                if (Needs8 != NeedsNumeric.LOOP_COUNT)
                {
                    result = determine8.CanExecute();
                }
                else
                {
                    result = determine8.CompareValue(CurrentloopCount);
                }
            }



            // The base composite's own check must also pass; TrueCount counts only the calls where
            // both hold.
            var totalResult = (result && base.CanExecute());

            TrueCount += totalResult ? 1 : 0;

            return totalResult;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            // With 3 children, finishing the child at index 2 raises the loop count from 1 to 2,
            // marking one full pass.
            CurrentloopCount += currentChildIndex == children.Count - 1 ? 1 : 0;

            currentChildIndex++;

            // Keeps the status of the most recently finished child.
            executionStatus = childStatus;
        }

        public override void OnEnd()
        {
            base.OnEnd();
            // Reset to 1 so the next run starts at its first pass.
            CurrentloopCount = 1;
        }
    }
}
