using UnityEngine;

/// <summary>
/// The trail of a boost effect. It behaves as a Trail; Ship finds these among its children to
/// clear them when it teleports.
/// </summary>
public class BoostTrail : Trail
{
}
