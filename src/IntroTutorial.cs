using UnityEngine;

/// <summary>
/// The tutorial level's own rules. When the player trips the trigger the clockwork bunny gets
/// worried, the AI ship sets off for it, and the tutorial mode begins: from then on a tap only
/// queues the next orbit. It waits for the trigger because a queued orbit is left without a
/// boost, and the tap indicator's boost lesson comes first.
/// </summary>
public class IntroTutorial : MonoBehaviour
{
	public IntroPlayerTrigger playerTrigger;
	public IntroClockworkBunny clockworkBunny;
	public AIShip aiShip;
	public OrbitTarget aiShipDestination;
	
	void OnPlayerTriggered()
	{
		clockworkBunny.SetWorried();
		aiShip.MoveToOrbit(aiShipDestination, true, OrbitDirection.Undefined);
		GameManager.Instance.TutorialActive = true;
	}
	
	void Start()
	{
		playerTrigger.OnTriggered += OnPlayerTriggered;
	}
}
