/*
 * Moves a bomb away from its start point, removes it with a particle burst once it passes its
 * travel distance, and blows it up when the player collides with it or clicks it. It relies on
 * SpaceObjectScript's _isMoving, _initialPosition, _distance, _currentSpeed and IsLevelObject.
 * Both removal paths report to GameHandler.DeleteBomb. Balloon mode switches from direct
 * translation to physics by changing mass and constraints.
 */
using UnityEngine;

public class BombScript : SpaceObjectScript {

    public GameObject Explosion;
    public Renderer BombRenderer;
    public Renderer BalloonRenderer;
    public bool IsBalloon;

    private bool _destroyFlag;
    private float _destroyTimer = 1f;

    void Start()
    {
        // base.Start runs first. Then each balloon gets a random colour with every RGB channel
        // between 0 and 1.
        base.Start();
        BalloonRenderer.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
    }

    void Update()
    {
        if (_isMoving)
        {
            if (Vector3.Distance(transform.position, _initialPosition) > _distance)
                DestroySpaceObject();

            // Balloons are pushed by a force of four times the speed each frame, so physics can
            // deflect them. Normal bombs slide along forward at _currentSpeed units per second.
            if (IsBalloon)
                rigidbody.AddForce(transform.forward * _currentSpeed * 4f);
            else
                transform.localPosition += transform.forward * _currentSpeed * Time.deltaTime;
        }
    }

    public void BlowUp(bool self)
    {
        GameObject explosion = Instantiate(Explosion, Vector3.zero, Quaternion.identity) as GameObject;
        explosion.transform.parent = GameHandler.Instance.Belka.transform.parent;
        // self is true for a click, which puts the blast at the bomb. A collision passes false,
        // which puts it at the player's camera joint.
        if (self)
            explosion.transform.position = transform.position;
        else
            explosion.transform.position = GameHandler.Instance.Belka.CameraJoint.transform.position;
        GameHandler.Instance.DeleteBomb(gameObject);
        AudioManager.instance.PlaySFX(SFXClips.BombExplosion);
        Destroy(gameObject);
    }

    public override void DestroySpaceObject()
    {
        base.DestroySpaceObject();
        GameObject particles = Instantiate(GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
        particles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        particles.transform.localPosition = transform.localPosition;
        particles.transform.up = transform.forward;
        GameHandler.Instance.DeleteBomb(gameObject);
        Destroy(gameObject);
    }

    public override void OnBalloonsActivated()
    {
        IsBalloon = true;
        // A light mass and no constraints let collisions push balloons around. Deactivating
        // restores mass 20 and freezes every axis.
        rigidbody.mass = 0.1f;
        rigidbody.constraints = RigidbodyConstraints.None;
    }

    public override void OnBalloonsDeactivated()
    {
        IsBalloon = false;
        rigidbody.mass = 20f;
        rigidbody.constraints = RigidbodyConstraints.FreezePositionX |
            RigidbodyConstraints.FreezePositionY |
            RigidbodyConstraints.FreezePositionZ |
            RigidbodyConstraints.FreezeRotationX |
            RigidbodyConstraints.FreezeRotationY |
            RigidbodyConstraints.FreezeRotationZ;
    }

    public void OnClick()
    {
        Debug.Log("TOUCH");
        // Clicks only count while a game is running, and never on level objects.
        if (GameHandler.Instance.GameStarted && !IsLevelObject)
        {
            BlowUp(true);
            GameHandler.Instance.OnBombTerminated();
        }
    }
}
