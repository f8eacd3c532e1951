/*
 * Forwards every trigger entry on this object to the assigned Callback.
 */
using UnityEngine;
using System;

public class ExternalColliderScript : MonoBehaviour
{
    public Action<Collider> Callback;

    void OnTriggerEnter (Collider col)
    {
        Callback (col);
    }
}
