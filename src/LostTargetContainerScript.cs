/*
 * Back button handler: hides the lost-target view, shows the tracking menu and reinitialises its
 * TargetHandlerScript.
 */
using UnityEngine;

public class LostTargetContainerScript : MonoBehaviour
{
    public GameObject TrackingMenuContainer;




    public void OnBackButtonPressed()
    {
        gameObject.SetActive(false);
        TrackingMenuContainer.SetActive(true);

        TrackingMenuContainer.GetComponent<TargetHandlerScript>().Init();
    }
}
