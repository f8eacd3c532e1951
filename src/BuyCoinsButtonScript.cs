/*
 * On click, passes its configured coins pack type to the OnClicked subscribers.
 */
using UnityEngine;
using System;

public class BuyCoinsButtonScript : MonoBehaviour {
	
	public ShopCoinsType Type;
	public Action<ShopCoinsType> OnClicked;
	
	private void OnClick()
	{
		OnClicked(Type);
	}
}
