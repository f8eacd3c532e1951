using UnityEngine;

/// <summary>
/// The Resources the menu loads by path, registered as builders: the menu characters
/// (Prefabs/MenuFixies/&lt;name&gt;) and each character's voice clips (Sounds/&lt;name&gt;/&lt;clip&gt;).
/// The game scenes' prefabs are registered by GamePrefabs.
/// </summary>
public static class Prefabs
{
	public static readonly string[] Characters = { "Nolik", "Simka", "Verta", "Shpulya", "Dedus", "Firer" };
	static readonly string[] Voices = { "good_1", "good_2", "hurt_1", "hurt_2", "start_1", "end_1" };

	public static void Register()
	{
		foreach (string name in Characters)
		{
			string n = name;
			Engine.Resources["Prefabs/MenuFixies/" + n] = () =>
			{
				GameObject go = new GameObject(n);
				go.AddComponent<Animator>();
				go.AddComponent<MeshRenderer>();
				return go;
			};
			foreach (string clip in Voices)
			{
				string c = clip;
				Engine.Resources["Sounds/" + n + "/" + c] = () => AudioClip.Create(c, 1.5f);
			}
		}
	}
}
