/*
 * Forwards the click message to the Clicked action when one is assigned.
 */
using System;
using UnityEngine;

public class UIButtonClickEvent : MonoBehaviour {
	public Action Clicked;

	
	void OnClick() {
		if(Clicked != null) Clicked();
	}
}
