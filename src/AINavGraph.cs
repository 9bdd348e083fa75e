using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The navigation graph: one node per orbit target in the scene. Ship asks it for the nearest
/// target to fall back on when the one it orbits is deactivated, so every level scene needs one.
/// </summary>
public class AINavGraph : MonoBehaviour
{
	public static AINavGraph Instance;

	public class OrbitTargetNode
	{
		public OrbitTarget orbitTarget;
	}

	private List<OrbitTargetNode> m_orbitTargetNodes = new List<OrbitTargetNode>();

	/// <summary>
	/// The node of the nearest orbit target that can be orbited now: present, active, visible and
	/// not disallowing orbit. Null when there is none.
	/// </summary>
	public OrbitTargetNode FindClosestOrbitTargetNode(Vector3 position)
	{
		OrbitTargetNode closestNode = null;
		float closestDistanceSqr = float.MaxValue;
		foreach (OrbitTargetNode node in m_orbitTargetNodes)
		{
			OrbitTarget orbitTarget = node.orbitTarget;
			if (!orbitTarget || !orbitTarget.gameObject.active || orbitTarget.invisible || orbitTarget.disallowOrbit)
			{
				continue;
			}
			float distanceSqr = (orbitTarget.transform.position - position).sqrMagnitude;
			if (distanceSqr < closestDistanceSqr)
			{
				closestDistanceSqr = distanceSqr;
				closestNode = node;
			}
		}
		return closestNode;
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Nodes are made in Start, once every object of the scene has been created. Visibility is
	/// checked at query time, because it can change during the level.
	/// </summary>
	private void Start()
	{
		OrbitTarget[] orbitTargets = FindObjectsOfType(typeof(OrbitTarget)) as OrbitTarget[];
		foreach (OrbitTarget orbitTarget in orbitTargets)
		{
			OrbitTargetNode node = new OrbitTargetNode();
			node.orbitTarget = orbitTarget;
			m_orbitTargetNodes.Add(node);
		}
	}
}
