/*
 * An ActionBase subtype with the inherited hit logic as it stands.
 */
using UnityEngine;

public class GestureAction : ActionBase
{
}
