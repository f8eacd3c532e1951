/*
 * Moves and turns the camera away from the pose recorded by Init, one step each time the input
 * direction changes. Horizontal input pans x and yaws, vertical input pans y and pitches, and each
 * is clamped to ±MaxPositionDelta and ±MaxRotationDelta. Init must run first, or the offsets are
 * added to zero vectors.
 */
using UnityEngine;

public class StaticCameraScript : MonoBehaviour
{
	#region Public
    public Vector3 MaxPositionDelta;
    public Vector3 MaxRotationDelta;
    public float PositionSpeed;
    public float RotationSpeed;
    #endregion

	#region Private
    private Vector3 _initialRotation;
    private Vector3 _initialPosition;

    private Vector3 _currentAngle;
    private Vector3 _currentPosition;

    private Vector2 _prevDir;
    private bool _isMoving;

    private float _lerpTime = 1f;
    private float _lerp;
    private Vector3 _lerpAngle;
    private Vector3 _lerpPosition;
    #endregion

    private void Awake()
    {
    }

    public void Init()
    {
        _initialPosition = transform.localPosition;
        _initialRotation = transform.localEulerAngles;

        _currentAngle = Vector3.zero;
        _prevDir = Vector2.zero;
    }

    public void ChangeCameraView(Vector2 dir)
    {
        // A direction equal to the last one does nothing, so a held direction gives a single step.
        // Example: with PositionSpeed 0.5 and MaxPositionDelta.x 0.8, (1,0) moves x to 0.5, then
        // (0,0) adds nothing, then (1,0) again gives 1.0, clamped to 0.8.
        if (dir != _prevDir)
        {
            Vector3 previousPosition = transform.localPosition;

            _currentPosition.x += dir.x * PositionSpeed;
            _currentPosition.x = Mathf.Clamp(_currentPosition.x, -MaxPositionDelta.x, MaxPositionDelta.x);
            _currentPosition.y += dir.y * PositionSpeed;
            _currentPosition.y = Mathf.Clamp(_currentPosition.y, -MaxPositionDelta.y, MaxPositionDelta.y);

            transform.localPosition = _initialPosition + _currentPosition;

            // Vertical input is negated for pitch, because in Unity a positive x rotation tips the
            // view downward.
            _currentAngle.x += -dir.y * RotationSpeed;
            _currentAngle.x = Mathf.Clamp(_currentAngle.x, -MaxRotationDelta.x, MaxRotationDelta.x);
            _currentAngle.y += dir.x * RotationSpeed;
            _currentAngle.y = Mathf.Clamp(_currentAngle.y, -MaxRotationDelta.y, MaxRotationDelta.y);

            transform.localEulerAngles = _initialRotation + _currentAngle;

            _prevDir = dir;
        }
    }

    public void SetMovingState(bool state)
    {
        // When motion stops, the lerp progress is reset and the current angle and position are
        // copied as the lerp values.
        if (state == false)
        {
            _lerp = 0f;
            _lerpAngle = _currentAngle;
            _lerpPosition = _currentPosition;
        }

        _isMoving = state;
    }
}
