// Stand-in for Opsive Behavior Designer (tasks and their attributes): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }

    public abstract class Task
    {
        [NonSerialized] BehaviorTree owner;

        public GameObject gameObject { get { return owner == null ? null : owner.gameObject; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }

        internal void Bind(BehaviorTree tree) { owner = tree; }

        public virtual void OnAwake() { }
        public virtual void OnStart() { }
        public virtual TaskStatus OnUpdate() { return TaskStatus.Success; }
        public virtual void OnEnd() { }
        public virtual void OnPause(bool paused) { }
        public virtual void OnReset() { }
    }

    public abstract class Action : Task { }

    public abstract class ParentTask : Task
    {
        public List<Task> children = new List<Task>();

        public virtual bool CanExecute() { return true; }
        public virtual void OnChildStarted(int childIndex) { }
        public virtual void OnChildExecuted(TaskStatus childStatus) { }
    }

    public abstract class Composite : ParentTask { }

    public abstract class Decorator : ParentTask { }

    [AttributeUsage(AttributeTargets.Class)]
    public class HelpURLAttribute : Attribute
    {
        public readonly string URL;
        public HelpURLAttribute(string url) { URL = url; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TaskIconAttribute : Attribute
    {
        /// <summary>
        /// The path is dropped in this stub; Behavior Designer's attribute keeps it for its
        /// IconPath property.
        /// </summary>
        public TaskIconAttribute(string path) { }
    }
}
