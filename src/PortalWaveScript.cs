using UnityEngine;

public class PortalWaveScript : MonoBehaviour 
{
	private Animator _animator;

	void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Deactivates rather than destroys, so the wave instance stays under its parent.
	/// </summary>
	void DisableWave()
	{
		gameObject.SetActive(false);
	}
}
