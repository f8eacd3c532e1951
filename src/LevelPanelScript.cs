/*
 * Opens and closes the popup by toggling its active state.
 */
using UnityEngine;

public class LevelPanelScript : MonoBehaviour
{
	public GameObject InfBonesPopup;
	
	public void OnInfBonesPressed()
	{
		InfBonesPopup.SetActive(true);
	}

	public void OnInfBonesPopupClose()
	{
		InfBonesPopup.SetActive(false);
	}
}
