/// <summary>
/// Four values, StartGame at 0 to Good at 3, in declared order.
/// </summary>
public enum CharacterClips
{
	StartGame,
	EndGame,
	Hurt,
	Good,
}
