/*
 * Raises OnTriggered when the collider entering the trigger is the ship held by Ship.Instance and
 * a listener is attached.
 */
using UnityEngine;

public class IntroPlayerTrigger : MonoBehaviour
{
    public delegate void SimpleDelegate();
    public SimpleDelegate OnTriggered;

    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Ship>() == Ship.Instance && OnTriggered != null)
        {
            OnTriggered();
        }
    }
}
