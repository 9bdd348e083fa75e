using UnityEngine;

/// <summary>
/// One piece of an actor's tail. Hitting it counts as hitting the tail's owner ("enemy").
/// </summary>
public class ActorTailSegment : MonoBehaviour
{
	public ActorTail tail;
}
