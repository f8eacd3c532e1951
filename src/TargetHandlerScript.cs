/*
 * Runs the AR target menu. From it, the player picks a user photo target, reloads an existing one,
 * or uses the predefined target. Each entry handler hides this menu and re-points the back button
 * so it leads back here, and the return handlers undo the entry and point the back button at the
 * main menu again. Init shows the menu and turns off any active user-defined target.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetHandlerScript : MonoBehaviour
{
    public MovePanelScript GamePanel;
    public GameObject PredefinedImageTarget;
    public GameObject UserDefinedEventHandler;
    public GameObject UserDefinedImageTarget;
    public GameObject SetTargetButton;
    public GameObject GameScene;

    public BackButtonScript TargetBackButton;
    public BackButtonScript UserTargetBackButton;

    void Start()
    {
    }

    public void Init()
    {
        // The back buttons are armed only in AR mode. Both point to their starting actions: the
        // main menu and the return from a user target.
        if (GameHandler.Instance.IsAR)
        {
            TargetBackButton.Activate(OnReturnToMenu);
            UserTargetBackButton.Activate(OnReturnToTargetMenuFromUser);
        }

        gameObject.SetActive(true);

        // CurrentTargetHandler may be null before any user target exists, so it is checked first.
        if (UserDefinedEventHandler.GetComponent<UserDefinedTargetEventHandler>().CurrentTargetHandler != null)
        {
            UserDefinedEventHandler.GetComponent<UserDefinedTargetEventHandler>().CurrentTargetHandler.IsActivated = false;
        }

        UserDefinedImageTarget.SetActive(false);
    }

    public void OnUserDefinedTargetPressed()
    {
        UserDefinedEventHandler.SetActive(true);
        // The tracking handler is switched on before the target object is activated.
        UserDefinedImageTarget.GetComponent<Vuforia.DefaultTrackableEventHandler>().IsActivated = true;
        UserDefinedImageTarget.SetActive(true);

        PredefinedImageTarget.SetActive(false);
        SetTargetButton.SetActive(true);

        gameObject.SetActive(false);

        Dictionary<string, string> flurryParams = new Dictionary<string, string>();

        flurryParams.Add("choose", "photo");

        FlurryHandler.instance.LogEvent("Target", flurryParams);

        // From here, the back button returns to the target menu instead of the main menu.
        TargetBackButton.Activate(OnReturnToTargetMenuFromUser);
    }

    public void OnExistingUserDefined()
    {
        GameScene.SetActive(true);
        UserDefinedEventHandler.SetActive(true);
        UserDefinedImageTarget.GetComponent<Vuforia.DefaultTrackableEventHandler>().IsActivated = true;
        UserDefinedImageTarget.SetActive(true);

        PredefinedImageTarget.SetActive(false);
        gameObject.SetActive(false);

        // The saved target is loaded only after the game scene, the event handler and the user
        // target are all active.
        UserDefinedEventHandler.GetComponent<UserDefinedTargetEventHandler>().LoadExistingTarget();
    }

    public void OnPrefinedTargetPressed()
    {
        PredefinedImageTarget.GetComponent<Vuforia.DefaultTrackableEventHandler>().StartPredefinedTracking();

        gameObject.SetActive(false);
        TargetBackButton.Activate(OnReturnToTargetMenuFromPredefined);

        // The predefined path sets AR mode 0; this class sets no other mode.
        LogHandler.instance.CurrentARMode = 0;

        Dictionary<string, string> flurryParams = new Dictionary<string, string>();

        flurryParams.Add("choose", "premium");

        FlurryHandler.instance.LogEvent("Target", flurryParams);
    }

    /// <summary>
    /// Leaves AR: hides the game panel, stops the music and hands control back to the main menu.
    /// </summary>
    private void OnReturnToMenu()
    {
        GamePanel.Disappear();
        AudioManager.instance.StopMusic(false);
        GameHandler.Instance.OnMenuButtonPressed();
    }

    /// <summary>
    /// Undoes both user-target paths: hides the set-target button and the game scene, turns off the
    /// user target and its handler, and shows the predefined target again.
    /// </summary>
    private void OnReturnToTargetMenuFromUser()
    {
        SetTargetButton.SetActive(false);

        gameObject.SetActive(true);

        GameScene.SetActive(false);
        UserDefinedEventHandler.SetActive(false);
        UserDefinedImageTarget.GetComponent<Vuforia.DefaultTrackableEventHandler>().IsActivated = false;
        UserDefinedImageTarget.SetActive(false);
        PredefinedImageTarget.SetActive(true);
        TargetBackButton.Activate(OnReturnToMenu);
    }

    private void OnReturnToTargetMenuFromPredefined()
    {
        // Only predefined tracking is stopped; the game scene and the user target are left as they
        // are.
        PredefinedImageTarget.GetComponent<Vuforia.DefaultTrackableEventHandler>().StopPredefinedTracking();

        gameObject.SetActive(true);

        TargetBackButton.Activate(OnReturnToMenu);
    }
}
