/*
 * Pivot that snaps to a target's position every frame once Init is called; its first child sits
 * behind it by Distance.
 */
using UnityEngine;

public class CameraJointScript : MonoBehaviour
{
    [System.NonSerialized] public Transform ObjectToFollow;
    private bool _isFollowing;
    private float _distance;
    public float Distance
    {
        set
        {
            _distance = value;
            // Distance 5 puts the first child at local (0, 0, -5).
            transform.GetChild(0).localPosition = -Vector3.forward * _distance;
        }
    
    }

    public void Init(Transform target)
    {
        ObjectToFollow = target;
        _isFollowing = true;
    }

    void Update()
    {
        if (_isFollowing)
        {
            transform.position = ObjectToFollow.position;
        }
    }
}
