/// <summary>
/// SIMPLE is 0 and SIMPLE_PAUSE is 3, and declared order sets each value.
/// </summary>
public enum SpawnShootType
{
	SIMPLE,
	PAUSE,
	LINES,
	SIMPLE_PAUSE,
}
