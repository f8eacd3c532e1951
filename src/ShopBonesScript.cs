/*
 * Shop item that, on Init, fills its name and description labels with the international or Russian
 * texts according to LogHandler's language flag, sets the price label, and passes its Type to the
 * given callback when clicked.
 */
using System;
using UnityEngine;

public class ShopBonesScript : MonoBehaviour 
{
	public ShopBonesType Type;
	public string Name;
	public string Description;
	public string RuName;
	public string RuDescription;
	public string Price;
	
	public UILabel NameLabel;
	public UILabel DescriptionLabel;
	public UILabel PriceLabel;

	/// <summary>
	/// Init must run before any click, because OnClick invokes this without a null check.
	/// </summary>
	private Action<ShopBonesType> OnPressed;

	public void Init(Action<ShopBonesType> onpressed)
	{
		OnPressed = onpressed;

		if(LogHandler.instance.LanguageInternationalFlag)
		{
			NameLabel.text = Name;
			DescriptionLabel.text = Description;
		}
		else
		{
			NameLabel.text = RuName;
			DescriptionLabel.text = RuDescription;
		}

		PriceLabel.text = Price;
	}
	
	private void OnClick()
	{
		OnPressed(Type);
	}
}
