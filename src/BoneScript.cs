/*
 * Collectible bone that either flies forward until it passes a set distance from its start and
 * bursts, or stays put and reacts to the magnet and anti-magnet bonuses, checked in that order
 * each frame. Touching Belka reports the catch to GameHandler, spawns a catch effect and removes
 * the bone; the score multiplier bonus recolors and enlarges it.
 */
using UnityEngine;

public class BoneScript : SpaceObjectScript
{
    public BatteryType Type;
    public GameObject Shining;
    public Color SpecialShiningColor;
    public Renderer BoneRenderer;
    public Renderer BalloonRenderer;
    public bool IsBalloon;
    public Vector3 BoneColliderCenter;
    public Vector3 BoneColliderSize;
    public Vector3 BalloonColliderCenter;
    public Vector3 BalloonColliderSize;
    private bool _isCaught;
    private bool _isOnMagnet;
    private bool _isOnAntiMagnet;

    private Color _defaultShiningColor;
    private Vector3 _defaultScale;
    /// <summary>
    /// Units per second toward Belka under the magnet; OnMagnetSwitchedState multiplies it on every
    /// switch-on.
    /// </summary>
    private float _magnetSpeed = 100f;
    private float _antiMagnetSpeed = 10f;
    protected void Start()
    {
        _defaultScale = transform.localScale;
        _defaultShiningColor = Shining.particleSystem.startColor;
        BalloonRenderer.material.color = new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
        // Frozen so the bone moves only by the scripted steps in Update until the anti-magnet
        // unfreezes it.
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }

    public void Init()
    {
        
    }

    protected void Update()
    {
        if (_isMoving)
        {
            if (Vector3.Distance(transform.position, _initialPosition) > _distance)
            {
                DestroySpaceObject();
            }
            transform.localPosition += transform.forward * _currentSpeed * Time.deltaTime;
        }
        else if (_isOnMagnet)
        {
            // Moves straight at Belka's main collider by setting the position directly, so the
            // frozen body does not matter.
            transform.position += (GameHandler.Instance.Belka.MainCollider.transform.position - transform.position).normalized * _magnetSpeed * Time.deltaTime;
        }
        else if (_isOnAntiMagnet)
        {
            // Pushes away from Belka through physics; the force adds up into velocity, so the bone
            // keeps speeding up.
            rigidbody.AddForce((transform.position - GameHandler.Instance.Belka.transform.position).normalized * _antiMagnetSpeed);
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.collider.CompareTag("Belka") && !IsBalloon)
        {
            GameHandler.Instance.CatchBone(gameObject, Type, _isMoving);
            GameObject effect = Instantiate(GameHandler.Instance.CaughtBoneEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            effect.transform.parent = GameHandler.Instance.Belka.transform.parent;
            // Copying localPosition under Belka's parent places the effect at the bone only when
            // the bone has that same parent.
            effect.transform.localPosition = transform.localPosition;
            effect.transform.up = -GameHandler.Instance.Belka.transform.forward;
            Destroy(gameObject);
            
        }
    }

    public void Move(float distance, float speed)
    {
        base.Move(distance, speed);
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }

    public override void DestroySpaceObject()
    {
        base.DestroySpaceObject();
        GameObject particles = Instantiate(GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
        particles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        particles.transform.localPosition = transform.localPosition;
        particles.transform.up = transform.forward;
        GameHandler.Instance.DeleteBone(gameObject);
        Destroy(this.gameObject);
    }

    public void OnMagnetSwitchedState(bool state, int power)
    {
        if (state)
        {
            // Multiplied, not set, so switch-ons compound: at power 2 the default 100 becomes 120,
            // then 144; power 1 lowers it to 60.
            _magnetSpeed *= power * 0.6f;
            _isOnMagnet = true;
            _isOnAntiMagnet = false;
        }
        else
        {
            _isOnMagnet = false;
        }
    }

    public void OnAntiMagnetSwitchedState(bool state)
    {
        if (state)
        {
            _isOnAntiMagnet = true;
            _isOnMagnet = false;
            rigidbody.constraints = RigidbodyConstraints.None;
        }
        else
        {
            _isOnAntiMagnet = false;
            // Velocity is cleared and the body refrozen so the bone stops where it is.
            rigidbody.velocity = Vector3.zero;
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
        }
    }

    public override void OnBalloonsActivated()
    {
    }

    public override void OnBalloonsDeactivated()
    {
    }

    public void OnScoreMultiplierActivated(int power)
    {
        Shining.particleSystem.startColor = SpecialShiningColor;
        // Power 4 gives three times the default size, power 2 one and a half times.
        transform.localScale = _defaultScale * 3f * (power / 4f);
    }

    public void OnScoreMultiplierDeactivated()
    {
        Shining.particleSystem.startColor = _defaultShiningColor;
        transform.localScale = _defaultScale;
    }
}
