/// <summary>
/// BONES starts at 1 and COINS is 2, so zero matches no member.
/// </summary>
public enum CurrencyType
{
	BONES = 1,
	COINS,
}
