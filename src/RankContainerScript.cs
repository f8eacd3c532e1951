/*
 * A click shows how many bones remain to the next rank and resets the label's alpha tween. Update
 * counts five seconds down from the last click, then plays the tween forward; another click
 * restarts the countdown.
 */
using UnityEngine;

public class RankContainerScript : MonoBehaviour
{
    public UILabel RankInfoLabel;

    private float _timer;
	private bool _rankInfoIsShown;

    private float _rankInfoTime = 5.0f;




    private void Start()
    {
        _timer = _rankInfoTime;
    }

	private void Update()
	{
		if (_rankInfoIsShown)
		{
		    _timer -= Time.deltaTime;
			// Clearing the flag first stops the tween from being triggered again on every later
			// frame.
			if (_timer <= 0)
			{
			    _rankInfoIsShown = false;

				RankInfoLabel.GetComponent<TweenAlpha>().PlayForward();
			}
		}
	}

	private void OnClick()
	{
		_rankInfoIsShown = true;
		_timer = _rankInfoTime;

        if (LogHandler.instance.LanguageInternationalFlag)
        {
            RankInfoLabel.text = DatabaseHandler.Instance.GetRankData(LogHandler.instance.CurrentRank)[0].BonesToNextRank + " bones to the next rank";
        }
        else
        {
            RankInfoLabel.text = DatabaseHandler.Instance.GetRankData(LogHandler.instance.CurrentRank)[0].BonesToNextRank + " костей до следующего ранга";
        }
		RankInfoLabel.GetComponent<TweenAlpha>().ResetToBeginning();
	}
}
