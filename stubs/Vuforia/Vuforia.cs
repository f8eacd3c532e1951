// Stand-in for Vuforia (the augmented-reality SDK): trackables, their status and event handlers,
// and the abstract behaviours that src/Vuforia derives from. There is no camera: a target's status
// changes only when the host or a test calls TrackableBehaviour.SetStatus, which informs every
// registered handler, as the camera's tracker would.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public partial interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract partial class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }

        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        /// <summary>The target's name (a scene builder sets it).</summary>
        public string TrackableName { get; set; } = "";
        public Status CurrentStatus { get; private set; } = Status.UNKNOWN;

        public void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler)) handlers.Add(handler);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Remove(handler);

        /// <summary>Stand-in member (the camera's part): sets the status and tells every registered handler.</summary>
        public void SetStatus(Status newStatus)
        {
            Status previous = CurrentStatus;
            CurrentStatus = newStatus;
            foreach (var h in handlers.ToArray()) h.OnTrackableStateChanged(previous, newStatus);
        }
    }

    public abstract partial class DataSetTrackableBehaviour : TrackableBehaviour { }

    public abstract partial class ImageTargetAbstractBehaviour : DataSetTrackableBehaviour { }

    public abstract partial class CylinderTargetAbstractBehaviour : DataSetTrackableBehaviour { }

    public abstract partial class CloudRecoAbstractBehaviour : MonoBehaviour { }

    public abstract partial class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }

    public abstract partial class HideExcessAreaAbstractBehaviour : MonoBehaviour { }
}
