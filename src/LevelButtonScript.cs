/*
 * Sets up one level-select button. Init clears the frame tint, shows the level number and as many
 * stars as the stored rating, and spawns an icon group from MenuHandler's prefab into the
 * segment's container at the button's position. It maps each level icon id to a sprite and enables
 * clicks. Disable greys the frame and blocks clicks, and OnClick reports LevelID to MenuHandler.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelButtonScript : MonoBehaviour 
{
	public int LevelID;
	public UILabel NumberLabel;
	
	public UISprite[] Stars;
	public UISprite Frame;
	public UISprite[] Icons;
	
	
	public void Init(int segmentId)
	{
		Frame.color = Color.white;
		
		for (int i = 0; i < Stars.Length; i++)
		{
			Stars[i].gameObject.SetActive(false);
		}

		NumberLabel.text = LevelID.ToString();
		NumberLabel.gameObject.SetActive(true);
		
		// The rating is used as a star count and must not exceed Stars' length, e.g. rating 2
		// shows stars 0 and 1.
		if (LogHandler.instance.LevelRatings[LevelID] > 0)
		{
			for (int i = 0; i < LogHandler.instance.LevelRatings[LevelID]; i++)
			{
				Stars[i].gameObject.SetActive(true);
			}
		}
		
		List<int> icons = DatabaseHandler.Instance.GetLevelIconId(LevelID);
		
		// Each Init call instantiates a new icon group.
		UISprite[] icoSprites = NGUITools.AddChild(MenuHandler.instance.LevelIconsContainers[segmentId], MenuHandler.instance.LevelIconsPrefab).GetComponent<LevelIconsContainer>().Icons;
		
		// Moves the group, the parent of the first icon, onto this button, so the prefab needs at
		// least one icon.
		icoSprites[0].transform.parent.position = transform.position;
		for (int i = 0; i < icoSprites.Length; i++)
		{
			// Ids 1 to 11 choose sprites. Unknown ids and slots past the list are hidden, e.g.
			// {2,9} shows a bomb and a time limit icon and hides the rest.
			if (i < icons.Count)
			{
				icoSprites[i].depth = 6;
				switch (icons[i])
				{
					case 1:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "asteroidIcon";
						break;
						
					case 2:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "bombIcon";
						break;

					case 3:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "crystalIcon";
						break;

					case 4:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "rocketIcon";
						break;
						
					case 5:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "flyAsteroidIcon";
						break;

					case 6:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "flyBombIcon";
						break;

					case 7:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "flyCrystalIcon";
						break;

					case 8:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "comboIcon";
						break;

					case 9:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "timeLimitIcon";
						break;
						
					case 10:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "fuelIcon";
						break;
						
					case 11:
						icoSprites[i].gameObject.SetActive(true);
						icoSprites[i].spriteName = "gravityIcon";
						break;

					default:
						icoSprites[i].gameObject.SetActive(false);
						break;
				}
			}
			else
			{
				icoSprites[i].gameObject.SetActive(false);
			}
		}
		
		// Re-enables the clicks that Disable turned off.
		collider.enabled = true;
	}

	public void Disable()
	{
		Frame.color = new Color32(80, 80, 80, 255);
		collider.enabled = false;
	}
	
	void OnClick()
	{
		MenuHandler.instance.OnLevelSelected(LevelID);
	}
}
