/*
 * Holds a position, command, speed and run animation vector, zeroed or None by default.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class MoveInfo
    {
        public Vector3 pos = Vector3.zero;
        public Command cmd = Command.None;
        public float speed;
        public Vector2 runAni = Vector2.zero;
    }
}
