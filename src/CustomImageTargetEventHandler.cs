/*
 * Listens for Vuforia tracking changes on the TrackableBehaviour of the same object and shows or
 * hides all child renderers and colliders to match. Detected, tracked and extended-tracked states
 * count as found; every other state hides them.
 */
using UnityEngine;
using Vuforia;

public class CustomImageTargetEventHandler : MonoBehaviour, ITrackableEventHandler {

    public bool IsFound;
    private TrackableBehaviour mTrackableBehaviour;

    void Start (){
        mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        // Registration happens only when the component exists; without it no tracking callbacks
        // arrive and the children keep their initial state.
        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    /// <summary>
    /// Called by Vuforia on each status change; previousStatus is not used, so a repeated status
    /// simply reapplies the same state.
    /// </summary>
    public void OnTrackableStateChanged(
        TrackableBehaviour.Status previousStatus,
        TrackableBehaviour.Status newStatus)
    {
        if (newStatus == TrackableBehaviour.Status.DETECTED ||
            newStatus == TrackableBehaviour.Status.TRACKED ||
            newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
        {
            OnTrackingFound();
        }
        else
        {
            OnTrackingLost();
        }
    }

    private void OnTrackingFound()
    {
        // Passing true includes inactive children, so objects activated later already carry the
        // matching enabled state.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Enable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = true;
        }

        // Enable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName +
                  " found");
    }


    private void OnTrackingLost()
    {
        // Same child search as OnTrackingFound, so hiding covers exactly what showing enabled.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);

        // Disable rendering:
        foreach (Renderer component in rendererComponents)
        {
            component.enabled = false;
        }

        // Disable colliders:
        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        Debug.Log("Trackable " + mTrackableBehaviour.TrackableName +
                  " lost");
    }
}
