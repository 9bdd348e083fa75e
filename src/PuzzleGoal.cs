/*
 * Marks the level's goal: each frame in which the ship sits in orbit around the goal's linked
 * orbit target, the puzzle manager is told the goal was reached. In the editor, selecting the
 * object snaps it onto the nearest orbit target and links it.
 */
using UnityEngine;

public class PuzzleGoal : MonoBehaviour
{
    const float GizmoSnapDistance = 10.0f;
    
    public static PuzzleGoal Instance = null;
    
    public OrbitTarget orbitTarget = null;
    
    void Awake()
    {
        Instance = this;
    }
    
    void Update()
    {
        // This runs every frame the condition holds, so ReachedGoal may be called many times.
        if(PuzzleManager.Instance && Ship.Instance && Ship.Instance.CurrentOrbitTarget == orbitTarget && Ship.Instance.InOrbit)
        {
            PuzzleManager.Instance.ReachedGoal();
        }
    }
    
    void OnDrawGizmosSelected()
    {
        if ( Application.isPlaying )
        {
            return;
        }
        
        //  Find nearest orbit target.
        OrbitTarget nearestOrbitTarget = null;
		// Only targets closer than 10 units count: one 6 units away gives 36, under the limit of
		// 100, while one 11 units away gives 121 and is ignored.
		float nearestDistSq = GizmoSnapDistance * GizmoSnapDistance;
		OrbitTarget[] orbitTargetArray = FindObjectsOfType( typeof(OrbitTarget) ) as OrbitTarget[];
		foreach ( OrbitTarget orbitTarget in orbitTargetArray )
		{
			float distSq = (orbitTarget.transform.position - transform.position).sqrMagnitude;
			if ( distSq < nearestDistSq )
			{
				nearestDistSq = distSq;
				nearestOrbitTarget = orbitTarget;
			}
		}
        
        //  Snap to it.
        if ( nearestOrbitTarget )
        {
            transform.position = nearestOrbitTarget.transform.position;
            orbitTarget = nearestOrbitTarget;
        }
        else
        {
            orbitTarget = null;
            
            //  Default y to zero.
            Vector3 pos = transform.position;
            pos.y = 0.0f;
            transform.position = pos;
        }
    }
    
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon ( transform.position, "gizmo_puzzlegoal.png" );
    }
}
