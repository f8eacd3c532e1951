using UnityEngine;

/// <summary>The level scenes: NoARGameSceneBone (standard mode) and ARGameScene.</summary>
public static class GameScene
{
	public static void Build(bool ar)
	{
	}
}
