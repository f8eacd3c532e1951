/// <summary>
/// Values run from PLANE at 0 through SUPERCHAOTIC at 3 in declared order.
/// </summary>
public enum SpawnType
{
	PLANE,
	ROW,
	CHAOTIC,
	SUPERCHAOTIC,
}
