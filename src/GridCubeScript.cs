using UnityEngine;

public class GridCubeScript : MonoBehaviour {
	bool _fadeOutFlag;
	float _timer;

	Color _defaultColour = new Color(0.0f, 0.7f, 1.0f, 0.0f);
	Color _activeColour = new Color(0.0f, 0.7f, 1.0f, 0.5f);

	void Update() {
		if (_fadeOutFlag) {
			// The timer grows by half a second per second, so Lerp reaches the default colour after
			// two seconds, yet the flag stays set until the timer passes 2.0, roughly four seconds.
			renderer.material.color = Color.Lerp(_activeColour, _defaultColour, _timer);
			
			if (_timer < 2.0f) {
				_timer += Time.deltaTime / 2.0f;
			} else {
				_fadeOutFlag = false;
			}
		}
	}

	public void FadeOut() {
		_fadeOutFlag = true;
	}
	
	public void ChangeColors(Color color) {
		// Alpha zero makes the idle cube invisible; only the active colour shows.
		_defaultColour = new Color(color.r, color.g, color.b, 0.0f);
		_activeColour = new Color(color.r, color.g, color.b, 0.7f);
	}
	
	public void SetActive() {
		_fadeOutFlag = false;
		
		// Resetting the timer makes a later FadeOut start again from the full active colour.
		_timer = 0;
		
		renderer.material.color = _activeColour;
	}
	
	void OnTriggerEnter () {
		// Any collider entering the trigger counts, since no tag is checked here.
		GameHandler.Instance.GridHandler.ChangeCube(gameObject);
	}
}
