/// <summary>
/// Ship uses the integer value as the sign of an orbit's angular speed, and a positive angular
/// speed turns counter-clockwise.
/// </summary>
public enum OrbitDirection
{
	Clockwise = -1,
	Undefined = 0,
	CounterClockwise = 1,
}
