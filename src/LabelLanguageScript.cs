/*
 * Sets its UILabel to the international or the Russian text according to LogHandler's language
 * flag, once at Start and again on every language update event. It unsubscribes on destroy.
 */
using UnityEngine;

public class LabelLanguageScript : MonoBehaviour 
{
	public string InternationalText;
	public string RussianText;
	
	void Start()
	{
		if (LogHandler.instance.LanguageInternationalFlag)
		{
			try
			{
				GetComponent<UILabel>().text = InternationalText;
			}
			catch (UnityException)
			{
				Debug.Log("NULL LANGUAGE LABEL");
			}
		}
		else
		{
			try
			{
				GetComponent<UILabel>().text = RussianText;
			}
			catch (UnityException)
			{
				Debug.Log("NULL LANGUAGE LABEL");
			}
		}
		
		// Subscribes after the first text is set. OnDestroy removes the handler so the event no
		// longer reaches a destroyed label.
		LogHandler.instance.onLanguageUpdated += OnUpdated;
	}
	
	void OnUpdated()
	{
		Debug.Log("UPDATED");
		if (LogHandler.instance.LanguageInternationalFlag)
		{
			try
			{
				GetComponent<UILabel>().text = InternationalText;
			}
			catch (UnityException)
			{
				Debug.Log("NULL LANGUAGE LABEL");
			}
		}
		else
		{
			try
			{
				GetComponent<UILabel>().text = RussianText;
			}
			catch (UnityException)
			{
				Debug.Log("NULL LANGUAGE LABEL");
			}
		}
	}
	
	void OnDestroy()
	{
		LogHandler.instance.onLanguageUpdated -= OnUpdated;
	}
}
