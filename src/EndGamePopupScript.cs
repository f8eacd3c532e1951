/*
 * Drives the end-of-level popup, filled in by one Open call per result and then shown. For a
 * passed level it places one prize frame per carried-over transition icon and tweens each icon
 * onto its frame. It lights lamps and plays star tweens by rating. Failed or passed, it stores a
 * new best score and formats the time. The button handlers hide the popup and the transition
 * container around the matching GameHandler call, which decides what comes next.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndGamePopupScript : MonoBehaviour {
    public MovePanelScript GamePanel;
    public GameObject NextLevelContainer;
    public GameObject TransitionContainer;
    public UISprite[] EndGameLamps;
    public UISprite[] EndGameStars;
    public UISprite[] Prizes;
    public UILabel EndGameScore;
    public UILabel EndGameTotalBones;
    public UILabel EndGameTime;
    public GameObject BonusLine;
    public UILabel BankBonesLabel;

    private string _levelName;
    private string[] _pSpriteNames;
    private List<int> _pCounts;

    private List<UISprite> _cTransitionIcons;

    /// <summary>
    /// cTrIcons may be null or empty, in which case no prize frames are shown; fuel is not read
    /// here.
    /// </summary>
    public void Open(int levelId, bool levelPassed, int levelRating, float levelTime, int score, List<UISprite> cTrIcons, float fuel, bool nextLevelFlag) {
        // Every prize frame is hidden first, so a failed level shows none and a passed one shows
        // only those re-enabled below.
        for (int i = 0; i < Prizes.Length; i++) {
            Prizes[i].gameObject.SetActive(false);
        }

        _cTransitionIcons = cTrIcons;

        for (int j = 0; j < EndGameStars.Length; j++) {
            EndGameStars[j].GetComponent<TweenScale>().ResetToBeginning();
        }

        for (int j = 0; j < EndGameLamps.Length; j++) {
            EndGameLamps[j].spriteName = "lamp_off";
        }

        if (levelPassed) {
            // The next-level button appears only if the caller allows it, this is not the last
            // entry in LevelRatings, and the game is not in AR mode.
            if (nextLevelFlag && levelId < LogHandler.instance.LevelRatings.Count - 1 && !GameHandler.Instance.IsAR) NextLevelContainer.SetActive(true);
            else NextLevelContainer.SetActive(false);

            if (_cTransitionIcons != null && _cTransitionIcons.Count > 0) {
                List<Transform> pList = new List<Transform>();

                // Prizes is indexed by icon position, so it needs at least as many entries as
                // there are icons.
                for (int i = 0; i < _cTransitionIcons.Count; i++) {
                    Prizes[i].gameObject.SetActive(true);
                    Prizes[i].spriteName = "iconFrame";
                    Prizes[i].transform.GetChild(0).GetComponent<UILabel>().text = string.Empty;
                    pList.Add(Prizes[i].transform);
                }

                for (int i = 0; i < pList.Count; i++) {
                    // Frames are spaced 75 units apart and centred on zero: with 3 icons the first
                    // x is -(75*2/2) = -75, giving -75, 0 and 75; a single icon sits at 0.
                    pList[i].localPosition = new Vector3(-(75 * (pList.Count - 1)/2f) + 75 * i, pList[i].localPosition.y, pList[i].localPosition.z);
                }

                for (int i = 0; i < _cTransitionIcons.Count; i++) {
                    TweenScale s = _cTransitionIcons[i].GetComponent<TweenScale>();
                    TweenPosition p = _cTransitionIcons[i].GetComponent<TweenPosition>();

                    p.from = _cTransitionIcons[i].transform.localPosition;
                    // The prize's world position is brought into the local space of this popup's
                    // parent. The local offset of the icon's grandparent is then subtracted, so
                    // the icon's local tween ends over its frame.
                    p.to = this.gameObject.transform.parent.InverseTransformPoint(Prizes[i].transform.position) - _cTransitionIcons[i].transform.parent.parent.localPosition;

                    s.ResetToBeginning();
                    s.PlayForward();

                    p.ResetToBeginning();
                    p.PlayForward();
                }
            }

            // Lamps are indexed by star position, so EndGameLamps needs at least as many entries
            // as EndGameStars.
            if (levelRating == 3) {
                for (int i = 0; i < EndGameStars.Length; i++) {
                    EndGameLamps[i].spriteName = "lamp_on";
                    EndGameStars[i].GetComponent<TweenScale>().PlayForward();
                }
            }
            else if (levelRating == 2) {
                // A rating of 2 lights every star but the last.
                for (int i = 0; i < EndGameStars.Length - 1; i++) {
                    EndGameLamps[i].spriteName = "lamp_on";
                    EndGameStars[i].GetComponent<TweenScale>().PlayForward();
                }
            }
            else {
                // Any other rating, including 0 or 1, lights only the first star.
                EndGameLamps[0].spriteName = "lamp_on";
                EndGameStars[0].GetComponent<TweenScale>().PlayForward();
            }
        }
        else {
            NextLevelContainer.SetActive(false);
            BonusLine.SetActive(false);
        }

        // The per-level best is replaced and saved only when strictly beaten; an equal score keeps
        // the label white.
        if (score > LogHandler.instance.LevelBestScores[levelId]) {
            LogHandler.instance.LevelBestScores[levelId] = score;
            LogHandler.instance.SaveLevelBestScores();
            EndGameScore.color = Color.yellow;
        }
        else {
            EndGameScore.color = Color.white;
        }

        // The score label always shows the stored best after the update, while the bones label
        // shows this run's score.
        EndGameScore.text = LogHandler.instance.LevelBestScores[levelId].ToString();
        EndGameTotalBones.text = score.ToString();
        // Hours, minutes and seconds, so 125 s shows 00:02:05 and 3725 s shows 01:02:05.
        EndGameTime.text = ((int)(levelTime / 3600)).ToString("00") + ":" + ((int)(levelTime / 60 % 60)).ToString("00") + ":" + ((int)(levelTime % 60)).ToString("00");

        // The popup is activated only after all its contents are set.
        this.gameObject.SetActive(true);
    }

    public void Close() {
        this.gameObject.SetActive(false);
    }

    public void OnGiveBones(int count) {
        BankBonesLabel.text = "+" + count.ToString();
        BankBonesLabel.transform.parent.GetComponent<TweenScale>().ResetToBeginning();
        BankBonesLabel.transform.parent.GetComponent<TweenScale>().PlayForward();
    }

    public void OnReplayButtonPressed() {
        // Replay asks GameHandler first, then hides the popup, while next level and menu hide it
        // before the call.
        GameHandler.Instance.OnReplay();
        this.gameObject.SetActive(false);
        TransitionContainer.SetActive(false);
    }

    public void OnNextLevelButtonPressed() {
        this.gameObject.SetActive(false);
        GameHandler.Instance.OnNextLevelButtonPressed();
        TransitionContainer.SetActive(false);
    }

    public void OnMenuButtonPressed() {
        this.gameObject.SetActive(false);
        GameHandler.Instance.OnMenuButtonPressed();
        TransitionContainer.SetActive(false);
    }
}
