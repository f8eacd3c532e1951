/*
 * Keeps a label showing the banked coins. It refreshes at once in Awake and again on each
 * OnBankCoinsChanged event, and unsubscribes on destroy so the static event never calls a
 * destroyed label.
 */
using UnityEngine;

public class BankCoinsLabelScript : MonoBehaviour {
	
	private UILabel _label;
	
	private void Awake()
	{
		_label = GetComponent<UILabel>();	
		CurrencyShopHandler.OnBankCoinsChanged += OnChanged;
		OnChanged();
	}
	
	private void OnDestroy()
	{
		CurrencyShopHandler.OnBankCoinsChanged -= OnChanged;
	}
	
	private void OnChanged()
	{
		_label.text = LogHandler.instance.BankCoins.ToString();	
	}
}
