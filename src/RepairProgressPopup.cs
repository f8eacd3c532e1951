/*
 * In-game repair progress popup for one of four segments. Open shows the battery and model icons
 * and the collected/required count. It then sets a title telling the player to collect more, to
 * finish the segment's levels, or that repair is ready. A ready state shows only the repair
 * button; every other state shows only OK. Close hides the popup and notifies GameHandler.
 */
using UnityEngine;

public class RepairProgressPopup : MonoBehaviour
{
    public UILabel ProgressLabel;
    public UILabel TitleLabel;
    public UISprite BatteryIcon;
    public UISprite ModelIcon;

    public GameObject OkButton;
    public GameObject RepairButton;

    /// <summary>
    /// Indexed by segment id 0 to 3, like the English names and colours.
    /// </summary>
    private string[] _rusNames =
    {
        "шаттл",
        "спутник",
        "ракета",
        "лунный модуль"
    };

    private string[] _engNames =
    {
        "shuttle",
        "satellite",
        "rocket",
        "lunar module"
    };

    private string[] _engColors = { "green", "blue", "purple", "red" };
    /// <summary>
    /// Three blocks of four colour words: ids 0 to 3 for the ready sentence, id + 4 after a count
    /// of one, and id + 8 for other counts.
    /// </summary>
    private string[] _rusColors =
    {
        "зелёные",
        "голубые",
        "фиолетовые",
        "красные",
        "зелёную",
        "голубую",
        "фиолетовую",
        "красную",
        "зелёных",
        "голубых",
        "фиолетовых",
        "красных"
    };



    public void Open(int id)
    {
        if (id == 0)
        {
            BatteryIcon.spriteName = "icon_battery_g";
            ModelIcon.spriteName = "icon_shuttle";
        }
        else if (id == 1)
        {
            BatteryIcon.spriteName = "icon_battery_b";
            ModelIcon.spriteName = "icon_satellite";
        }
        else if (id == 2)
        {
            BatteryIcon.spriteName = "icon_battery_p";
            ModelIcon.spriteName = "icon_rocket";
        }
        else if (id == 3)
        {
            BatteryIcon.spriteName = "icon_battery_r";
            ModelIcon.spriteName = "icon_lunar";
        }

        OkButton.SetActive(false);
        RepairButton.SetActive(false);

        ProgressLabel.text = LogHandler.instance.CurrentRepairCount[id] + "/" + LogHandler.instance.RepairCount[id];

        // Remaining batteries, clamped at zero so any surplus counts as done; 12 of 10 gives 0.
        int count = LogHandler.instance.RepairCount[id] - LogHandler.instance.CurrentRepairCount[id];

        if (count < 0)
        {
            count = 0;
        }

        // Activated before the buttons are chosen, so the early returns still leave the popup
        // visible.
        gameObject.SetActive(true);

        if (LogHandler.instance.LanguageInternationalFlag)
        {
            // Repair is ready only when none remain and the level at the 1-based RepairStage
            // number is rated; the return skips showing OK.
            if (count == 0 && LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[id] - 1] > 0)
            {
                TitleLabel.text = "You are ready to fix the " + _engNames[id];
                RepairButton.SetActive(true);
                return;
            }
            else if (count == 0)
            {
                TitleLabel.text = "Complete all the levels in this segment";
            }
            else
            {
                TitleLabel.text = "Collect " + count + " more " + _engColors[id] + " batteries to fix the " +
                                  _engNames[id];
            }
        }
        else
        {
            if (count == 0 && LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[id] - 1] > 0)
            {
                TitleLabel.text = "Собраны все " + _rusColors[id] + " батарейки, пора починить " + _rusNames[id];
                RepairButton.SetActive(true);
                return;
            }
            else if (count == 0)
            {
                TitleLabel.text = "Пройди все уровни в этом сегменте";
            }
            else if (count == 1)
            {
                // The count picks the wording: 1 uses the id + 4 colour with a singular ending, 2
                // to 4 use the id + 8 colour with one plural ending, and other counts use the id +
                // 8 colour with another. A count of 3 for id 1 reads index 9.
                TitleLabel.text = "Собери ещё " + count + " " + _rusColors[id + 4] + " батарейку, чтобы починить " +
                                  _rusNames[id];
            }
            else if (count < 5 && count > 1)
            {
                TitleLabel.text = "Собери ещё " + count + " " + _rusColors[id + 8] + " батарейки, чтобы починить " +
                                  _rusNames[id];
            }
            else
            {
                TitleLabel.text = "Собери ещё " + count + " " + _rusColors[id + 8] + " батареек, чтобы починить " +
                                  _rusNames[id];
            }
        }

        // Reached only for states where repair is not yet possible.
        OkButton.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);

        GameHandler.Instance.OnRepairProgressPopupClosed();
    }
}
