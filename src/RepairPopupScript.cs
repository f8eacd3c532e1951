/*
 * Repair dialog for one segment. Open shows that segment's model, battery progress and icon, and
 * offers Fix only when enough batteries are collected and the segment's repair-stage level is
 * rated. Fix shows the lightning effect for two seconds, then hides the dialog and reports the
 * repair to MenuHandler.
 */
using UnityEngine;
using System.Collections;

public class RepairPopupScript : MonoBehaviour
{
    public GameObject[] Models;

    public GameObject CancelButton;
    public GameObject FixButton;
    public GameObject Lightning;

    public UILabel ProgressLabel;

    public GameObject BeatLabel;

    public UISprite BatteryIcon;

    private int _id;



    public void Open(int id)
    {
        _id = id;

        // Only the model at index id stays active; all others are hidden.
        for (int i = 0; i < Models.Length; i++)
        {
            if (i == id)
            {
                Models[i].SetActive(true);
            }
            else
            {
                Models[i].SetActive(false);
            }
        }

        ProgressLabel.text = LogHandler.instance.CurrentRepairCount[id] + "/" + LogHandler.instance.RepairCount[id];

        // Ids 0 to 3 pick a battery sprite; any other id keeps the previous sprite.
        if (id == 0)
        {
            BatteryIcon.spriteName = "icon_battery_g";
        }
        else if (id == 1)
        {
            BatteryIcon.spriteName = "icon_battery_b";
        }
        else if (id == 2)
        {
            BatteryIcon.spriteName = "icon_battery_p";
        }
        else if (id == 3)
        {
            BatteryIcon.spriteName = "icon_battery_r";
        }
        BatteryIcon.transform.parent.gameObject.SetActive(true);

        BeatLabel.SetActive(false);

        // RepairStage holds a 1-based level number, hence the -1 when indexing LevelRatings. With
        // 12 of 10 batteries and that level rated 2, Fix is offered.
        if (LogHandler.instance.CurrentRepairCount[id] >= LogHandler.instance.RepairCount[id] &&
                 LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[id] - 1] > 0)
        {
            CancelButton.SetActive(false);
            FixButton.SetActive(true);
        }
        else
        {
            // With enough batteries but the stage level unrated, the battery counter is swapped
            // for the beat label; with too few batteries only Cancel is shown.
            if (LogHandler.instance.CurrentRepairCount[id] >= LogHandler.instance.RepairCount[id] &&
                 LogHandler.instance.LevelRatings[LogHandler.instance.RepairStage[id] - 1] < 1)
            {
                BatteryIcon.transform.parent.gameObject.SetActive(false);
                BeatLabel.SetActive(true);
            }

            CancelButton.SetActive(true);
            FixButton.SetActive(false);
        }

        gameObject.SetActive(true);
    }

    public void OnCancelPressed()
    {
        gameObject.SetActive(false);
    }

    public void OnFixPressed()
    {
        FixButton.SetActive(false);
        Lightning.SetActive(true);

        StartCoroutine(OnFix());
    }

    private IEnumerator OnFix()
    {
        yield return new WaitForSeconds(2);

        gameObject.SetActive(false);
        Lightning.SetActive(false);

        MenuHandler.instance.OnRepaired(_id);
    }
}
