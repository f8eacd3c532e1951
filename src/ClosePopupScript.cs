/*
 * Deactivates this GameObject when OnClose is invoked.
 */
using UnityEngine;

public class ClosePopupScript : MonoBehaviour {
	
	public void OnClose()
	{
		gameObject.SetActive(false);
	}
}
