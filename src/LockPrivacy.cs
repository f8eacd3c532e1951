/*
 * Shows or hides a blocking object depending on whether the player agreed to a privacy document at
 * least as new as the version last fetched from a server, and keeps that agreement in PlayerPrefs.
 */
using System.Collections;
using UnityEngine;

public class LockPrivacy : MonoBehaviour
{
    public GameObject Block;

    private bool _agreeInThisSession;
    
    void Awake ()
	{
	    StartCoroutine(CheckVersionOnServer());
	    
		// Missing keys read as 0, so a fresh install shows Block; the server version compared here
		// is the one saved by an earlier fetch, since the coroutine yields before storing a new
		// one.
		int localVer = PlayerPrefs.GetInt("PrivacyAgreeLocalVer");
		int serverVer = PlayerPrefs.GetInt("PrivacyAgreeServVer");

	    if (PlayerPrefs.GetInt("IsPrivacyAgree") == 1 && localVer >= serverVer)
	    {
	        Block.SetActive(false);
	    }
	    else
	    {
	        Block.SetActive(true);
	    }
    }

    IEnumerator CheckVersionOnServer()
    {
        string VerFileName = "privacy.txt";
        int vers = 0;

        WWW dow = new WWW("https://api.garvelix.example/common/privacy/" + VerFileName);

        yield return dow;

        if (dow.error != null)
        {
            Debug.LogError("Privacy download error " + dow.error);
            yield break;
        }

        var isParse = int.TryParse(dow.text, out vers);

        if (!isParse)
            yield break;

        // A zero or unparsable reply keeps the stored version.
        if (vers == 0)
            yield break;

        PlayerPrefs.SetInt("PrivacyAgreeServVer", vers);

        // If the player already agreed this session, the newly stored version counts as agreed
        // too.
        if (_agreeInThisSession)
        {
            int serverVer = PlayerPrefs.GetInt("PrivacyAgreeServVer");
            PlayerPrefs.SetInt("PrivacyAgreeLocalVer", serverVer);
        }

    }

    public void ClickYes()
    {
        Block.SetActive(false);
        _agreeInThisSession = true;
		PlayerPrefs.SetInt("IsPrivacyAgree", 1);
        int serverVer = PlayerPrefs.GetInt("PrivacyAgreeServVer");
        PlayerPrefs.SetInt("PrivacyAgreeLocalVer", serverVer);
    }

    public void ClickRead()
    {
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            Application.OpenURL("http://garvelix.example/doc/?lang=eng");
        }
        else
        {
            Application.OpenURL("http://garvelix.example/doc/?lang=rus");
        }
        
    }
}
