using UnityEngine;
using Vuforia;

/// <summary>
/// AR mode 1: the target the player photographs. The photographed frame becomes the trackable of
/// ImageTargetTemplate; the game starts when the camera finds it (DefaultTrackableEventHandler).
/// </summary>
public class UserDefinedTargetEventHandler : MonoBehaviour
{
	public static UserDefinedTargetEventHandler instance;

	public DefaultTrackableEventHandler ImageTargetTemplate;

	/// <summary>
	/// Null until a target is built or loaded.
	/// </summary>
	public DefaultTrackableEventHandler CurrentTargetHandler { get; private set; }

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Builds a new target from the current camera frame and waits for it to be tracked.
	/// </summary>
	public void OnTappedOnNewTargetButton()
	{
		ActivateTarget();
		LogHandler.instance.CurrentUserTarget = CurrentTargetHandler.gameObject;
	}

	/// <summary>
	/// Reuses the target photographed in an earlier level.
	/// </summary>
	public void LoadExistingTarget()
	{
		ActivateTarget();
	}

	private void ActivateTarget()
	{
		CurrentTargetHandler = ImageTargetTemplate;
		CurrentTargetHandler.IsActivated = true;
		LogHandler.instance.CurrentARMode = 1;
	}
}
