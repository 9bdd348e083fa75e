using UnityEngine;

/// <summary>
/// A ship that is not the player's. Leave isPlayer off so it does not take Ship.Instance.
/// </summary>
public class AIShip : Ship
{
}
