// Stand-in for the MobileBloom image effect: written from the project's callers; it draws nothing.
using UnityEngine;

public class MobileBloom : MonoBehaviour
{
}
