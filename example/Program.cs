using System;
using UnityEngine;

/// <summary>
/// The start: does the engine's part and no more. It registers the scenes and the Resources
/// prefabs as builders, starts the game's web server stand-in, loads the first scene (or the one
/// named as the first argument) and runs frames (the second argument, default 150), printing the
/// log.
/// </summary>
public static class GameStart
{
	public const string EditorScene = "LevelEditorScene";

	/// <summary>Registers everything the engine would hold; tests call it too.</summary>
	public static void Register()
	{
		GameServer.Start();
		Engine.Scenes["MenuScene"] = MenuScene.Build;
		Engine.Scenes["NoARGameSceneBone"] = () => GameScene.Build(false);
		Engine.Scenes["ARGameScene"] = () => GameScene.Build(true);
		Engine.Scenes[EditorScene] = LevelEditorScene.Build;
		Prefabs.Register();
	}

	/// <summary>
	/// Loads a scene as the engine would; a game scene loaded directly plays level 0 in its mode,
	/// as the menu would have set them.
	/// </summary>
	public static void Load(string scene)
	{
		if (scene != "MenuScene" && scene != EditorScene && LogHandler.instance.CurrentLevelId < 0)
		{
			LogHandler.instance.CurrentLevelId = 0;
			LogHandler.instance.IsARGameMode = scene == "ARGameScene";
		}
		Application.LoadLevel(scene);
	}

	public static int Main(string[] args)
	{
		Register();
		Load(args.Length > 0 ? args[0] : "MenuScene");
		Engine.Run(args.Length > 1 ? int.Parse(args[1]) : 150);
		Console.WriteLine("Scene " + Engine.LoadedScene + ": " + Engine.Objects.Length + " objects, " + Engine.Exceptions.Count + " exceptions");
		GameServer.Stop();
		return Engine.Exceptions.Count == 0 ? 0 : 1;
	}
}
