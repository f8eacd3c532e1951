/*
 * Shows the rank number and activates only the icon at index rank - 1, so rank must be between 1
 * and Icons.Length whenever icons exist.
 */
using UnityEngine;

public class RankIconScript : MonoBehaviour 
{
    public GameObject[] Icons;
    public UILabel Label;



    public void OnRankChanged(int rank)
    {
        Label.text = rank.ToString();

        if (Icons.Length > 0)
        {
            for (int i = 0; i < Icons.Length; i++)
            {
                if (Icons[i].activeSelf)
                {
                    Icons[i].SetActive(false);
                }
            }

            Icons[rank - 1].SetActive(true);    
        }
    }
}
