using UnityEngine;

/// <summary>The Resources prefabs the code loads by path, registered as builders.</summary>
public static class Prefabs
{
	public static void Register()
	{
	}
}
