/*
 * Shows one of three looks for a star by toggling child objects: the empty star alone, the empty
 * star with the earlier-star object, or the new star alone. The earlier-star object is optional
 * and skipped when unassigned.
 */
using UnityEngine;

public class UIRatingStar : MonoBehaviour
{
	public enum State
	{
		NotCollected,
		PreviouslyCollected,
		CurrentlyCollected
	}

	public GameObject notCollectedObject;
	public GameObject previouslyCollectedObject;
	public GameObject currentlyCollectedObject;
	
	public void SetState(State state)
	{
		switch (state)
		{
		case State.NotCollected:
			notCollectedObject.SetActiveRecursively(true);
			if (previouslyCollectedObject)
			{
				previouslyCollectedObject.SetActiveRecursively(false);
			}
			currentlyCollectedObject.SetActiveRecursively(false);
			break;
		case State.PreviouslyCollected:
			notCollectedObject.SetActiveRecursively(true);
			if (previouslyCollectedObject)
			{
				previouslyCollectedObject.SetActiveRecursively(true);
			}
			currentlyCollectedObject.SetActiveRecursively(false);
			break;
		case State.CurrentlyCollected:
			notCollectedObject.SetActiveRecursively(false);
			if (previouslyCollectedObject)
			{
				previouslyCollectedObject.SetActiveRecursively(false);
			}
			currentlyCollectedObject.SetActiveRecursively(true);
			break;
		}
	}
}
