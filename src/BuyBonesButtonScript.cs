/*
 * On click, passes its configured bones pack type to the OnClicked subscribers.
 */
using UnityEngine;
using System;

public class BuyBonesButtonScript : MonoBehaviour {
	
	public ShopBonesType Type;
	public Action<ShopBonesType> OnClicked;
	
	private void OnClick()
	{
		OnClicked(Type);
	}
}
