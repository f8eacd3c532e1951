/*
 * Keeps a label showing the banked bones. It refreshes at once in Awake and again on each
 * OnBankBonesChanged event, and unsubscribes on destroy so the static event never calls a
 * destroyed label.
 */
using UnityEngine;

public class BankBonesLabelScript : MonoBehaviour {
	
	private UILabel _label;
	
	private void Awake()
	{
		_label = GetComponent<UILabel>();
		CurrencyShopHandler.OnBankBonesChanged += OnChanged;
		OnChanged();
	}
	
	private void OnDestroy()
	{
		CurrencyShopHandler.OnBankBonesChanged -= OnChanged;
	}
	
	private void OnChanged()
	{
		_label.text = LogHandler.instance.BankBones.ToString();	
	}
}
