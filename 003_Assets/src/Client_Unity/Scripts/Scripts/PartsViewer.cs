/*
 * Removes this component from its GameObject as soon as it wakes.
 */
using UnityEngine;

public class PartsViewer : MonoBehaviour
{
    private void Awake()
    {
        Destroy(this);
    }
}
