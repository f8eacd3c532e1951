/*
 * Deletes every PlayerPrefs key and value in one call.
 */
using UnityEngine;

public class SaveFilesHandler : MonoBehaviour 
{
	public void DeleteAllPlayerPrefs()
	{
		PlayerPrefs.DeleteAll ();
	}
}
