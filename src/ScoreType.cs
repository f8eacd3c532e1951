/// <summary>
/// Values run 0 to 6, with TRIPLE_COMBOS last at 6, in declared order.
/// </summary>
public enum ScoreType
{
	BONES,
	MINES,
	ROCKETS,
	ASTEROIDS,
	COMBOS,
	GRAVITY,
	TRIPLE_COMBOS,
}
