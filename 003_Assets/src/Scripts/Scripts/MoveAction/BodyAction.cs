/*
 * An ActionBase that keeps the base hit behavior unchanged.
 */
using UnityEngine;

public class BodyAction : ActionBase
{
}
