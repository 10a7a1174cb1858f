// Stand-in for the Unity Gems Mecanim-state framework (Loom): written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    class Delayed { public float time; public Action action; }

    static Loom current;
    static readonly List<Delayed> delayed = new List<Delayed>();

    // runs action on the main thread once time seconds have passed
    public static void QueueOnMainThread(Action action, float time = 0f)
    {
        if (current == null)
        {
            current = new GameObject("Loom").AddComponent<Loom>();
            DontDestroyOnLoad(current.gameObject);
        }
        lock (delayed)
            delayed.Add(new Delayed { time = Time.time + time, action = action });
    }

    void Update()
    {
        List<Delayed> due = new List<Delayed>();
        lock (delayed)
        {
            due.AddRange(delayed.FindAll(d => d.time <= Time.time));
            delayed.RemoveAll(d => d.time <= Time.time);
        }
        foreach (Delayed d in due)
            d.action();
    }

    void OnDestroy()
    {
        if (current == this) current = null;
    }
}
