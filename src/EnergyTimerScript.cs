/*
 * Mirrors the energy timer in a label. Init caches the label and subscribes. Time text goes into
 * the label, and the running state shows or hides the parent object. Deinit unsubscribes.
 */
using UnityEngine;

public class EnergyTimerScript : MonoBehaviour {
	private UILabel _label;

	void Awake () {
	
	}

	public void Init () {
		_label = GetComponent<UILabel>();

		// Init must run before either event fires, since _label is only set here.
		LogHandler.instance.onEnergyTimeChanged += OnTimerValueChanged;
		LogHandler.instance.onEnergyTimerStateChanged += OnTimerStateChanged;
	}

	public void Deinit() {
		LogHandler.instance.onEnergyTimeChanged -= OnTimerValueChanged;
		LogHandler.instance.onEnergyTimerStateChanged -= OnTimerStateChanged;
	}

	void OnTimerValueChanged(string s) {
		_label.text = s;
	}

	void OnTimerStateChanged(bool state) {
		transform.parent.gameObject.SetActive(state);
	}
}
