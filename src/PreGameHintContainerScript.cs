/*
 * Shows a random pre-game hint from the database in the current language and fades it in. Init
 * does this only once per instance. Reset replays the fade and reactivates the object without
 * picking a new hint.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreGameHintContainerScript : MonoBehaviour
{
    public UILabel HintLabel;

    private List<PreGameHint> _hintsList;
    private bool _isInitialized;



    public void Init()
    {
        if (!_isInitialized)
        {
            _hintsList = new List<PreGameHint>();
            _hintsList = DatabaseHandler.Instance.GetPreGameHintsData();

            if (LogHandler.instance.LanguageInternationalFlag)
            {
                // The integer Random.Range excludes its upper bound, so any index from 0 to Count
                // - 1 can be chosen; an empty list would throw.
                HintLabel.text = _hintsList[Random.Range(0, _hintsList.Count)].Hint;
            }
            else
            {
                HintLabel.text = _hintsList[Random.Range(0, _hintsList.Count)].RuHint;
            }

            GetComponent<TweenAlpha>().ResetToBeginning();
            GetComponent<TweenAlpha>().PlayForward();
            _isInitialized = true;
        }
    }

    public void Reset()
    {
        GetComponent<TweenAlpha>().ResetToBeginning();
        GetComponent<TweenAlpha>().PlayForward();
        gameObject.SetActive(true);
    }
}
