using UnityEngine;

/// <summary>
/// Marks a collider that kills an actor or a carried passenger on contact ("mine").
/// </summary>
public class Mine : MonoBehaviour
{
}
