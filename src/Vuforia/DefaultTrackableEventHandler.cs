/*
 * Reacts to Vuforia tracking-state changes on its own GameObject. Start registers it with the
 * TrackableBehaviour, which then calls OnTrackableStateChanged. A found target shows the space
 * scene or the background plane, hides the info label and unpauses the game through GameHandler; a
 * lost target reverses this and pauses. Both paths act only while IsActivated, which
 * StartPredefinedTracking sets and StopPredefinedTracking clears.
 */
using UnityEngine;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that implements the ITrackableEventHandler interface.
    /// </summary>
    public class DefaultTrackableEventHandler : MonoBehaviour,
                                                ITrackableEventHandler
    {
        #region PRIVATE_MEMBER_VARIABLES
 
        /// <summary>
        /// Null when the object has no TrackableBehaviour; then no callbacks arrive, so the found
        /// and lost handlers can read TrackableName without a null check.
        /// </summary>
        private TrackableBehaviour mTrackableBehaviour;

        #endregion // PRIVATE_MEMBER_VARIABLES

        #region INHERITED_GENERIC_MEMBERS

        /// <summary>
        /// Gates both found and lost handling; unless set in the Inspector, events are ignored
        /// until StartPredefinedTracking runs.
        /// </summary>
        public bool IsActivated;
        public BackButtonScript TargetBackButton;
        public GameObject SpaceScene;
        public GameObject ParentTarget;
        public GameObject InfoLabel;
        public GameObject BgPlane;
        /// <summary>
        /// Static, so every handler instance shares it and the latest found or lost event wins.
        /// </summary>
        public static bool TargetIsLost = false;

        /// <summary>
        /// Must be true before a loss shows the info label; found tracking or
        /// StartPredefinedTracking sets it.
        /// </summary>
        private bool _enabledFlag = false;
        private bool _backButtonFlag = false;
        #endregion

        #region UNITY_MONOBEHAVIOUR_METHODS

        void Start()
        {            
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            if (mTrackableBehaviour)
            {
                // Without this registration OnTrackableStateChanged is never called.
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
            
        }

        #endregion // UNITY_MONOBEHAVIOUR_METHODS



        #region PUBLIC_METHODS

        /// <summary>
        /// Implementation of the ITrackableEventHandler function called when the
        /// tracking state changes.
        /// </summary>
        public void OnTrackableStateChanged(
                                        TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
        {
            // Any status outside these three counts as lost.
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {

                // While inactive, state changes leave the scene and game untouched.
                if (IsActivated)
                {
                
                    OnTrackingFound();
                }

            }
            else
            {
                if (IsActivated)
                {
                    
                    OnTrackingLost();
                }
            }
        }

        #endregion // PUBLIC_METHODS



        #region PRIVATE_METHODS


        private void OnTrackingFound()
        {

            // The space scene replaces the background plane only when it is assigned and
            // SpaceARIsOn; otherwise the plane, when assigned, is shown.
            if (SpaceScene != null && LogHandler.instance.SpaceARIsOn)
            {
                SpaceScene.SetActive(true);
                if (BgPlane != null)
                    BgPlane.SetActive(false);
            }
            else if (BgPlane != null)
            {
                BgPlane.SetActive(true);
            }
            
            
                TargetIsLost = false;

                
                    // Resumes the game that a loss or StartPredefinedTracking paused.
                    if (GameHandler.Instance.GamePaused)
                    {
                        GameHandler.Instance.UnpauseGameOutside();
                    }
                    
                    if (_enabledFlag == false)
                    {
                        
                        _enabledFlag = true;
                    }
               

                Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");

            if (InfoLabel != null)
                InfoLabel.SetActive(false);
            
                // Start stays enabled only while the target is tracked; a loss disables it again.
                GameHandler.Instance.SetStartEnabled(true);



        }


        private void OnTrackingLost()
        {
            // Without a ParentTarget assigned, a loss changes nothing.
            if (ParentTarget != null)
            {
                
                Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");

                
                    GameHandler.Instance.SetStartEnabled(false);

                    if (InfoLabel != null)
                    {
                        // Runs before the pause below, so GamePaused reflects the state before
                        // this loss; an ended or already paused game gets no label.
                        if (_enabledFlag && !GameHandler.Instance.GameEnded && !GameHandler.Instance.GamePaused)
                        {
                            InfoLabel.SetActive(true);
                        }
                    }
                
                

                // Both branches show the plane when it is assigned; only space mode also hides the
                // scene.
                if (SpaceScene != null && LogHandler.instance.SpaceARIsOn)
                {
                    
                    SpaceScene.SetActive(false);
                    
                    if (BgPlane != null)
                        BgPlane.SetActive(true);

                }
                else if (BgPlane != null)
                { 
                    BgPlane.SetActive(true);
                }

                TargetIsLost = true;

                

                if (!GameHandler.Instance.GamePaused)
                {
                    // The next found event undoes this pause.
                    GameHandler.Instance.PauseGameOutside();
                }
            }

            
        }

        /// <summary>
        /// Shows the prompt, enables handling and pauses the game until the target is found, when
        /// OnTrackingFound unpauses it.
        /// </summary>
        public void StartPredefinedTracking()
        {
            if (InfoLabel != null)
            {
                
                InfoLabel.SetActive(true);
            }

            IsActivated = true;
            _enabledFlag = true;
            _backButtonFlag = true;
            GameHandler.Instance.PauseGameOutside();
        }

        /// <summary>
        /// Disables handling but leaves the game paused or running as it is.
        /// </summary>
        public void StopPredefinedTracking()
        {
            if (InfoLabel != null)
            {
                
                InfoLabel.SetActive(false);
            }

            IsActivated = false;
            _enabledFlag = false;
            _backButtonFlag = false;
        }

        /// <summary>
        /// Keeps this target object alive across scene loads until ForgetTarget destroys it.
        /// </summary>
        public void RememberTarget()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void ForgetTarget() {
            Destroy(gameObject);
        }
        #endregion // PRIVATE_METHODS
    }
}
