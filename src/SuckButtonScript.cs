/*
 * Holds a pressed flag beside empty FixedUpdate and OnPress handlers.
 */
using UnityEngine;

public class SuckButtonScript : MonoBehaviour
{
    private bool _isPressed;

    void FixedUpdate()
    {
    }

    void OnPress(bool isDown)
    {
    }
}
