using UnityEngine;

/// <summary>
/// Marks a collider that kills an actor or a carried passenger on contact ("hazard").
/// </summary>
public class DeathHazard : MonoBehaviour
{
}
