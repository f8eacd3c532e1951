/// <summary>
/// Six values from 0 to 5, with each opposite direction declared beside its pair.
/// </summary>
public enum MoveDirections
{
	RIGHT,
	LEFT,
	FORWARD,
	BACK,
	UP,
	DOWN,
}
