/*
 * Holds the icon sprites of one spawned icon group, which LevelButtonScript.Init fills in.
 */
using UnityEngine;

public class LevelIconsContainer : MonoBehaviour
{
	public UISprite[] Icons;
}
