using UnityEngine;

/// <summary>
/// The level editor's scene (LevelEditorScript); no code loads it by name. It holds the editor with
/// its grid and the eight placeable prefabs, in the order LoadLevelData indexes them, each carrying
/// ObjectToSaveScript so that a placed object is written back by SaveLevelData.
/// </summary>
public static class LevelEditorScene
{
	/// <summary>Objects[i] of the editor: the type LoadLevelData instantiates at index i.</summary>
	public static readonly SpaceObjectType[] Order = {
		SpaceObjectType.ASTEROID, SpaceObjectType.BOMB, SpaceObjectType.ROCKET, SpaceObjectType.CRYSTAL,
		SpaceObjectType.BONUS, SpaceObjectType.BONE, SpaceObjectType.PORTAL, SpaceObjectType.BELKA };

	public static void Build()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.transform.position = new Vector3(0f, 4f, -8f);

		GameObject editor = new GameObject("LevelEditor");
		LevelEditorScript script = editor.AddComponent<LevelEditorScript>();
		script.LevelId = 0;
		script.Grid = Wiring.Child(editor, "Grid").transform;
		script.Objects = new GameObject[Order.Length];
		for (int i = 0; i < Order.Length; i++)
		{
			SpaceObjectType type = Order[i];
			script.Objects[i] = Engine.Asset(() =>
			{
				GameObject go = new GameObject("Editor" + type);
				go.AddComponent<MeshRenderer>();
				go.AddComponent<BoxCollider>();
				go.AddComponent<ObjectToSaveScript>().Type = type;
				return go;
			});
		}

		// The editor's buttons.
		GameObject ui = new GameObject("UI Root");
		foreach (string method in new[] { "LoadLevelData", "SaveLevelData", "DeleteLevelData", "InsertLevel", "RemoveLevel" })
			GameScene.Button(ui, method + "Button", script, method);
	}
}
