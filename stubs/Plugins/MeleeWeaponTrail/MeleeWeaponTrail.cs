// Stand-in for MeleeWeaponTrail: written from the project's callers; it draws nothing.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
}
