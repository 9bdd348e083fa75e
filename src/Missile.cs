using UnityEngine;

/// <summary>
/// Marks a collider that kills the ship on contact ("missile").
/// </summary>
public class Missile : MonoBehaviour
{
}
