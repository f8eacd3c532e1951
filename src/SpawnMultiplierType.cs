/// <summary>
/// X1 is 0, not 1, so the integer value is not the multiplier.
/// </summary>
public enum SpawnMultiplierType
{
	X1,
	X2,
	X3,
}
