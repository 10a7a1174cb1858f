// Stand-in for Opsive Behavior Designer (BehaviorTree and the manager that ticks it each frame): written from the project's callers.
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// Runs its tasks on one stack, so a parent's children run one at a time and nothing goes back
    /// to re-check earlier conditions; Behavior Designer also has parallel composites and
    /// conditional aborts. This tree starts only when EnableBehavior is called, unlike the asset,
    /// which can start a tree when it is enabled.
    /// </summary>
    public class BehaviorTree : MonoBehaviour
    {
        public Task RootTask;
        public bool restartWhenComplete = true;

        List<Task> running = new List<Task>();
        Dictionary<ParentTask, int> nextChild = new Dictionary<ParentTask, int>();
        Dictionary<ParentTask, TaskStatus> lastChild = new Dictionary<ParentTask, TaskStatus>();
        HashSet<Task> awoken = new HashSet<Task>();
        HashSet<Task> started = new HashSet<Task>();
        bool active, paused;
        TaskStatus status = TaskStatus.Inactive;

        public void EnableBehavior()
        {
            if (RootTask == null) return;
            AwakeTasks(RootTask);
            if (paused)
            {
                paused = false;
                foreach (Task t in running.ToArray()) t.OnPause(false);
            }
            if (!active)
            {
                active = true;
                status = TaskStatus.Running;
                BehaviorManager.Add(this);
            }
        }

        public void DisableBehavior() { DisableBehavior(false); }

        public void DisableBehavior(bool pause)
        {
            if (!active) return;
            if (pause)
            {
                if (paused) return;
                paused = true;
                foreach (Task t in running.ToArray()) t.OnPause(true);
                return;
            }
            while (running.Count > 0) EndTop(TaskStatus.Inactive, false);
            ResetTasks();
            active = paused = false;
            status = TaskStatus.Inactive;
            BehaviorManager.Remove(this);
        }

        public void Tick()
        {
            if (!active || paused || RootTask == null) return;
            if (running.Count == 0)
            {
                if (status != TaskStatus.Running)
                {
                    if (!restartWhenComplete) { active = false; BehaviorManager.Remove(this); return; }
                    ResetTasks();
                }
                status = TaskStatus.Running;
                Push(RootTask);
            }
            for (int guard = 0; running.Count > 0 && guard < 1000; guard++)
            {
                Task top = running[running.Count - 1];
                ParentTask parent = top as ParentTask;
                if (parent != null)
                {
                    int i = nextChild[parent];
                    if (i < parent.children.Count && parent.CanExecute())
                    {
                        nextChild[parent] = i + 1;
                        parent.OnChildStarted(i);
                        Push(parent.children[i]);
                    }
                    else
                    {
                        TaskStatus last;
                        EndTop(lastChild.TryGetValue(parent, out last) ? last : TaskStatus.Failure, true);
                    }
                    continue;
                }
                TaskStatus s = top.OnUpdate();
                if (s == TaskStatus.Running) break;
                EndTop(s, true);
                if (paused || !active) break;
            }
        }

        void AwakeTasks(Task task)
        {
            if (task == null) return;
            task.Bind(this);
            if (awoken.Add(task)) task.OnAwake();
            ParentTask parent = task as ParentTask;
            if (parent != null) foreach (Task child in parent.children.ToArray()) AwakeTasks(child);
        }

        void Push(Task task)
        {
            AwakeTasks(task);
            running.Add(task);
            started.Add(task);
            ParentTask parent = task as ParentTask;
            if (parent != null) { nextChild[parent] = 0; lastChild.Remove(parent); }
            task.OnStart();
        }

        void EndTop(TaskStatus s, bool report)
        {
            Task top = running[running.Count - 1];
            running.RemoveAt(running.Count - 1);
            top.OnEnd();
            if (running.Count == 0) { status = s; return; }
            ParentTask parent = (ParentTask)running[running.Count - 1];
            lastChild[parent] = s;
            if (report) parent.OnChildExecuted(s);
        }

        void ResetTasks()
        {
            foreach (Task t in started) t.OnReset();
        }
    }

    sealed class BehaviorManager : MonoBehaviour
    {
        static BehaviorManager instance;
        static List<BehaviorTree> trees = new List<BehaviorTree>();

        internal static void Add(BehaviorTree tree)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("Behavior Manager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<BehaviorManager>();
            }
            if (!trees.Contains(tree)) trees.Add(tree);
        }

        internal static void Remove(BehaviorTree tree) { trees.Remove(tree); }

        void Update()
        {
            trees.RemoveAll(t => t == null);
            foreach (BehaviorTree tree in trees.ToArray())
                if (tree != null && tree.enabled && tree.gameObject.activeInHierarchy) tree.Tick();
        }
    }
}
