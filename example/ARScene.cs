using UnityEngine;

/// <summary>The AR parts of ARGameScene (target handling, joysticks' AR use), added by GameScene.Build(true).</summary>
public static class ARScene
{
	/// <summary>Adds the AR-only objects under the scene's root and sets GameHandler's AR references.</summary>
	public static void Add(GameObject root)
	{
	}
}
