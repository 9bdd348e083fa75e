/*
 * Creates one instance of the prefab as its child when it wakes. In the editor, selecting it looks
 * up the closest orbit target using GizmoSnapDistance and turns it to face that target with a
 * random yaw offset.
 */
using UnityEngine;

public class PickupSpawner : MonoBehaviour
{
	const float GizmoSnapDistance = 10.0f;
	
	public GameObject prefab;
	public OrbitTarget orbitTarget;
	public float randomAlignmentOffset = 0.0f;
	
	public bool alignToOrbitTarget = true;
	public float randomAlignmentOffsetMax = 15.0f;
	
	void Awake()
	{
		GameObject instance = Instantiate( this.prefab, transform.position, transform.rotation ) as GameObject;
		instance.transform.parent = this.transform;
	}

	void OnDrawGizmosSelected()
	{
		OrbitTarget closest = GizmoUtils.FindClosestOrbitTarget( transform, GizmoSnapDistance, true, true );
		if ( closest != orbitTarget )
		{
			orbitTarget = closest;
			// The offset is re-rolled only when the closest target changes, which keeps it stable
			// across repeated gizmo draws.
			randomAlignmentOffset = Random.Range( -this.randomAlignmentOffsetMax, this.randomAlignmentOffsetMax );
		}
		
		if ( this.orbitTarget )
		{
			{
                Quaternion targetRotation = Quaternion.LookRotation((closest.transform.position - transform.position).normalized);
				targetRotation *= Quaternion.AngleAxis( randomAlignmentOffset, Vector3.up ); //allow variation
				
				if ( transform.rotation != targetRotation )
					transform.rotation = targetRotation;
			}
		}
	}
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawSphere( Vector3.zero, 0.5f );
		Gizmos.DrawWireSphere( Vector3.zero, 1 );
	}
}
