using UnityEngine;

/// <summary>
/// Marks a trigger that scorches the ship while it is inside.
/// </summary>
public class LaserFence : MonoBehaviour
{
}
