/*
 * Connects the level editor scene to DatabaseHandler for the level given by LevelId. Awake
 * publishes the component and initialises the database, and LoadLevelData rebuilds stored objects
 * as children of Grid. The other methods delete, insert or remove level records, and saving is
 * handed to whatever handlers are attached to SaveObjects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelEditorScript : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it points at the most recently awoken editor.
	/// </summary>
	public static LevelEditorScript instance;
	public	Action		  SaveObjects;
	
	public  int 		  LevelId;
	
	public  GameObject[]  Objects;
	public	Transform	  Grid;

	void Awake () {
		instance = this;
		// Runs before any load or save, because the other methods depend on the database.
		DatabaseHandler.Instance.Init();
	}

	public void LoadLevelData() {
		List<SpaceObject> objects = DatabaseHandler.Instance.GetLevelObjects(LevelId);
		GameObject obj;
		
		foreach (SpaceObject spaceObj in objects) {
			// The stored type id picks the prefab, so Objects must hold eight prefabs in the order
			// of the cases below (asteroid, bomb, rocket, crystal, bonus, bone, portal, character);
			// unknown ids are skipped.
			switch ((SpaceObjectType)spaceObj.TypeId) {
			case SpaceObjectType.ASTEROID:
				obj = Instantiate(Objects[0]) as GameObject;
				obj.transform.parent = Grid;
				// Set after parenting, so stored coordinates are read relative to Grid, not world
				// space.
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.BOMB:
				obj = Instantiate(Objects[1]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.ROCKET:
				obj = Instantiate(Objects[2]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.CRYSTAL:
				obj = Instantiate(Objects[3]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.BONUS:
				obj = Instantiate(Objects[4]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.BONE:
				obj = Instantiate(Objects[5]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.PORTAL:
				obj = Instantiate(Objects[6]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;

			case SpaceObjectType.BELKA:
				obj = Instantiate(Objects[7]) as GameObject;
				obj.transform.parent = Grid;
				obj.transform.localPosition = new Vector3(spaceObj.X, spaceObj.Y, spaceObj.Z);
				break;
				
			default:
				break;
			}
		}
	}
	
	public void DeleteLevelData() {
		// Does nothing if the database is not initialised.
		if (DatabaseHandler.Instance.IsInitialized) {
			DatabaseHandler.Instance.DeleteLevelObjects(LevelId);
		}
	}
	
	public void SaveLevelData() {
		// SaveObjects needs a subscriber first, since invoking a null delegate throws.
		SaveObjects();
	}
	
	public void InsertLevel() {
		if (DatabaseHandler.Instance.IsInitialized) {
			DatabaseHandler.Instance.InsertLevel(LevelId);
		}
		// Runs even when the database insert was skipped; the level row is inserted before its
		// objects are saved.
		SaveObjects();
	}
	
	public void RemoveLevel() {
		if (DatabaseHandler.Instance.IsInitialized) {
			DatabaseHandler.Instance.RemoveLevel(LevelId);
		}
	}
}
