/*
 * Hides its click-effect object on start and shows it on each click.
 */
using UnityEngine;

public class UIPauseScreenButton : MonoBehaviour
{
	public GameObject clickObject;

	public virtual void OnClick()
	{
		clickObject.SetActiveRecursively(true);
	}
	
	protected virtual void Start()
	{
		clickObject.SetActiveRecursively(false);
	}
}
