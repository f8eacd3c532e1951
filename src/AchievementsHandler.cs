/*
 * Builds the achievements grid from the database list, adding one prefab item per entry and
 * keeping each item by its type so UnlockAchievement can reach it later. Pressing an item opens
 * the shared info popup, or passes the pressed item's data to ClosePopup when the popup is already
 * open. InitAchievements must run before UnlockAchievement, because the lookup is only created
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsHandler : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject InfoPopup;
    public GameObject AchievementPrefab;

    public Dictionary<AchievementType, AchievementItemScript> _achievementItems;

    public void InitAchievements()
    {        
        int rowIndex = 0;
        GameObject go;

        _achievementItems = new Dictionary<AchievementType, AchievementItemScript>();
        List<Achievement> achievementsData = new List<Achievement>();
        Dictionary<AchievementType, int> ranks = new Dictionary<AchievementType, int>();

        achievementsData = DatabaseHandler.Instance.GetAchievementsData();
        for (int i = 0; i < achievementsData.Count; i++)
        {
            // Dictionary.Add throws on a repeated Id, both here and in _achievementItems.
            ranks.Add((AchievementType)achievementsData[i].Id, achievementsData[i].Rank);

            // Column within a row of three: the fifth entry, i = 4, gets 1.
            rowIndex = i % 3;

            go = NGUITools.AddChild(Grid.gameObject, AchievementPrefab);
            go.GetComponent<AchievementItemScript>().Init(rowIndex, achievementsData[i], OnAchievementPressed);

            _achievementItems.Add((AchievementType)achievementsData[i].Id, go.GetComponent<AchievementItemScript>());
        }

        LogHandler.instance.SetAchievementsRanks(ranks);
        // Layout and scroll reset run once, after every item has been added.
        Grid.Reposition();
        Grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void OnAchievementPressed(int posIndex, Vector3 position, string name, string desc)
    {        
        InfoPopup.SetActive(true);

        if (InfoPopup.GetComponent<AchievementInfoPopup>().IsOpened)
        {
            InfoPopup.GetComponent<AchievementInfoPopup>().ClosePopup(posIndex, position, name, desc);
        }
        else
        {
            InfoPopup.GetComponent<AchievementInfoPopup>().Init(posIndex, position, name, desc);
        }            
    }

    public void CloseAchievementsPanel()
    {
        if (InfoPopup.GetComponent<AchievementInfoPopup>().IsOpened)
        {
            InfoPopup.GetComponent<TweenScale>().ResetToBeginning();
        }        

        Grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    public void UnlockAchievement(AchievementType type)
    {
        // Throws if this type was never loaded by InitAchievements.
        _achievementItems[type].UnlockAchievement();
    }
}
