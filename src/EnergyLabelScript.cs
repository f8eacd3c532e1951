/*
 * Shows current energy as bars. Once Init subscribes to the energy event, each update shows the
 * first CurrentEnergy bars and hides the rest.
 */
using UnityEngine;

public class EnergyLabelScript : MonoBehaviour {
	public GameObject[] Bars;
	
	public void Init () {
		LogHandler.instance.onCurrentEnergyUpdated += OnUpdated;
	}

	public void Deinit() {
		LogHandler.instance.onCurrentEnergyUpdated -= OnUpdated;
	}

	void OnUpdated() {
		for (int i = 0; i < Bars.Length; i++) {
			if (i < LogHandler.instance.CurrentEnergy) Bars[i].SetActive(true);
			else Bars[i].SetActive(false);
		}
	}
}
