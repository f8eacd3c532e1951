/*
 * Shows a crack overlay whose sprite is named by the index, e.g. 2 uses sprite "2", activating it
 * on first use. HideCrack deactivates it.
 */
using UnityEngine;

public class CrackPanelScript : MonoBehaviour {
	
	public UISprite CrackSprite;
	
	public void ChangeCrackState(int index)
	{
		if(!CrackSprite.gameObject.activeSelf)
		{
			CrackSprite.gameObject.SetActive(true);
		}
		CrackSprite.spriteName = index.ToString();
	}
	
	public void HideCrack()
	{
		CrackSprite.gameObject.SetActive(false);	
	}
}
