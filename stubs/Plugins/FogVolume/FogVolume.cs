// Stand-in for Fog Volume: written from the project's callers; it draws nothing.
using UnityEngine;

public class FogVolume : MonoBehaviour
{
}
