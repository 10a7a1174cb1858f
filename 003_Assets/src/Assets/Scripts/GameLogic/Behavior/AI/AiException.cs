/*
 * Exception subclass that only forwards its message to Exception.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class AiException : Exception {
        public AiException(string message) : base(message)
        {
        }
    }
}
