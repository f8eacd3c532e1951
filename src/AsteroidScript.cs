/*
 * Moves one asteroid along its forward axis until it is farther than _distance from
 * _initialPosition, then removes it with debris particles. It can switch to a balloon pushed by
 * physics forces and back again. It also carries a gravity field whose pull is set to full or to
 * zero. Each removal path tells GameHandler to drop the object before destroying it.
 */
using UnityEngine;

public class AsteroidScript : SpaceObjectScript {

	public GameObject Explosion;
	public Renderer AsteroidRenderer;
	public Renderer BalloonRenderer;
	
	public bool IsBalloon = false;
	public bool IsHit = false;

	private bool _destroyFlag = false;
	
	//ASTEROID AND BALLOON COLLIDER SIZES
	public Vector3 AsteroidColliderCenter;
	public Vector3 AsteroidColliderSize;
	public Vector3 BalloonColliderCenter;
	public Vector3 BalloonColliderSize;
	
	//GRAVITY
	private static Color NormalGravityColor = new Color32(0, 97, 255, 128);
	private static Color LowGravityColor = new Color32(255, 0, 0, 128);
	public GameObject GravityCollider;
	public ParticleSystem GravityPulse;
	
	void Start () 
    {
        base.Start();

        //ASTEROID ROTATION
        AsteroidRenderer.transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));

        //BALLON COLOR
        BalloonRenderer.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f , 1f), Random.Range(0f, 1f));
	}
	
	void Update ()
    {
        // Balloons get a force on every frame, scaled by 4. Asteroids are translated directly at
        // _currentSpeed units per second, so speed 2 over 0.5 s moves 2 × 0.5 = 1 unit.
        if (_isMoving)
        {
            if (Vector3.Distance(transform.position, _initialPosition) > _distance)
            {
                DestroySpaceObject();
            }

            if (IsBalloon)
            {
                rigidbody.AddForce(transform.forward * _currentSpeed * 4);
            }
            else
            {
                transform.localPosition += transform.forward * _currentSpeed * Time.deltaTime;
            } 
        }
	}

    public override void SetGravity()
    {
        GravityCollider.GetComponent<GravityScript>().CurrentPullSpeed = GravityScript.PullSpeed;
        GravityPulse.gameObject.SetActive(true);
        GravityCollider.SetActive(true);
    }
	
	//BOOM
	public void BlowUp()
	{		
		GameObject explosion = Instantiate(Explosion, Vector3.zero, Quaternion.identity) as GameObject;
		// The effect is placed under Belka's parent at this object's local position.
		explosion.transform.parent = GameHandler.Instance.Belka.transform.parent;
		explosion.transform.localPosition = transform.localPosition;

        GameHandler.Instance.DeleteAsteroid(gameObject);

        Destroy(gameObject);
	}
	
	public override void DestroySpaceObject()
	{
        base.DestroySpaceObject();

        GameObject particle = Instantiate(GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
        particle.transform.parent = GameHandler.Instance.Belka.transform.parent;
        particle.transform.localPosition = transform.localPosition;
        // Debris particles point along the direction of travel.
        particle.transform.up = transform.forward;

        GameHandler.Instance.DeleteAsteroid(gameObject);

        Destroy(gameObject);      
	}
	
	public override void OnBalloonsActivated()
	{
		IsBalloon = true;
		
		// Low mass and no constraints let the AddForce in Update move the balloon, and the
		// collider takes the balloon shape.
		rigidbody.mass = 0.1f;
		rigidbody.constraints = RigidbodyConstraints.None;
		
		GetComponent<BoxCollider>().size = BalloonColliderSize;
		GetComponent<BoxCollider>().center = BalloonColliderCenter;
	}
	
	public override void OnBalloonsDeactivated()
	{
		IsBalloon = false;
		
		rigidbody.mass = 20;
		// FreezeAll stops physics from moving the asteroid, leaving its motion to the translation
		// in Update.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		
		GetComponent<BoxCollider>().size = AsteroidColliderSize;
		GetComponent<BoxCollider>().center = AsteroidColliderCenter;
	}
	
	public void OnGravityLowActivated()
	{
		GravityPulse.startColor = LowGravityColor;
		// A pull speed of zero turns the field's pull off while the pulse stays, only recoloured.
		// OnGravityLowDeactivated restores GravityScript.PullSpeed.
		GravityCollider.GetComponent<GravityScript>().CurrentPullSpeed = 0;
	}
	
	public void OnGravityLowDeactivated()
	{
		GravityPulse.startColor = NormalGravityColor;
		GravityCollider.GetComponent<GravityScript>().CurrentPullSpeed = GravityScript.PullSpeed;
	}
}
