/*
 * Pulls the object tagged Belka toward this trigger's centre while it stays inside: entry caches
 * GameHandler's Belka and sets the flag, and each Update sends a CurrentPullSpeed-scaled direction
 * until exit clears both.
 */
using UnityEngine;

public class GravityScript : MonoBehaviour {
	public static float PullSpeed = 200.0f;
	public float CurrentPullSpeed;
	Transform _transform;
	bool _pullFlag;
	BelkaController _belka;
	Vector3 _direction;

	void Awake() {
		_transform = transform;
	}
	
	void Update() {
		if (_pullFlag) {
			// Normalised, so only CurrentPullSpeed sets the pull strength, not the distance.
			_direction = (_transform.position - _belka.transform.position).normalized;
			_belka.PullByGravity(_direction * CurrentPullSpeed);
		}
	}
	
	void OnTriggerEnter(Collider col) {
		if (col.CompareTag("Belka")) {
			GameHandler.Instance.CheckGravity();
			_belka = GameHandler.Instance.Belka;
			_pullFlag = true;
		}
	}
	
	void OnTriggerExit(Collider col) {
		if (col.CompareTag("Belka")) {
			_belka = null;
			_pullFlag = false;
		}
	}
}
