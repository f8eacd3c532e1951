/// <summary>
/// Values run 0 to 7 in declared order; LIFES at 7 follows the six goal slots.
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
	LIFES,
}
