// Stand-in for the Unify wiki CoroutineScheduler: written from the project's callers; yields null (next frame), int n (n frames), float s (seconds) and IEnumerator (runs it to its end first).
using System.Collections;
using System.Collections.Generic;

public class CoroutineScheduler
{
    class Node
    {
        public Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public int frame = int.MinValue;
        public float time = float.MinValue;
    }

    List<Node> nodes = new List<Node>();

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine == null) return;
        var node = new Node();
        node.stack.Push(routine);
        nodes.Add(node);
    }


    public void UpdateAllCoroutines(int frame, float time)
    {
        foreach (Node node in nodes.ToArray())
        {
            if (frame < node.frame || time < node.time) continue;
            Step(node, frame, time);
            if (node.stack.Count == 0) nodes.Remove(node);
        }
    }

    static void Step(Node node, int frame, float time)
    {
        while (node.stack.Count > 0)
        {
            IEnumerator e = node.stack.Peek();
            if (!e.MoveNext()) { node.stack.Pop(); continue; }
            object y = e.Current;
            IEnumerator nested = y as IEnumerator;
            if (nested != null) { node.stack.Push(nested); continue; }
            node.frame = frame + 1;
            node.time = float.MinValue;
            if (y is int && (int)y > 1) node.frame = frame + (int)y;
            else if (y is float) node.time = time + (float)y;
            return;
        }
    }
}
