/*
 * An ActionBase subtype that adds nothing to the base behavior.
 */
using UnityEngine;

public class EncloseAction : ActionBase
{
}
