/*
 * Homing rocket space object that can switch into a physics-driven balloon. While _isMoving, a
 * 7-second lifetime runs down to DestroySpaceObject; a rocket turns toward the Belka and moves
 * along its forward axis, while a balloon is pushed toward the Belka by a force.
 * OnBalloonsActivated and OnBalloonsDeactivated swap the mass, constraints and box collider
 * between the two modes. BlowUp and DestroySpaceObject both spawn an effect under the Belka's
 * parent, remove the rocket from GameHandler and destroy it.
 */
using UnityEngine;

public class RocketScript : SpaceObjectScript 
{
	public GameObject Explosion, Fire;
	public Renderer RocketRenderer, BalloonRenderer;
	public bool IsBalloon;

	/// <summary>
	/// Collider shapes per mode: the rocket box is 50×50×150 shifted 50 forward, the balloon a
	/// 100-unit cube centred on the object.
	/// </summary>
	private static Vector3 _rocketColliderCenter = new Vector3(0, 0, 50);
	private static Vector3 _rocketColliderSize = new Vector3(50, 50, 150);

	private static Vector3 _balloonColliderCenter = new Vector3(0, 0, 0);
	private static Vector3 _balloonColliderSize = new Vector3(100, 100, 100);

	private float _rocketTimer;
	private float _rocketTime = 7;

	void Start()
	{
		// Runs the base Start before setting the lifetime and giving the balloon a random colour
		// with each RGB channel in 0–1.
		base.Start();

		_rocketTimer = _rocketTime;

		BalloonRenderer.material.color = new Color(Random.Range(0, 1f), Random.Range(0, 1f), Random.Range(0, 1f));
	}

	void Update()
	{
		if(_isMoving)
		{
			_rocketTimer -= Time.deltaTime;
			
			if(_rocketTimer <= 0)
			{
				// Destroy takes effect at the end of the frame, so the movement code below still
				// runs once after this call.
				DestroySpaceObject();
			}
			
			if(IsBalloon)
			{
				// The force scales with _currentSpeed * 4 and is added every frame, so the
				// balloon's speed depends on frame rate and its small mass.
				rigidbody.AddForce((GameHandler.Instance.Belka.transform.position - transform.position).normalized * _currentSpeed * 4);
			}
			else
			{
				// Moves the forward axis 2% of the way toward the Belka each frame, so the turn is
				// gradual and depends on frame rate.
				transform.forward = Vector3.Lerp(transform.forward, (GameHandler.Instance.Belka.transform.position - transform.position).normalized, 0.02f);
				
				transform.localPosition += transform.forward * _currentSpeed * Time.deltaTime;
				// Grows by _currentSpeed * 4 each frame, independent of deltaTime; e.g. speed 10
				// adds 40 per frame.
				_currentDistance += _currentSpeed * 4;
			}
		}

		
	}

	public void BlowUp()
	{
		GameObject go = Instantiate (Explosion, Vector3.zero, Quaternion.identity) as GameObject;
		// The effect takes the rocket's local position under the Belka's parent, so it appears at
		// the rocket's spot when both share that parent.
		go.transform.parent = GameHandler.Instance.Belka.transform.parent;
		go.transform.localPosition = transform.localPosition;

		GameHandler.Instance.DeleteRocket(gameObject);

		Destroy (gameObject);
	}

	public override void DestroySpaceObject()
	{
		base.DestroySpaceObject();

		GameObject go = Instantiate (GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
		go.transform.parent = GameHandler.Instance.Belka.transform.parent;
		go.transform.localPosition = transform.localPosition;
		// Points the debris particles' up axis along the rocket's flight direction.
		go.transform.up = transform.forward;

		GameHandler.Instance.DeleteRocket(gameObject);
		
		Destroy (gameObject);
	}

	public override void OnBalloonsActivated()
	{
		IsBalloon = true;
		
		// Balloon mode uses mass 0.1 and no constraints so forces can move and rotate it; rocket
		// mode restores mass 20 and freezes rotation and position.
		rigidbody.mass = 0.1f;
		rigidbody.constraints = RigidbodyConstraints.None;
		GetComponent<BoxCollider>().size = _balloonColliderSize;
		GetComponent<BoxCollider>().center = _balloonColliderCenter;
	}

	public override void OnBalloonsDeactivated()
	{
		IsBalloon = false;
		
		rigidbody.mass = 20f;
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePosition;
		GetComponent<BoxCollider>().size = _rocketColliderSize;
		GetComponent<BoxCollider>().center = _rocketColliderCenter;
	}

   public void OnClick()
   {
   }
}
