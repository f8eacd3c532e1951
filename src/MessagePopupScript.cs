/*
 * Fills and shows the pre-level hint popup, in English or Russian depending on LogHandler's
 * language flag. It shows a galaxy or tutorial title, an objective icon picked by number, goal
 * counters and a message. The OK button scales in through its tween, and its label stays hidden
 * until OnOkButtonOpened is called. Closing hides the popup and tells GameHandler the hint closed.
 */
using UnityEngine;

public class MessagePopupScript : MonoBehaviour
{
    public TweenScale OkButtonTween;
    public GameObject OkButtonLabel;

    public UILabel MessageLabel;
    public UILabel LevelLabel;

    public UISprite Icon;

    public UIGrid AimsGrid;
    public UILabel[] BonesCountLabels;
    public UISprite[] BonesCountIcons;

    private string str;

    /// <summary>
    /// A levelId of 0 or below shows the tutorial title. A positive emptyCount replaces the score
    /// list with a single counter that has a blank icon.
    /// </summary>
    public void Init(int levelId, string message, int iconType, int[] scores, int emptyCount = 0)
    {
        if (LogHandler.instance.LanguageInternationalFlag)
        {
            if (levelId > 0)
            {
                LevelLabel.text = "Galaxy " + levelId;
            }
            else
            {
                LevelLabel.text = "Tutorial";
            }
        }
        else
        {
            if (levelId > 0)
            {
                LevelLabel.text = "Галактика " + levelId;
            }
            else
            {
                LevelLabel.text = "Обучение";
            }
        }

		

        // iconType 1 to 11 activates the icon with a matching sprite; any other value, such as 0,
        // hides it.
        switch(iconType)
        {
            case 1:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "asteroidIcon";
                break;
            }
            case 2:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "bombIcon";
                break;
            }
            case 3:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "crystalIcon";
                break;
            }
            case 4:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "rocketIcon";
                break;
            }
            case 5:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "flyAsteroidIcon";
                break;
            }
            case 6:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "flyBombIcon";
                break;
            }
            case 7:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "flyCrystalIcon";
                break;
            }
            case 8:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "comboIcon";
                break;
            }
            case 9:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "timeLimitIcon";
                break;
            }
            case 10:
            {
				Icon.gameObject.SetActive(true);
                Icon.spriteName = "fuelIcon";
                break;
            }
            case 11:
            {
                Icon.gameObject.SetActive(true);
                Icon.spriteName = "gravityIcon";
                break;
            }
            default:
            {
                Icon.gameObject.SetActive(false);
                break;
            }
        }

        // Every counter starts hidden, so counters from an earlier Init do not linger.
        for (int i = 0; i < BonesCountLabels.Length; i++)
        {
            BonesCountLabels[i].transform.parent.gameObject.SetActive(false);
        }

        if (emptyCount > 0)
        {
            BonesCountLabels[0].transform.parent.gameObject.SetActive(true);
            BonesCountLabels[0].text = emptyCount.ToString();
			BonesCountIcons[0].spriteName = string.Empty;
        }
        else
        {
            // Positive scores fill counter slots from the front, and each score's index, cast to
            // ScoreType, picks its sprite. With scores {0, 5, 0, 2}, slot 0 shows 5 with the
            // sprite for value 1 and slot 1 shows 2 with the sprite for value 3. There must be at
            // least as many slots as positive scores.
            int iterator = 0;
            for (int i = 0; i < scores.Length; i++)
            {
                if (scores[i] > 0)
                {
                    BonesCountLabels[iterator].transform.parent.gameObject.SetActive(true);

                    BonesCountLabels[iterator].text = scores[i].ToString();

                    switch ((ScoreType) i)
                    {
                        case ScoreType.BONES:
                        {
                            BonesCountIcons[iterator].spriteName = "icon_battery";
                            break;
                        }
                        case ScoreType.MINES:
                        {
                            BonesCountIcons[iterator].spriteName = "bombIcon";
                            break;
                        }
                        case ScoreType.COMBOS:
                        {
                            BonesCountIcons[iterator].spriteName = "comboIcon";
                            break;
                        }
                        case ScoreType.TRIPLE_COMBOS:
                        {
                            BonesCountIcons[iterator].spriteName = "comboIcon";
                            break;
                        }
                        default:
                        {
                            BonesCountIcons[iterator].spriteName = string.Empty;
                            break;
                        }
                    }

                    iterator++;
                }
            }
        }

        // Re-lays out the grid after counters were shown or hidden, so the visible ones sit
        // together.
        AimsGrid.Reposition();

        // message must not be null, since Equals is called on it. An empty message falls back to
        // the default collect-and-reach-the-portal text.
        if (!message.Equals(string.Empty))
        {
            MessageLabel.gameObject.SetActive(true);
            MessageLabel.text = message;
        }
        else
        {
            MessageLabel.gameObject.SetActive(true);
            if (LogHandler.instance.LanguageInternationalFlag)
            {
                MessageLabel.text = "Catch the batteries and fly into the portal";
            }
            else
            {
                MessageLabel.text = "Собери кости и залети в телепорт";
            }
        }

        // Restarts the OK button's scale tween from the beginning each time the popup opens.
        OkButtonTween.ResetToBeginning();
        OkButtonTween.Play();

        OkButtonLabel.SetActive(false);

        gameObject.SetActive(true);
    }

    public void OnOkButtonOpened()
    {
        OkButtonLabel.SetActive(true);
    }

    public void OnMessagePopupClosed()
    {
        gameObject.SetActive(false);

        GameHandler.Instance.OnHintClose();
    }
}
