/*
 * Obstacle crystal that flies forward from its start point until it passes its distance and
 * bursts. In balloon form, switched by OnBalloonsActivated and OnBalloonsDeactivated, it becomes a
 * light unfrozen body pushed by force with a balloon-sized collider; otherwise it moves by direct
 * position steps. BlowUp and DestroySpaceObject both spawn an effect in Belka's parent space,
 * unregister the crystal from GameHandler and destroy it.
 */
using UnityEngine;

public class CrystalScript : SpaceObjectScript
{
    public GameObject Explosion;
    public ParticleSystem Parlyz;
    public Renderer CrystalRenderer;
    public Renderer BalloonRenderer;
    public bool IsBalloon;
    private bool _destroyFlag;

    public Vector3 CrystalColliderCenter;
    public Vector3 CrystalColliderSize;

    public Vector3 BalloonColliderCenter;
    public Vector3 BalloonColliderSize;

	void Start () {
        // Runs the base Start before giving the balloon a random color.
        base.Start();
	    BalloonRenderer.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
	}
	
	void Update () {
	    if (_isMoving)
	    {
	        if (Vector3.Distance(transform.position, _initialPosition) > _distance)
	        {
	            DestroySpaceObject();
	        }
            if (IsBalloon)
            {
                // A balloon crystal is pushed through physics each frame instead of moved
                // directly, so its speed builds up under the force.
                rigidbody.AddForce(transform.forward*_currentSpeed*4);
            }
            else
            {
                // Non-balloon crystals step _currentSpeed units per second along their forward
                // axis.
                transform.localPosition += transform.forward * _currentSpeed * Time.deltaTime;
            }
	    }
	}

    public void BlowUp()
    {
        GameObject explosion = Instantiate(Explosion, Vector3.zero, Quaternion.identity)as GameObject;
        explosion.transform.parent = GameHandler.Instance.Belka.transform.parent;
        // The explosion matches the crystal's spot only when the crystal also sits under Belka's
        // parent.
        explosion.transform.localPosition = transform.localPosition;
        GameHandler.Instance.DeleteCrystal(gameObject);
        
        Destroy(gameObject);
    }

    public override void DestroySpaceObject()
    {
        base.DestroySpaceObject();
        GameObject particles = Instantiate(GameHandler.Instance.DestroyParticles,Vector3.zero, Quaternion.identity) as GameObject;
        particles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        particles.transform.localPosition = transform.localPosition;
        particles.transform.up = transform.forward;
        GameHandler.Instance.DeleteCrystal(this.gameObject);
        Destroy(this.gameObject);
    }

    public override void OnBalloonsActivated()
    {
        IsBalloon = true;
        // Low mass and no constraints let the force in Update carry the crystal.
        rigidbody.mass = .1f;
        rigidbody.constraints = RigidbodyConstraints.None;
        GetComponent<BoxCollider>().size = BalloonColliderSize;
        GetComponent<BoxCollider>().center = BalloonColliderCenter;
    }

    public override void OnBalloonsDeactivated()
    {
        IsBalloon = false;
        // Restores mass 20 and freezes the body so only the scripted step moves it; the collider
        // returns to crystal size.
        rigidbody.mass = 20f;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        GetComponent<BoxCollider>().size = CrystalColliderSize;
        GetComponent<BoxCollider>().center = CrystalColliderCenter;
    }

    public void OnTouch()
    {
        Parlyz.Play();
    }

}
