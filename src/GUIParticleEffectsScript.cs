/*
 * Activate starts every particle system in Emmiters at once.
 */
using UnityEngine;

public class GUIParticleEffectsScript : MonoBehaviour {
	public ParticleSystem[] Emmiters;
	
	public void Activate() {
		foreach (ParticleSystem pS in Emmiters) {
			pS.Play();
		}
	}
}
