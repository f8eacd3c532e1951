using UnityEngine;

/// <summary>The level editor's scene (LevelEditorScript); no code loads it by name.</summary>
public static class LevelEditorScene
{
	public static void Build()
	{
	}
}
