/// <summary>
/// Values run from SIMPLE at 0 to FOUR at 4, in declared order.
/// </summary>
public enum BatteryType
{
	SIMPLE,
	ONE,
	TWO,
	THREE,
	FOUR,
}
