/*
 * Writes each active editor object to the database when LevelEditorScript raises its save event,
 * storing extra data, type, level id and local position.
 */
using UnityEngine;

public class ObjectToSaveScript : MonoBehaviour 
{
	public SpaceObjectType Type;
	public int AdditionalData;

	void Start () 
	{
		// Subscribes in Start and unsubscribes in OnDestroy, so destroyed objects are not written
		// on later saves; inactive ones stay subscribed but are skipped.
		LevelEditorScript.instance.SaveObjects += OnSave;
	}
	
	private void OnSave()
	{
		if(gameObject.activeSelf)
			DatabaseHandler.Instance.AddSpaceObject(AdditionalData, (int)Type, LevelEditorScript.instance.LevelId, transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
	}

	void OnDestroy()
	{
		LevelEditorScript.instance.SaveObjects -= OnSave;
	}
}
