using UnityEngine;

namespace Vuforia
{
    /// <summary>
    ///   This MonoBehaviour implements the Cloud Reco Functionality
    /// </summary>
    public class CloudRecoBehaviour : CloudRecoAbstractBehaviour
    {
    }
}
