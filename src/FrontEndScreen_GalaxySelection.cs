using UnityEngine;

/// <summary>
/// The screen that picks a game mode. Its buttons name the chapter screens to open; the ship flies
/// back to it with the game mode's clip (see FrontEndShip.TransitionToGalaxySelection).
/// </summary>
public class FrontEndScreen_GalaxySelection : FrontEndScreen
{
}
