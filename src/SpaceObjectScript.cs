/*
 * Base behaviour for space objects: it records the start position, spawns appear and disappear
 * particles under the parent of GameHandler's Belka, and keeps movement state that Move, Teleport,
 * Stop and the slow-motion handlers set. This class only writes that protected state; the virtual
 * hooks do nothing here and are left to derived classes.
 */
using UnityEngine;

public class SpaceObjectScript : MonoBehaviour {
    public static float MinSpeed = 0.3f;
    public static float MaxSpeed = 1f;

    public float CustomSpeed;
    public bool IsLevelObject = false;

    protected Vector3 _initialPosition;
    protected float _speed = 0;
    protected float _currentSpeed = 0;
    protected float _timer = 0;
    protected bool _isMoving = false;
    protected bool _isTeleporting = false;
    protected float _distance = 0;
    protected float _currentDistance = 0;

	// Use this for initialization
	protected void Start()
    {
        // World position, while LevelInit sets a local position.
        _initialPosition = transform.position;
	}

    public virtual void DestroySpaceObject()
    {
    }

    public void LevelInit(Vector3 position)
    {
        transform.localPosition = position;
        IsLevelObject = true;
    }

    public virtual void SetGravity()
    {

    }

    //Main particles
    public void Appear()
    {
        GameObject appearParticles = Instantiate(GameHandler.Instance.CreationParticles, Vector3.zero, Quaternion.identity) as GameObject;
        appearParticles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        appearParticles.transform.position = transform.position;
        // Appear particles point along the object's forward axis; Disappear uses its up axis.
        appearParticles.transform.up = transform.forward;
    }

    public void Disappear()
    {
        GameObject disappearParticles = Instantiate(GameHandler.Instance.DestroyParticles, Vector3.zero, Quaternion.identity) as GameObject;
        disappearParticles.transform.parent = GameHandler.Instance.Belka.transform.parent;
        disappearParticles.transform.position = transform.position;
        disappearParticles.transform.up = transform.up;
        // The particles are placed at the object's position first, then the object is destroyed.
        Destroy(this.gameObject);
    }
    
    public void Move(float distance, float speed)
    {
        // A positive speed is a factor of MaxSpeed, so 0.5 gives 0.5; zero or negative falls back
        // to MaxSpeed.
        if (speed > 0)
        {
            _speed = MaxSpeed * speed;
        }
        else
        {
            _speed = MaxSpeed;
        }
        _currentSpeed = _speed;
        _distance = distance;
        _isMoving = true;
    }

    public void Move(float distance)
    {
        // Uses the object's own CustomSpeed.
        _speed = CustomSpeed;
        _currentSpeed = CustomSpeed;
        _distance = distance;
        _isMoving = true;
    }

    public void Teleport(float time)
    {
        _timer = time;
        _isTeleporting = true;
    }

    public void Stop()
    {
        _isMoving = false;
    }

    public void OnSlowMoActivated()
    {
        if (_isMoving)
        {
            // Each call divides again, so two calls give a sixth of a sixth.
            _currentSpeed = _currentSpeed / 6;
        }
    }

    public void OnSlowMoDeactivated()
    {
        if (_isMoving)
        {
            // Restores the base speed set by Move, undoing any number of divisions.
            _currentSpeed = _speed;
        }
    }

    public virtual void OnBalloonsActivated()
    {
    }

    public virtual void OnBalloonsDeactivated()
    {
    }
}
