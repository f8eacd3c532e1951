using UnityEngine;

/// <summary>MenuScene, the first scene: the main menu and its panels.</summary>
public static class MenuScene
{
	public static void Build()
	{
	}
}
