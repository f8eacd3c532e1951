/// <summary>
/// Three values, HANDFULOFCOINS at 0 to VAULTOFCOINS at 2, in declared order.
/// </summary>
public enum ShopCoinsType
{
	HANDFULOFCOINS,
	BAGOFCOINS,
	VAULTOFCOINS,
}
