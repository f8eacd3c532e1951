/*
 * Portal space object that reacts when a collider tagged Belka enters its external trigger. It
 * notifies GameHandler, replaces the main effect with enter and after effects, and outside AR mode
 * hides the game's camera joint and swings its own joint in yaw from -135 to -90 degrees over
 * about three seconds. The _portalIsActivated flag blocks repeated triggers until that swing ends;
 * only MoveCamera clears it, so in AR mode it stays set.
 */
using UnityEngine;
using System.Collections;

public class PortalScript : SpaceObjectScript 
{
	public float ScaleSpeed, RotationSpeed;
	public ExternalColliderScript MainCollider;
	public GameObject EnterEffect, MainEffect, AfterEffect;
	public Transform CameraJoint;

	private Vector3 _camFrom = new Vector3(0, -135,0);
	private Vector3 _camTo = new Vector3(0, -90,0);
	
	private Vector3 _initialScale;
	private bool _growFlag;
	private float _camTimer;
	private bool _portalIsActivated;

	void Awake()
	{
		// Detached again in OnDestroy, so the collider stops calling into a destroyed portal.
		MainCollider.Callback += OnColliderTriggered;
	}

	public void Appear()
	{
		// Hides the portal's own camera joint; ActivateEnterEffect turns it back on when the
		// portal is entered.
		CameraJoint.gameObject.SetActive(false);
	}

	void Update () 
	{
	}
	
	protected void OnColliderTriggered(Collider col)
	{
		// Both checks are needed: other tags are ignored, and a second entry during the camera
		// swing does nothing.
		if(col.CompareTag("Belka") && !_portalIsActivated)
		{
			Debug.Log ("PORTAL ENTERED: " + name);
			GameHandler.Instance.OnEnteredPortal(gameObject);

			ActivateEnterEffect();
		}
	}

	private void Grow()
	{
		transform.localScale += Vector3.one * ScaleSpeed * Time.deltaTime;

		if(transform.localScale.x >= _initialScale.x)
		{
			_growFlag = false;
			transform.localScale = _initialScale;
		}
	}

	private void ActivateEnterEffect()
	{
		_portalIsActivated = true;

		// The main effect is switched off and the two new effects are parented here but placed at
		// the collider's world position; the after effect is also reset to world-aligned rotation.
		MainEffect.SetActive(false);

		GameObject go = Instantiate(EnterEffect) as GameObject;
		go.transform.parent = transform;
		go.transform.position = MainCollider.transform.position;

		go = Instantiate(AfterEffect) as GameObject;
		go.transform.parent = transform;
		go.transform.position = MainCollider.transform.position;
		go.transform.eulerAngles = Vector3.zero;

		if(!GameHandler.Instance.IsAR)
		{
			CameraJoint.gameObject.SetActive(true);
			CameraJoint.localEulerAngles = _camFrom;
			GameHandler.Instance.CameraJoint.gameObject.SetActive(false);
			
			_camTimer = 0;
			StartCoroutine(MoveCamera());
		}
	}

	IEnumerator MoveCamera()
	{
		_camTimer = 0;
		// Adding deltaTime/3 per frame makes the lerp last about 3 s; at 1.5 s the timer is 0.5
		// and the yaw is -112.5.
		while(_camTimer<1)
		{
			CameraJoint.localEulerAngles = Vector3.Lerp (_camFrom, _camTo, _camTimer);
			_camTimer += Time.deltaTime/3;
			yield return null;
		}

		// After the loop the angle is snapped to the end value, because the last lerp step stops
		// short of 1.
		_portalIsActivated = false;
		CameraJoint.localEulerAngles = _camTo;
		CameraJoint.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		MainCollider.Callback -= OnColliderTriggered;
	}
}
