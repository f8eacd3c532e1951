/// <summary>
/// Internal, so only code in the same assembly can use this type.
/// </summary>
internal enum ParlyzConditions
{
	SLOW,
	TURN,
	JERK,
}
