/*
 * Turns a press and drag on this widget into camera drag deltas sent to GameHandler. On press it
 * also raycasts into the scene and clicks any bomb or rocket under the finger. The touch id
 * captured on press is followed each frame until release, which stops sliding and resets the
 * previous position.
 */
using UnityEngine;

public class CameraSliderScript : MonoBehaviour {
	
	private bool _isSliding;
	
	private Vector2 _previousPosition;
	
	private int _touchID;
	private int _previousTouchID;
	
	private LayerMask _hitMask;
	
	private void Awake()
	{
		// Only the Bomb layer's bit is set, so the raycast ignores all other layers.
		_hitMask = 1 << LayerMask.NameToLayer("Bomb");
	}
	
	private void Update()
	{
		if(_isSliding)
		{
			Vector2 dir = UICamera.GetTouch(_touchID).pos - _previousPosition;
			// After a release _previousPosition is zero, so the first delta equals the touch
			// position itself, e.g. (200,300) - (0,0); this check skips that jump.
			if(dir != UICamera.GetTouch(_touchID).pos)
			{
				GameHandler.Instance.OnCameraSliderDragged(dir);
			}
			
			_previousPosition = UICamera.GetTouch(_touchID).pos;
		}
	}
	
	private void OnPress(bool isDown)
	{
		if(isDown)
		{
			_touchID = UICamera.currentTouchID;
			_isSliding = true;
			
			if(Camera.main != null)
			{
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(UICamera.GetTouch(_touchID).pos);
				Physics.Raycast(ray, out hit, float.PositiveInfinity, _hitMask);
				// The raycast's return value is ignored; when nothing is hit, hit keeps a null
				// collider.
				if(hit.collider != null)
				{
					if(hit.collider.CompareTag("Bomb"))
					{
						hit.collider.GetComponent<BombScript>().OnClick();
					}
					else if(hit.collider.CompareTag("Rocket"))
					{
						hit.collider.GetComponent<RocketScript>().OnClick();
					}
				}
			}
		}
		else
		{
			_isSliding = false;
			_previousPosition = Vector2.zero;
			_previousTouchID = _touchID;
		}
	}
	
	public void ResetDrag()
	{
		// Ends the drag as if the finger had been lifted.
		OnPress(false);	
	}
}
