/*
 * Plays the click sound effect whenever NGUI sends this object a click.
 */
using UnityEngine;

public class ButtonSoundScript : MonoBehaviour {
	
	private void OnClick()
	{
		AudioManager.instance.PlaySFX(SFXClips.Click);	
	}
}
