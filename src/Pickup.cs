/*
 * Applies one kind of reward when an object tagged Ship enters its trigger, then hides itself and
 * plays a pre-made collect effect in its place. Hat and ship-model pickups use description as the
 * item name and are hidden at start if already unlocked. Invulnerability and bullet-time pickups
 * fire a static notification just before the effect is applied. In the editor, selecting a pickup
 * snaps it to a nearby orbit target when snapToOrbit is set.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
	const float GizmoSnapDistance = 10.0f;

    public enum Type
    {
		Time,
		Cash,
		Collectable,
		Invulnerability,
		BulletTime,
	    Hat,
	    ShipModel,
		None
    }

	public Type type;
	public float amount = 1.0f;
	public string description;
	public bool snapToOrbit = true;
	public GameObject collectEffect;
	private GameObject m_collectEffectInstance;
	
	void Awake()
	{
		if ( collectEffect )
		{
			// The effect is created up front as a hidden child, so collecting only needs to move
			// and activate it.
			m_collectEffectInstance = Instantiate( this.collectEffect ) as GameObject;
			m_collectEffectInstance.transform.parent = this.transform;
			m_collectEffectInstance.SetActiveRecursively( false );
		}
	}
	
	void Start()
	{
		switch ( type )
		{
			case Type.Hat:
			{
				// GameManager.Instance must be set by Start. An item that is already unlocked does
				// not appear again.
				if ( GameManager.Instance.data.IsHatUnlocked( this.description ) )
				{
				    this.gameObject.SetActiveRecursively( false );
				}
			}
			break;
			case Type.ShipModel:
			{
				if ( GameManager.Instance.data.IsShipModelUnlocked( this.description ) )
				{
				    this.gameObject.SetActiveRecursively( false );
				}
			}	
			break;
		}
	}


    public delegate void OnPrePickupInvulnerabilityDelegate();
    public static OnPrePickupInvulnerabilityDelegate OnPrePickupInvulnerability;
	
    public delegate void OnPrePickupBulletTimeDelegate();
    public static OnPrePickupBulletTimeDelegate OnPrePickupBulletTime;

	void OnTriggerEnter( Collider other )
	{
		if ( other.tag == "Ship" )
		{
			switch ( type )
			{
				case Type.Time:
					GameManager.Instance.AddTime( amount );
					break;
				case Type.Cash:
					GameManager.Instance.AddCash( amount );
					break;

				case Type.Collectable:
					GobbleManager.Instance.PickupCollectable();
					break;
				
				case Type.Invulnerability:
				{
					if ( OnPrePickupInvulnerability != null )
					{
						OnPrePickupInvulnerability();
					}
					Ship.Instance.ApplyInvulnerability( amount, true );
				}
				break;
				
				case Type.BulletTime:
				{
					if ( OnPrePickupBulletTime != null )
					{
						OnPrePickupBulletTime();
					}
					Ship.Instance.ApplyBulletTime( amount );
				}
					break;

				case Type.Hat:
				{
					GameManager.Instance.data.UnlockHat( this.description );
					Ship.Instance.PickupHat( this.description );
				}
				break;
				
				case Type.ShipModel:
				{
					GameManager.Instance.data.UnlockShipModel( this.description );
					Ship.Instance.PickupShipModel( this.description );
				}
				break;
			}
			
			// Deactivating recursively also turns off the child effect, which is placed and
			// re-enabled on its own just below.
			gameObject.SetActiveRecursively( false );
			
			if ( m_collectEffectInstance )
			{
				// parent of effect already has my transform
				m_collectEffectInstance.transform.position = this.transform.position;
				m_collectEffectInstance.transform.rotation = this.transform.rotation;
				// Applying the prefab's local offset after the world pose places the effect
				// relative to this pickup as it sits in the prefab.
				m_collectEffectInstance.transform.localPosition = this.collectEffect.transform.localPosition;
				m_collectEffectInstance.transform.localRotation = this.collectEffect.transform.localRotation;
				m_collectEffectInstance.SetActiveRecursively( true );
			}
		}
	}

	void OnDrawGizmosSelected()
	{
		if ( snapToOrbit )
		{
		    GizmoUtils.SnapToClosestOrbitTarget( transform, null, GizmoSnapDistance, 0f, true, false, true );
		}
	}
}
