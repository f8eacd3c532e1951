/*
 * Drives the player character's rigidbody flight, camera turning, paralysis effects and collision
 * reactions. The input methods Move, Lift, FullMove, MoveByButtons and Turn turn joystick or
 * button directions into camera-relative accelerations on the body, or into angular velocity on
 * CameraJoint. Each input method is gated by the shared IsParalyzed, _isPostParalyzed and _isHurt
 * flags. OnCollisionEnter sets those flags when hazards are touched, coroutines clear the hurt and
 * hit flags after a delay, and Update runs the paralysis timeline and damps the joint's spin.
 * Paralysis timing and collisions only start once SetFlying's one-second delay has passed or
 * SetSoaring has set _isSoaring.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// The values double as indexes into _parlyzTime and match the integers picked in Update, so
/// SLOWDOWN, TURN and JERK must stay 0, 1 and 2.
/// </summary>
public enum ParlyzConditions { SLOWDOWN = 0, TURN, JERK };

public class BelkaController : MonoBehaviour {

    public Transform Rig;
    public ShieldSphereScript Shield;
    public ParticleSystem Parlyz;
    public CapsuleCollider MainCollider;
    public Transform LeftEmitter, RightEmitter;
    public float Speed, TurnSpeed;
    /// <summary>
    /// These are the speeds the force and turn methods actually use. Awake copies Speed and
    /// TurnSpeed into them, and a SLOWDOWN aftereffect cuts them to 20%.
    /// </summary>
    public float CurrentSpeed, CurrentTurnSpeed;
    /// <summary>
    /// This copy of CameraJoint's angular velocity is refreshed only while Update is damping a
    /// nonzero spin.
    /// </summary>
    public Vector3 CurrentAngularVelocity;
    public Renderer MainRenderer;
    public GameObject BorderEffect;
    public GameObject TeleportEffect;
    public bool IsMoving { get; set; }
    public bool ShieldIsOn;
    public Color BoosterColor;
    public Color SlowerColor;
    /// <summary>
    /// In AR this is set in the inspector. Otherwise Awake replaces it with the main camera's
    /// parent, whose rigidbody receives all turning.
    /// </summary>
    public Transform CameraJoint;

    private Animator _anim;

    private bool _startFlyingFlag;
    /// <summary>
    /// True during the first stage of a crystal touch, when all linear input is ignored. When it
    /// ends, _isPostParalyzed takes over for the random aftereffect stage.
    /// </summary>
    private bool IsParalyzed;
    private bool _isPostParalyzed;
    private float _distanceToBone;
    private Vector3 _moveForceDir;
    private Vector3 _liftForceDir;
    private Vector3 _fullMoveForceDir;
    private Vector3 _turnForceDir;
    private Vector2 _prevMoveDir;
    private Vector2 _prevLiftDir;
    private Vector3 _prevFullMoveDir;
    private Vector3 _prevTurnDir;
    /// <summary>
    /// Holds the current sector of FullMove input (and _curTurnDir that of Turn input): 0 before
    /// any input, then 1 up, 2 left, 3 down, 4 right.
    /// </summary>
    private int _curMoveDir;
    private int _curTurnDir;
    /// <summary>
    /// These are unit vectors at 45°, 135°, 225° and 315°. Consecutive pairs form the four edges of
    /// a square that splits input into sectors.
    /// </summary>
    private Vector2 _fstDiag;
    private Vector2 _sndDiag;
    private Vector2 _trdDiag;
    private Vector2 _fthDiag;
    /// <summary>
    /// This is the aftereffect chosen when stage one ends. Turn and StopParlyz read it as well as
    /// Update.
    /// </summary>
    private ParlyzConditions ParlyzState;

    /// <summary>
    /// Every input direction is multiplied by this value, which is either 1 or -1.
    /// OnInverseHandlingOn and OnInverseHandlingOff toggle it.
    /// </summary>
    private int _inverse = 1;
    /// <summary>
    /// Set when flight controls are enabled and cleared by SetIdle. The paralysis timeline and all
    /// collision reactions run only while it is true.
    /// </summary>
    private bool _isSoaring;
    /// <summary>
    /// Angular velocity loses this many radians per second each second. For example, a spin of 4
    /// rad/s stops after 0.4 s.
    /// </summary>
    private float _tensionSpeed = 10f;
    /// <summary>
    /// _isHurt blocks movement input after a bomb or rocket. _isHit only guards against repeated
    /// asteroid hits. Each clears after 3.2 s.
    /// </summary>
    private bool _isHurt;
    private bool _isHit;
    static int _hurtState;
    private AnimatorStateInfo _currentStateInfo;

    private GameObject _effect;
    private float _parlyzTimer;
    /// <summary>
    /// Lets the jetpack sound play only on the first movement input after Awake or SetIdle.
    /// </summary>
    private bool _jetPackSoundFlag = true;

    private float _jerkTimer;
    private Vector3 _turnDirection;
    /// <summary>
    /// Aftereffect durations in seconds, indexed by ParlyzConditions.
    /// </summary>
    private float[] _parlyzTime = {5f, 5f, 5f};
    /// <summary>
    /// Set once in Awake to 1.2 times the starting turn speed and used for the TURN aftereffect's
    /// forced spin.
    /// </summary>
    private float _parlyzTurnSpeed;

    /// <summary>
    /// The rig's local scale and position captured in Awake, which SetInactive restores.
    /// </summary>
    private Vector3 _initialScale;
    private Vector3 _initialPosition;

    /// <summary>
    /// Includes inactive children, so FailTurnOn and FailTurnOff also reach renderers that start
    /// hidden.
    /// </summary>
    private Renderer[] _renderers;

    public BelkaController()
    {
        _fstDiag = (new Vector2(1, 1)).normalized;
        _sndDiag = (new Vector2(-1, 1)).normalized;
        _trdDiag = (new Vector2(-1, -1)).normalized;
        _fthDiag = (new Vector2(1, -1)).normalized;
    }

	void Awake () {
        // Expects an Animator on the same object; every animation call below goes through it.
        _anim = GetComponent<Animator>();
        _anim.fireEvents = true;

        _renderers = transform.GetComponentsInChildren<Renderer>(true);

        // These must be captured before any animation moves the rig, so that SetInactive can put
        // it back.
        _initialScale = Rig.localScale;
        _initialPosition = Rig.localPosition;

        _hurtState = Animator.StringToHash("ImpactReact");
        Debug.Log(_hurtState);

        Shield.Init();

        CurrentSpeed = Speed;
        CurrentTurnSpeed = TurnSpeed;

        // Outside AR the camera's parent becomes the turning joint, so its rigidbody is used by
        // Turn, Update and the TURN effect.
        if (!GameHandler.Instance.IsAR) {
            CameraJoint = Camera.main.transform.parent;
        }

        // Fixed at Awake time, so later TurnSpeed changes do not alter the TURN spin rate.
        _parlyzTurnSpeed = CurrentTurnSpeed * 1.2f;
    }

    private void SetMoveActive()
    {
        // Clears any rotation left on the rig by the start animation before control is handed
        // over.
        Rig.localEulerAngles = Vector3.zero;

        GameHandler.Instance.SetMoveButtonActive(true);
        _isSoaring = true;
    }

    public void SetFlying(bool state) {
        // Integer Random.Range excludes the upper bound, so the animator receives 0, 1 or 2.
        _anim.SetInteger("RandomStart", UnityEngine.Random.Range(0, 3));
        _anim.SetTrigger("Start");

        // Controls are enabled one second later, after the start animation. Unity stops the
        // coroutine if the object is deactivated first.
        StartCoroutine(WaitForCallback(1f, SetMoveActive));
    }

    public void SetSoaring()
    {
        // Skips the start animation and enables control immediately.
        _anim.Play("FlyIdle");
        SetMoveActive();
    }

    public void Update()
    {
        if (_isSoaring)
        {
            // Stage one counts down the 3 s set by the crystal collision, then switches to a
            // random aftereffect.
            if (IsParalyzed)
            {
                _parlyzTimer -= Time.deltaTime;
                if (_parlyzTimer <= 0)
                {
                    IsParalyzed = false;
                    Parlyz.Stop();

                    string parlyzIcon = string.Empty;
                    int[] indexes;
                    // In AR the TURN effect (index 1) is never picked, only SLOWDOWN or JERK.
                    // Otherwise each of the three is equally likely.
                    if (GameHandler.Instance.IsAR)
                        indexes = new int[] { 0, 2 };
                    else
                        indexes = new int[] { 0, 1, 2 };
                    ParlyzState = (ParlyzConditions)indexes[UnityEngine.Random.Range(0, indexes.Length)];
                    Debug.Log(ParlyzState);
                    // Zeroing this makes the first JERK frame stop the body immediately.
                    _jerkTimer = 0f;
                    // The same timer now counts the aftereffect's 5 s instead of the 3 s stage.
                    _parlyzTimer = _parlyzTime[(int)ParlyzState];
                    if (ParlyzState == ParlyzConditions.TURN)
                    {
                        parlyzIcon = "pTurnIcon";
                        // Picks a random spin axis in CameraJoint space. Each component lies
                        // between -20 and 20 and is scaled by the camera and inverse multipliers.
                        // It is applied every frame in stage two.
                        _turnDirection =
                            CameraJoint.TransformDirection(new Vector3(LogHandler.instance.InversedCameraIsOn * _inverse * 20f * UnityEngine.Random.Range(-1f, 1f), 
                            LogHandler.instance.InversedCameraIsOn * _inverse * 20f * UnityEngine.Random.Range(-1f, 1f), 0));
                    }
                    else if (ParlyzState == ParlyzConditions.SLOWDOWN)
                    {
                        parlyzIcon = "pSlowIcon";
                        CurrentSpeed = Speed * 0.2f;
                        CurrentTurnSpeed = TurnSpeed * 0.2f;
                    }
                    else if (ParlyzState == ParlyzConditions.JERK)
                    {
                        parlyzIcon = "pJerkIcon";
                    }
                    // Sends the chosen icon name and the full duration to GameHandler.
                    GameHandler.Instance.ActivateParlyz(parlyzIcon, _parlyzTime[(int)ParlyzState]);
                    _isPostParalyzed = true;
                }
            }
            else if (_isPostParalyzed) // performing negative impact
            {
                // Stage two applies the chosen aftereffect until the shared timer runs out.
                _parlyzTimer -= Time.deltaTime;
                switch (ParlyzState)
                {
                    case ParlyzConditions.JERK:
                        // JERK zeroes velocity at random gaps of 0.1 to 1 s. For example, a roll
                        // of 0.4 lets the body drift for 0.4 s before the next stop.
                        _jerkTimer -= Time.deltaTime;
                        if (_jerkTimer <= 0)
                        {
                            if (!rigidbody.isKinematic)
                                rigidbody.velocity = Vector3.zero;
                            _jerkTimer = UnityEngine.Random.Range(0.1f, 1f);
                        }
                        break;
                    case ParlyzConditions.TURN:
                        // The angular velocity is overwritten every frame, so player turning
                        // cannot counter it; Turn also refuses input while TURN runs.
                        CameraJoint.rigidbody.angularVelocity = _turnDirection * _parlyzTurnSpeed;
                        break;
                }
                if (_parlyzTimer <= 0)
                {
                    // Only SLOWDOWN changed the speeds, so only it needs restoring. The TURN spin
                    // simply decays through the damping below.
                    if (ParlyzState == ParlyzConditions.SLOWDOWN)
                    {
                        CurrentSpeed = Speed;
                        CurrentTurnSpeed = TurnSpeed;
                    }
                    _isPostParalyzed = false;
                }
            }
        }

        // The damping runs whether or not the character is soaring, so any joint spin always winds
        // down.
        if (CameraJoint != null)
        {
            if (!CameraJoint.rigidbody.angularVelocity.Equals(Vector3.zero))
            {
                // Pulls angular velocity toward zero by _tensionSpeed per second. In TURN this
                // runs after the forced value is set, so the effective spin is slightly below it.
                CameraJoint.rigidbody.angularVelocity =
                    Vector3.MoveTowards(
                        CameraJoint.rigidbody.angularVelocity,
                        Vector3.zero,
                        _tensionSpeed * Time.deltaTime);
                CurrentAngularVelocity = CameraJoint.rigidbody.angularVelocity;
            }
        }
    }

    public void Move(Vector2 dir)
    {
        // Linear input is ignored during stage one and while hurt, but not during the aftereffect
        // stage.
        if (!IsParalyzed && !_isHurt)
        {
            dir.Normalize();
            // If the vertical input changes by more than 0.1 from the last call, the body stops
            // before the new force is applied, so reversing is immediate instead of braking
            // against momentum. For example, going from (0,1) to (0,-1) gives a difference of 2,
            // and velocity is zeroed.
            if (Math.Abs(dir.y - _prevMoveDir.y) > 0.1f)
                rigidbody.velocity = Vector3.zero;
            // Input x and y map to the camera's right and up axes, so this moves in the screen
            // plane.
            _moveForceDir = Camera.main.transform.TransformDirection(new Vector3(_inverse * dir.x, _inverse * dir.y, 0));
            rigidbody.AddForce(_moveForceDir * CurrentSpeed, ForceMode.Acceleration);
            if (!_moveForceDir.Equals(Vector3.zero))
            {
                // Points both jet emitters opposite to the push so their exhaust trails behind.
                LeftEmitter.forward = -_moveForceDir;
                RightEmitter.forward = -_moveForceDir;
            }
            _prevMoveDir = dir;
            if (_jetPackSoundFlag)
            {
                _jetPackSoundFlag = false;
                AudioManager.instance.PlaySFX(SFXClips.JetPack);
            }
        }
    }

    public void Lift(Vector2 dir)
    {
        if (!IsParalyzed && !_isHurt)
        {
            dir.Normalize();
            // Uses the same reset rule as Move, tracked in _prevLiftDir, so alternating between
            // Move and Lift does not trigger it.
            if (Math.Abs(dir.y - _prevLiftDir.y) > 0.1f)
                rigidbody.velocity = Vector3.zero;
            // Here input y maps to the camera's forward axis, so the body moves across the
            // camera's horizontal plane.
            _liftForceDir = Camera.main.transform.TransformDirection(new Vector3(_inverse * dir.x, 0, _inverse * dir.y));
            rigidbody.AddForce(_liftForceDir * CurrentSpeed, ForceMode.Acceleration);
            if (!_liftForceDir.Equals(Vector3.zero))
            {
                LeftEmitter.forward = -_liftForceDir;
                RightEmitter.forward = -_liftForceDir;
            }
            _prevLiftDir = dir;
            if (_jetPackSoundFlag)
            {
                _jetPackSoundFlag = false;
                AudioManager.instance.PlaySFX(SFXClips.JetPack);
            }
        }
    }

    public void Turn(Vector2 dir)
    {
        // Turning is blocked during stage one and during a TURN aftereffect. Other aftereffects
        // and being hurt still allow it.
        if ((!IsParalyzed && !_isPostParalyzed) || 
           (_isPostParalyzed && ParlyzState != ParlyzConditions.TURN))
        {
            // dir.y spins about the joint's x axis and dir.x about its y axis. The vector is not
            // normalized yet, so stick deflection scales the spin rate.
            _turnForceDir = CameraJoint.TransformDirection(
                new Vector3(LogHandler.instance.InversedCameraIsOn * _inverse * dir.y, 
                LogHandler.instance.InversedCameraIsOn * _inverse * dir.x, 0));
            CameraJoint.rigidbody.angularVelocity = _turnForceDir * CurrentTurnSpeed;
            if (!_turnForceDir.Equals(Vector3.zero))
            {
                LeftEmitter.forward = -_turnForceDir;
                RightEmitter.forward = -_turnForceDir;
            }
            // Normalized only for the sector test below, after the spin has already used the raw
            // magnitude.
            dir.Normalize();
            // Each test is the cross product of a square edge with dir relative to that edge's
            // start. Worked through, the four tests reduce to y > 0.707 (up), x < -0.707 (left), y
            // < -0.707 (down) and x > 0.707 (right). Exact diagonals and zero input match none and
            // leave the sector unchanged.
            if (((_sndDiag.x - _fstDiag.x) * (dir.y - _fstDiag.y) - (_sndDiag.y - _fstDiag.y) * (dir.x - _fstDiag.x)) < 0)
            {
                if (_curTurnDir != 1)
                {
                    // No event fires for the first sector after 0, only for a switch between
                    // sectors.
                    if (_curTurnDir != 0)
                        GameHandler.Instance.OnTurnDirectionChanged();
                    _curTurnDir = 1;
                }
            }
            else if (((_trdDiag.x - _sndDiag.x) * (dir.y - _sndDiag.y) - (_trdDiag.y - _sndDiag.y) * (dir.x - _sndDiag.x)) < 0)
            {
                if (_curTurnDir != 2)
                {
                    if (_curTurnDir != 0)
                        GameHandler.Instance.OnTurnDirectionChanged();
                    _curTurnDir = 2;
                }
            }
            else if (((_fthDiag.x - _trdDiag.x) * (dir.y - _trdDiag.y) - (_fthDiag.y - _trdDiag.y) * (dir.x - _trdDiag.x)) < 0)
            {
                if (_curTurnDir != 3)
                {
                    if (_curTurnDir != 0)
                        GameHandler.Instance.OnTurnDirectionChanged();
                    _curTurnDir = 3;
                }
            }
            else if (((_fstDiag.x - _fthDiag.x) * (dir.y - _fthDiag.y) - (_fstDiag.y - _fthDiag.y) * (dir.x - _fthDiag.x)) < 0)
            {
                if (_curTurnDir != 4)
                {
                    if (_curTurnDir != 0)
                        GameHandler.Instance.OnTurnDirectionChanged();
                    _curTurnDir = 4;
                }
            }
        }
    }

    public void FullMove(Vector2 dir)
    {
        if (!IsParalyzed && !_isHurt)
        {
            // needCallback delays the joystick event until after the force has been applied.
            bool needCallback = false;
            Vector2 rawDir = Vector2.zero;  
            // Uses the same sector tests as Turn, but dir is not normalized here. Input inside the
            // square where both |x| and |y| are at most 0.707, such as (0.5, 0.5), leaves rawDir
            // zero and applies no force, while (0.3, 0.9) falls in the up sector.
            if (((_sndDiag.x - _fstDiag.x) * (dir.y - _fstDiag.y) - (_sndDiag.y - _fstDiag.y) * (dir.x - _fstDiag.x)) < 0)
            {
                // Up on the stick becomes forward, which snaps movement to four directions.
                rawDir = new Vector2(0, 1);
                if (_curMoveDir != 1)
                {
                    if (_curMoveDir != 0)
                        needCallback = true;
                    _curMoveDir = 1;
                }
            }
            else if (((_trdDiag.x - _sndDiag.x) * (dir.y - _sndDiag.y) - (_trdDiag.y - _sndDiag.y) * (dir.x - _sndDiag.x)) < 0)
            {
                rawDir = new Vector2(-1, 0);
                if (_curMoveDir != 2)
                {
                    if (_curMoveDir != 0)
                        needCallback = true;
                    _curMoveDir = 2;
                }
            }
            else if (((_fthDiag.x - _trdDiag.x) * (dir.y - _trdDiag.y) - (_fthDiag.y - _trdDiag.y) * (dir.x - _trdDiag.x)) < 0)
            {
                rawDir = new Vector2(0, -1);
                if (_curMoveDir != 3)
                {
                    if (_curMoveDir != 0)
                        needCallback = true;
                    _curMoveDir = 3;
                }
            }
            else if (((_fstDiag.x - _fthDiag.x) * (dir.y - _fthDiag.y) - (_fstDiag.y - _fthDiag.y) * (dir.x - _fthDiag.x)) < 0)
            {
                rawDir = new Vector2(1, 0);
                if (_curMoveDir != 4)
                {
                    if (_curMoveDir != 0)
                        needCallback = true;
                    _curMoveDir = 4;
                }
            }

            // rawDir.y goes to the camera's z axis, so FullMove travels in the camera's horizontal
            // plane like Lift.
            _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(_inverse * rawDir.x, 0, _inverse * rawDir.y));
            rigidbody.AddForce(_fullMoveForceDir * CurrentSpeed, ForceMode.Acceleration);
            if (!_fullMoveForceDir.Equals(Vector3.zero))
            {
                LeftEmitter.forward = -_fullMoveForceDir;
                RightEmitter.forward = -_fullMoveForceDir;
            }

            if (_jetPackSoundFlag)
            {
                _jetPackSoundFlag = false;
                AudioManager.instance.PlaySFX(SFXClips.JetPack);
            }
            if (needCallback)
                GameHandler.Instance.OnJoystickDirectionChanged();
        }
    }

    public void MoveByButtons(MoveDirections dir)
    {
        if (!IsParalyzed && !_isHurt)
        {
            // Each button gives one camera axis of length 1, flipped by _inverse.
            switch (dir)
            {
                case MoveDirections.LEFT:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(_inverse * -1, 0, 0));
                    break;
                case MoveDirections.RIGHT:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(_inverse * 1, 0, 0));
                    break;
                case MoveDirections.FORWARD:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(0, 0, _inverse * 1));
                    break;
                case MoveDirections.BACK:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(0, 0, _inverse * -1));
                    break;
                case MoveDirections.UP:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(0, _inverse * 1, 0));
                    break;
                case MoveDirections.DOWN:
                    _fullMoveForceDir = Camera.main.transform.TransformDirection(new Vector3(0, _inverse * -1, 0));
                    break;

            }
            rigidbody.AddForce(_fullMoveForceDir * CurrentSpeed, ForceMode.Acceleration);
            // Unlike the joystick methods, the emitters are re-aimed without checking for a zero
            // direction.
            LeftEmitter.forward = -_fullMoveForceDir;
            RightEmitter.forward = -_fullMoveForceDir;
            if (_jetPackSoundFlag)
            {
                _jetPackSoundFlag = false;
                AudioManager.instance.PlaySFX(SFXClips.JetPack);
            }
        }
    }

    public void OnFail()
    {
        _anim.Play("Fail");
    }

    public void Teleport()
    {
        _anim.Play("Teleport");
        // A kinematic body ignores forces, and Stop and OnCollisionEnter skip it until SetInactive
        // restores physics.
        rigidbody.isKinematic = true;
    }

    public void SetInactive()
    {
        // Restores physics and the rig's Awake transform while hiding the character, so it can be
        // shown again in its starting pose.
        rigidbody.isKinematic = false;
        gameObject.SetActive(false);
        Rig.localScale = _initialScale;
        Rig.localPosition = _initialPosition;
    }

    public void PullByGravity(Vector3 g)
    {
        // g is applied as an acceleration, so the body's mass does not change its effect.
        rigidbody.AddForce(g, ForceMode.Acceleration);
    }

    public void Stop()
    {
        // Kinematic bodies, such as one after Teleport, are left untouched.
        if (!rigidbody.isKinematic)
        {
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.velocity = Vector3.zero;
        }
    }

    public void OnBoneCaught()
    {
        _anim.SetTrigger("PickUp");
        // Range(0, 2) yields 0 or 1, so the praise clip plays about half the time.
        if (UnityEngine.Random.Range(0, 2) == 0)
            AudioManager.instance.PlayCharacterClip(CharacterClips.Good);
        AudioManager.instance.PlaySFX(SFXClips.CatchBone);
        if (!rigidbody.isKinematic)
            rigidbody.angularVelocity = Vector3.zero;
    }

    public void OnEndGame()
    {
        rigidbody.velocity = Vector3.zero;
    }

    public void SetIdle()
    {
        // Stops the paralysis timeline and collision reactions, and rearms the jetpack sound for
        // the next flight.
        _isSoaring = false;
        _anim.SetTrigger("Reset");
        _jetPackSoundFlag = true;
    }

    public void IncreaseSpeed()
    {
        // Only Speed changes here. The force methods read CurrentSpeed, which takes Speed again
        // when a SLOWDOWN ends in Update or StopParlyz.
        Speed += 10f;
    }

    public void DecreaseSpeed()
    {
        Speed -= 10f;
        if (Speed < 0)
            Speed = 0;
    }

    public void ShieldTurnOn()
    {
        ShieldIsOn = true;
        GameHandler.Instance.StartBlownUpCounter();
        // OnShieldTurnedOff is passed as the callback that clears ShieldIsOn. While the flag is
        // set, bombs and rockets cost no life and crystals cannot paralyze.
        Shield.TurnOn(OnShieldTurnedOff, GameHandler.Instance.BonusDuration);
    }

    public void ShieldTurnOff() { }

    void OnShieldTurnedOff()
    {
        ShieldIsOn = false;
    }

    public void OnInverseHandlingOn()
    {
        _inverse = -1;
    }

    public void OnInverseHandlingOff()
    {
        _inverse = 1;
    }

    public void OnSpeedBooster()
    {
        // Only tints both jet particle systems; the movement speed is not touched.
        LeftEmitter.GetComponent<ParticleSystem>().startColor = BoosterColor;
        RightEmitter.GetComponent<ParticleSystem>().startColor = BoosterColor;
    }

    public void OnSpeedSlower()
    {
        LeftEmitter.GetComponent<ParticleSystem>().startColor = SlowerColor;
        RightEmitter.GetComponent<ParticleSystem>().startColor = SlowerColor;
    }

    public void OnSpeedNormal()
    {
        LeftEmitter.GetComponent<ParticleSystem>().startColor = Color.white;
        RightEmitter.GetComponent<ParticleSystem>().startColor = Color.white;
    }

    public void SaveAnimatorState()
    {
        // Stores layer 0's current state so LoadAnimatorState can resume it later.
        if (_anim != null)
            _currentStateInfo = _anim.GetCurrentAnimatorStateInfo(0);
    }

    public void LoadAnimatorState()
    {
        if (_anim != null)
            _anim.Play(_currentStateInfo.nameHash, 0, _currentStateInfo.normalizedTime);
    }

    public void StopParlyz()
    {
        // Ends either stage at once and undoes a SLOWDOWN speed cut. Any TURN spin is left to the
        // damping in Update.
        if (IsParalyzed || _isPostParalyzed)
        {
            _parlyzTimer = 0;
            IsParalyzed = false;
            _isPostParalyzed = false;
            if (ParlyzState == ParlyzConditions.SLOWDOWN)
            {
                CurrentSpeed = Speed;
                CurrentTurnSpeed = TurnSpeed;
            }
            Parlyz.Stop();
        }
    }
    
    void OnCollisionEnter(Collision other) { 
        // Collisions are ignored before flight starts and while the body is kinematic.
        if (_isSoaring && !rigidbody.isKinematic)
        {
            if (other.collider.CompareTag("Border"))
            {
                // The spark effect is parented to the touched border and placed at the first
                // contact point.
                _effect = Instantiate(BorderEffect, Vector3.zero, Quaternion.identity) as GameObject;
                _effect.transform.parent = other.collider.transform;
                _effect.transform.localRotation = Quaternion.identity;
                _effect.transform.position = other.contacts[0].point;
                AudioManager.instance.PlayBorderSFX();
                GameHandler.Instance.ResetTouchTimer();
                GameHandler.Instance.OnBorderTouched();
            }
            else if (other.collider.CompareTag("Asteroid"))
            {
                var asteroid = other.collider.GetComponent<AsteroidScript>();

                // Level objects, balloons and asteroids already marked hit only reset the touch
                // timer.
                if (!asteroid.IsLevelObject && !asteroid.IsHit && !asteroid.IsBalloon)
                {
                    // During the 3.2 s _isHit window, further asteroids are not marked hit and
                    // trigger nothing, but they still play a sound.
                    if (!_isHurt && !_isHit)
                    {
                        _isHit = true;
                        asteroid.IsHit = true;
                        StartCoroutine(OnHit(3.2f)); // invulnerablity delay
                        GameHandler.Instance.OnAsteroidHit();
                        _anim.SetTrigger("Harm");
                    }

                    // A roll of 0 gives the explosion and 1 the rock sound, each about half the
                    // time.
                    AudioManager.instance.PlaySFX(UnityEngine.Random.Range(0, 2) != 1 
                        ? SFXClips.AsteroidExplosion 
                        : SFXClips.RockCollision);
                }
                GameHandler.Instance.ResetTouchTimer();
            }
            else if (other.collider.CompareTag("Bomb"))
            {
                var bomb = other.collider.GetComponent<BombScript>();

                // A non-balloon bomb always blows up on contact; only the damage depends on shield
                // and hurt state.
                if (!bomb.IsBalloon)
                {
                    // With the shield on, the bomb is counted as blown up. Without it, if the
                    // character is already hurt, nothing is counted.
                    if (!ShieldIsOn && !_isHurt)
                    {
                        _isHurt = true;
                        if (!rigidbody.isKinematic)
                        {
                            rigidbody.velocity = Vector3.zero;
                            rigidbody.angularVelocity = Vector3.zero;
                        }
                        StartCoroutine(OnHurt(3.2f));
                        _anim.SetTrigger("Harm");

                        GameHandler.Instance.DecreaseLives(1);
                    }
                    else if (ShieldIsOn)
                        GameHandler.Instance.IncreaseBlownUpCounter();

                    // Passing false places the explosion at the camera joint rather than at the
                    // bomb.
                    other.collider.GetComponent<BombScript>().BlowUp(false);
                }
                GameHandler.Instance.ResetTouchTimer();
            }
            else if (other.collider.CompareTag("Crystal"))
            {
                var crystal = other.collider.GetComponent<CrystalScript>();

                // Paralysis cannot stack or restart. It needs no active paralysis stage, no hurt
                // state and no shield.
                if (!crystal.IsBalloon && 
                    !_isHurt && 
                    !IsParalyzed && 
                    !_isPostParalyzed &&
                    !ShieldIsOn)
                {
                    IsParalyzed = true;
                    if (!rigidbody.isKinematic)
                        rigidbody.velocity = Vector3.zero;
                    // Stage one lasts this many seconds before Update picks an aftereffect.
                    _parlyzTimer = 3f;
                    Parlyz.Play();
                    other.collider.GetComponent<CrystalScript>().OnTouch();
                    AudioManager.instance.PlaySFX(SFXClips.Paralizing);

                    _anim.SetTrigger("Electro");

                }
                GameHandler.Instance.ResetTouchTimer();
            }
            else if (other.collider.CompareTag("Rocket"))
            {
                var rocket = other.collider.GetComponent<RocketScript>();

                // Rockets follow the bomb rules, except that the body keeps its velocity when hit.
                if (!rocket.IsBalloon)
                {
                    if (!ShieldIsOn && !_isHurt)
                    {
                        _isHurt = true;
                        StartCoroutine(OnHurt(3.2f));
                        _anim.SetTrigger("Harm");
                        AudioManager.instance.PlaySFX(SFXClips.RocketExplosion);
                        GameHandler.Instance.DecreaseLives(1);
                    }
                    else if (ShieldIsOn)
                        GameHandler.Instance.IncreaseBlownUpCounter();

                    other.collider.GetComponent<RocketScript>().BlowUp();
                }
                GameHandler.Instance.ResetTouchTimer();
            }
        }
    }

    /// <summary>
    /// Clears the flag that blocks movement input once the delay has passed.
    /// </summary>
    IEnumerator OnHurt(float time)
    {
        yield return new WaitForSeconds(time);
        _isHurt = false;
    }

    IEnumerator OnHit(float time)
    {
        yield return new WaitForSeconds(time);
        _isHit = false;
    }

    public void ResetHurt(bool isSoaring)
    {
        // When soaring, the animator returns straight to FlyIdle before hurt is cleared.
        if (isSoaring) {
            _anim.Play("FlyIdle");
        }

        _isHurt = false;
    }

    public void ResetHit()
    {
        _isHit = false;
    }

    public void FailTurnOn()
    {
        // Shows every child renderer, including those found while inactive.
        foreach (var item in _renderers)
        {
            item.enabled = true;
        }
    }

    public void FailTurnOff()
    {
        foreach (var item in _renderers)
        {
            item.enabled = false;
        }
    }

    /// <summary>
    /// Runs callback once after the given delay in seconds.
    /// </summary>
    IEnumerator WaitForCallback(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }
}
