/// <summary>
/// Values run from ASTEROID at 0 to BELKA at 7, in declared order.
/// </summary>
public enum SpaceObjectType
{
	ASTEROID,
	CRYSTAL,
	BOMB,
	ROCKET,
	BONUS,
	BONE,
	PORTAL,
	BELKA,
}
