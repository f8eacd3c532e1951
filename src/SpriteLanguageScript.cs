/*
 * Keeps a UISprite on the international or Russian sprite name according to LogHandler's language
 * flag. It sets the name once in Start and again on each onLanguageUpdated event, and it
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

public class SpriteLanguageScript : MonoBehaviour {
    public string InternationalSpriteName;
	public string RussianSpriteName;

	// Use this for initialization
	void Start () {
        if(LogHandler.instance.LanguageInternationalFlag) {
            try {
                GetComponent<UISprite>().spriteName = InternationalSpriteName;
            }
            catch(UnityEngine.UnityException) {
                Debug.Log("NULL LANGUAGE LABEL");
            }
        }
        else {
            try {
                GetComponent<UISprite>().spriteName = RussianSpriteName;
            }
            catch(UnityEngine.UnityException) {
                Debug.Log("NULL LANGUAGE LABEL");
            }
        }

        LogHandler.instance.onLanguageUpdated += OnUpdated;
	}

	void OnUpdated() {
        Debug.Log("UPDATED");
        if(LogHandler.instance.LanguageInternationalFlag) {
            try {
                GetComponent<UISprite>().spriteName = InternationalSpriteName;
            }
            catch(UnityEngine.UnityException) {
                Debug.Log("NULL LANGUAGE LABEL");
            }
        }
        else {
            try {
                GetComponent<UISprite>().spriteName = RussianSpriteName;
            }
            catch(UnityEngine.UnityException) {
                Debug.Log("NULL LANGUAGE LABEL");
            }
        }
    }

    void OnDestroy() {
        // Unsubscribes so the singleton's event keeps no handler belonging to a destroyed
        // component.
        LogHandler.instance.onLanguageUpdated -= OnUpdated;
    }
}
