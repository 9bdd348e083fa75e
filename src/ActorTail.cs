using UnityEngine;

/// <summary>
/// The tail an actor drags behind it; its segments point back here.
/// </summary>
public class ActorTail : MonoBehaviour
{
	public Actor owner;
}
