/*
 * Spawns asteroids, bonuses, bombs, rockets, crystals and bones by turning this transform, reading
 * SpawnPoint's resulting position and forward, and instantiating a prefab picked from a weighted
 * list under Belka's parent. InitRank must run before StartSpawn. InitRank supplies the six enable
 * flags, the counts and the timings. StartSpawn turns them into aim directions, a weighted code
 * list and timers. Update then drives one of four per-frame routines, chosen by
 * CurrentSpawnShootType, until StopSpawn clears IsSpawning. Every spawned object is tracked in
 * _existingSpaceObjects, in _currentSpaceObjects for the session, and in a per-type list; the
 * Delete methods and the bonus switches walk these lists, and the switches' flags also shape later
 * spawns.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Aim rules: PLANE keeps fixed aims and scatters positions around SpawnPoint, ROW turns the aim by
/// _rowTurn on every spawn, CHAOTIC takes a new random aim per spawn, and SUPERCHAOTIC also jitters
/// the flight direction.
/// </summary>
public enum SpawnType {PLANE, CHAOTIC, ROW, SUPERCHAOTIC}
/// <summary>
/// StartSpawn maps X3 to 3, X2 to 2 and NO to 1 in _multiplier, the number of aim slots used at
/// once.
/// </summary>
public enum SpawnMultiplierType {X3, X2, NO}
/// <summary>
/// Selects the routine Update calls: SIMPLE spawns on an interval, PAUSE builds a held wave and
/// then releases it, LINES fires along many stored directions at once, and SIMPLE_PAUSE alternates
/// spawning and waiting phases.
/// </summary>
public enum SpawnShootType {SIMPLE, PAUSE, LINES, SIMPLE_PAUSE}

public class SpawnerScript : MonoBehaviour 
{
	public Transform SpawnPoint;
	public float MinBonusTime, MaxBonusTime;
	public float MinBombTime, MaxBombTime;
	public float MinRocketTime, MaxRocketTime;
	public bool IsSpawning;
	public SpawnType CurrentSpawnType;
	public SpawnMultiplierType CurrentSpawnMultiplierType;
	public SpawnShootType CurrentSpawnShootType;
	/// <summary>
	/// Bones, Asteroids and Crystals are indexed directly, while the other three pools are copied
	/// into lists in Awake. Any pool whose code can be drawn must be non-empty: Random.Range(0, 0)
	/// returns 0, and indexing an empty pool at 0 fails.
	/// </summary>
	public GameObject[] Bones, Bonuses, Asteroids, Bombs, Rockets, Crystals, Portals;
	public Material FrameMaterial;

	/// <summary>
	/// _existingSpaceObjects holds every tracked live object across sessions. _currentSpaceObjects
	/// holds only those of the current session. _currentPauseSpawnObjects holds the wave that
	/// SpawnPause keeps still until release.
	/// </summary>
	private List<GameObject> _existingSpaceObjects, _currentSpaceObjects, _currentPauseSpawnObjects;
	private List<GameObject> _currentBones, _currentAsteroids, _currentCrystals;
    private List<GameObject> _currentBonuses, _availableBonuses;
    private List<GameObject> _currentBombs, _availableBombs;
    private List<GameObject> _currentRockets, _availableRockets;
    /// <summary>
    /// _respawnTimer counts down to the next spawn tick and is refilled from _respawnTime, which
    /// StartSpawn copies from the rank's respawn speed.
    /// </summary>
    private float _respawnTimer, _minRespawnSpeed;
	/// <summary>
	/// PAUSE waiting timer and its length, rolled per session from the rank minimum.
	/// </summary>
	private float _pauseSpawnTimer, _pauseSpawnTime, _minPauseSpawnSpeed;
	private Vector3 _initialPosition, _initialForward;
	/// <summary>
	/// Set by the On... switch methods and applied to each new spawn, so objects spawned while a
	/// bonus runs match those already in play.
	/// </summary>
	private bool _balloonsFlag, _slowMoFlag, _magnetFlag, _antiMagnetFlag, _scoreMultiplierFlag;
	private bool _spawnAsteroidFlag, _spawnBonusFlag, _spawnBombFlag, _spawnRocketFlag, _spawnBoneFlag, _spawnCrystalFlag;
	/// <summary>
	/// Travel distance passed to every Move call.
	/// </summary>
	private float _distance;
	/// <summary>
	/// _rowTurn holds per-axis turn angles in degrees, applied by ROW aiming, the LINES sweep and
	/// PAUSE's ROW waves.
	/// </summary>
	private Vector3 _rowTurn, _spawnForward;
	private float _currentSpeed;
	private bool _isPauseSpawning;
	/// <summary>
	/// Weighted pick list of object codes; each code appears as many times as its weight, so
	/// drawing a random entry picks a type proportionally.
	/// </summary>
	private List<int> _objectRandomList;
	/// <summary>
	/// A PAUSE wave or LINES tick covers _currentSpawnCount * _multiplier objects.
	/// </summary>
	private int _multiplier, _currentSpawnCount = 6;
	private float _respawnTime = 1f;
	/// <summary>
	/// One entry per aim slot: _spawnDirections is the transform forward to restore, and
	/// _spawnForwards is the SpawnPoint forward captured for that aim. StartSpawn sizes them to
	/// _multiplier, or to _multiplier * _currentSpawnCount for LINES.
	/// </summary>
	private Vector3[] _spawnDirections, _spawnForwards;
	private Color _spawnColor;
	private VectorLine _frame;
	private Vector2[] _framePoints;
	private VectorLine[] _frameLines;
	/// <summary>
	/// Frame half-size in pixels is Screen.height * _frameSize divided by the object's camera-space
	/// depth.
	/// </summary>
	private float _frameSize = 80f;
	private int _currentMaxSpawnCount = 6;
	/// <summary>
	/// Axis used by PLANE aiming. It selects the scatter rectangle and is the starting point of
	/// SIMPLE_PAUSE's axis rotation.
	/// </summary>
	private int _planeIndex;
	/// <summary>
	/// Six enable flags, indexed as noted in InitRank, read by StartSpawn.
	/// </summary>
	private bool[] _availableSpawnObjects;

	//spawnshoottype - simplepause
	private float _pauseTime = 5f;
	/// <summary>
	/// In SpawnSimplePause, _pauseTime is the length of the spawning phase and _spawnTime the
	/// length of the waiting phase, both 5 seconds.
	/// </summary>
	private float _spawnTime = 5f;
	/// <summary>
	/// _moveLineSpawnerFlag makes each LINES direction turn by _rowTurn after every shot.
	/// _spawnFlag is true during SIMPLE_PAUSE's spawning phase.
	/// </summary>
	bool _moveLineSpawnerFlag, _spawnFlag;
	private float _spawnTimer;
	/// <summary>
	/// Number of axes SIMPLE_PAUSE cycles through. Values of 0 or 1 keep one aim, and StartSpawn
	/// treats 0 as "pick a random axis".
	/// </summary>
	private int _directionsCount;

	/// <summary>
	/// Records the starting local position and forward, builds the lists and pools, and creates the
	/// frame lines. SpawnPoint and FrameMaterial are both used here, so they must be assigned by
	/// the time Awake runs.
	/// </summary>
	void Awake () 
	{
        _initialPosition = transform.localPosition;
        _initialForward = transform.forward;
        _respawnTimer = _respawnTime;

        _existingSpaceObjects = new List<GameObject>();
        _currentSpaceObjects = new List<GameObject>();
        _currentPauseSpawnObjects = new List<GameObject>();
        _currentBones = new List<GameObject>();
        _currentAsteroids = new List<GameObject>();
        _currentBonuses = new List<GameObject>();
        _currentBombs = new List<GameObject>();
        _currentRockets = new List<GameObject>();
        _currentCrystals = new List<GameObject>();

        _availableBonuses = new List<GameObject>();

		// Copying into lists lets OnSpawnSimple, OnSpawnPause and SpawnRocket pick by list Count.
		for (int i = 0; i < Bonuses.Length; i++)
        {
            _availableBonuses.Add(Bonuses[i]);
        }

        _availableBombs = new List<GameObject>();

		for (int i = 0; i < Bombs.Length; i++)
		{
            _availableBombs.Add(Bombs[i]);
		}

        _availableRockets = new List<GameObject>();

		for (int i = 0; i < Rockets.Length; i++)
		{
            _availableRockets.Add(Rockets[i]);
		}

		// For example, a spawner 10 units from SpawnPoint gives a _distance of 20.
		_distance = Vector3.Distance(transform.position, SpawnPoint.position) * 2;
		_objectRandomList = new List<int>();
		
		// Eight points for the outer rectangle that CheckNearestSpaceObject fills through
		// MakeRect.
		_framePoints = new Vector2[8];
		_frame = new VectorLine("Frame", _framePoints, FrameMaterial, 5f);
		_frame.capLength = 0.5f;

		// Eight two-point segments, two per frame corner. They start collapsed at the origin, and
		// CheckNearestSpaceObject rewrites their points on each call.
		_frameLines = new VectorLine[8];
		for (int i = 0; i < _frameLines.Length; i++)
		{
			_frameLines[i] = new VectorLine("FrameLine", new Vector2[2]{Vector2.zero, Vector2.zero}, FrameMaterial, 5f);
			_frameLines[i].capLength = 0.5f;
		}
	}

	void Update () 
	{
		// Nothing spawns after the game ends; otherwise one routine runs per frame. SpawnPause
		// runs even while IsSpawning is false, so that a wave it is building still gets finished.
		if (!GameHandler.Instance.GameEnded)
		{
			switch (CurrentSpawnShootType)
			{
				case SpawnShootType.SIMPLE:
					SpawnSimple();
					break;
				case SpawnShootType.PAUSE:
					SpawnPause();
					break;
				case SpawnShootType.LINES:
					SpawnLines();
					break;
				case SpawnShootType.SIMPLE_PAUSE:
					SpawnSimplePause();
					break;
				default:
					break;
			}
		}
	}

	void LateUpdate()
	{

	}

	/// <summary>
	/// Stores rank settings for later StartSpawn calls; spawnObjects needs at least six entries. It
	/// also sets the shared SpaceObjectScript speed range: for example, objectsSpeed 3 gives
	/// MaxSpeed 3 and MinSpeed 2.3.
	/// </summary>
	public void InitRank(List<bool> spawnObjects, int maxSpawnsCount, float respawnSpeed, float minPauseSpawnSpeed, float objectsSpeed)
	{
		// The flag array is created once; later ranks overwrite it in place.
		if (_availableSpawnObjects == null)
		{
			//asteroid - 0, bonus - 1, bomb - 2, rocket - 3, crystal - 4, bone - 5
			_availableSpawnObjects = new bool[6];
		}
		
		for (int i = 0; i < _availableSpawnObjects.Length; i++)
		{
			_availableSpawnObjects[i] = spawnObjects[i];
		}
		
		_currentMaxSpawnCount = maxSpawnsCount;
		_minRespawnSpeed = respawnSpeed;
		_minPauseSpawnSpeed = minPauseSpawnSpeed;
        SpaceObjectScript.MaxSpeed = objectsSpeed;
        SpaceObjectScript.MinSpeed = objectsSpeed - 0.7f;
	}

	/// <summary>
	/// Each time _respawnTimer runs out, spawns one object per aim slot. The timer is refilled
	/// inside OnSpawnSimple, so ticks are _respawnTime apart.
	/// </summary>
	public void SpawnSimple()
	{
		if (IsSpawning)
		{
			_respawnTimer -= Time.deltaTime;
			
			if (_respawnTimer <= 0)
			{
				Vector3 position = Vector3.zero;
				for (int j = 0; j < _multiplier; j++)
				{
					// Restores slot j's aim, because the previous slot or a random CHAOTIC aim
					// left the transform pointing elsewhere.
					transform.forward = _spawnDirections[j];
					
					switch (CurrentSpawnType)
					{
						case SpawnType.PLANE:
							// The offset is added to SpawnPoint's local position in this
							// transform's space and then converted to parent space. _planeIndex 2
							// gives a 1.8 by 1.0 scatter rectangle, 0 gives 3.0 by 1.0, and any
							// other value gives 1.0 by 3.0. PLANE leaves _spawnForwards[j] as
							// StartSpawn captured it.
							if (_planeIndex == 2)
							{
								position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-0.9f, 0.9f), Random.Range(-0.5f, 0.5f), 0)));
							}
							else if (_planeIndex == 0)
							{
								position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-0.5f, 0.5f), 0)));
							}
							else
							{
								position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-1.5f, 1.5f), 0)));
							}
								
							// PLANE, CHAOTIC and SUPERCHAOTIC pass speed 0 to Move. ROW keeps the
							// 1 that StartSpawn set.
							_currentSpeed = 0;
							
							break;
						// Turns about the transform's current right, up and forward axes, then
						// stores the result back. Each tick therefore continues from the last aim,
						// and successive objects trace a curving row.
						case SpawnType.ROW:
							transform.Rotate(transform.right, _rowTurn.x);
							transform.Rotate(transform.up, _rowTurn.y);
							transform.Rotate(transform.forward, _rowTurn.z);
							
							_spawnDirections[j] = transform.forward;
							position = transform.parent.InverseTransformPoint(SpawnPoint.position);
							_spawnForwards[j] = SpawnPoint.forward;
							
							break;
						// A new random aim for this spawn only; the stored slot direction is left
						// unchanged.
						case SpawnType.CHAOTIC:
							transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
							position = transform.parent.InverseTransformPoint(SpawnPoint.position);
							_spawnForwards[j] = SpawnPoint.forward;
							
							_currentSpeed = 0;
							
							break;
						case SpawnType.SUPERCHAOTIC:
							transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
							position = transform.parent.InverseTransformPoint(SpawnPoint.position);
							_spawnForwards[j] = SpawnPoint.forward;
							// Adds up to 0.4 per axis to the flight direction, so objects do not
							// head straight out from the spawner.
							_spawnForwards[j] += new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
									
							_currentSpeed = 0;
							
							break;
					}
					
					OnSpawnSimple(position, _spawnForwards[j]);
				}
			}
		}
	}

	/// <summary>
	/// Alternates two phases on _spawnTimer. The wait phase runs while _spawnFlag is false. The
	/// spawning phase then works like SpawnSimple for _pauseTime seconds, and is followed by a wait
	/// of _spawnTime. _spawnTimer starts at 0, so the first call switches straight to spawning.
	/// </summary>
	public void SpawnSimplePause()
	{
		if (IsSpawning)
		{
			if (!_spawnFlag)
			{
				_spawnTimer -= Time.deltaTime;
				if (_spawnTimer <= 0)
				{
					_spawnFlag = true;
					_spawnTimer = _pauseTime;
				}
			}
			else
			{
				_spawnTimer -= Time.deltaTime;
				if (_spawnTimer > 0)
				{
					
					// Inside the spawning phase the respawn interval works exactly as in
					// SpawnSimple.
					_respawnTimer -= Time.deltaTime;
					
					if (_respawnTimer <= 0)
					{
						Vector3 position = Vector3.zero;
						for (int j = 0; j < _multiplier; j++)
						{
							transform.forward = _spawnDirections[j];
						
							// Aiming per SpawnType is the same as in SpawnSimple, including the
							// three PLANE scatter rectangles.
							switch (CurrentSpawnType)
							{
								case SpawnType.PLANE:
									if (_planeIndex == 2)
									{
										position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-0.9f, 0.9f), Random.Range(-0.5f, 0.5f), 0)));
									}
									else if (_planeIndex == 0)
									{
										position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-1.5f, 1.5f), Random.Range(-0.5f, 0.5f), 0)));
									}
									else
									{
										position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-1.5f, 1.5f), 0)));
									}
										
									_currentSpeed = 0;
								
									break;
								case SpawnType.ROW:
									transform.Rotate(transform.right, _rowTurn.x);
									transform.Rotate(transform.up, _rowTurn.y);
									transform.Rotate(transform.forward, _rowTurn.z);
								
									_spawnDirections[j] = transform.forward;
									position = transform.parent.InverseTransformPoint(SpawnPoint.position);
									_spawnForwards[j] = SpawnPoint.forward;
								
									break;
								case SpawnType.CHAOTIC:
									transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
									position = transform.parent.InverseTransformPoint(SpawnPoint.position);
									_spawnForwards[j] = SpawnPoint.forward;
								
									_currentSpeed = 0;
								
									break;
								case SpawnType.SUPERCHAOTIC:
									transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
									position = transform.parent.InverseTransformPoint(SpawnPoint.position);
									_spawnForwards[j] = SpawnPoint.forward;
									_spawnForwards[j] += new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
								
									_currentSpeed = 0;
							
									break;
							}
					
							OnSpawnSimple(position, _spawnForwards[j]);
						}
					}
				}
				else
				{
					// End of the spawning phase: the wait restarts, and if there is more than one
					// direction, slot 0 moves to the next axis.
					_spawnFlag = false;
					_spawnTimer = _spawnTime;
					if (_directionsCount > 1)
					{
						// For example, _planeIndex 1 with _directionsCount 3 gives dir 2, so the
						// aim becomes +Z and _planeIndex becomes 2. A count of 3 cycles +X, +Y,
						// +Z; a count of 6 adds the negative axes.
						int dir = (_planeIndex + 1) % _directionsCount;
						switch (dir)
						{
							case 0:
								transform.forward = new Vector3(1, 0, 0);
								_planeIndex = 0;
								break;
							case 1:
								transform.forward = new Vector3(0, 1, 0);
								_planeIndex = 1;
								break;
							case 2:
								transform.forward = new Vector3(0, 0, 1);
								_planeIndex = 2;
								break;
							case 3:
								transform.forward = new Vector3(-1, 0, 0);
								_planeIndex = 3;
								break;
							case 4:
								transform.forward = new Vector3(0, -1, 0);
								_planeIndex = 4;
								break;
							case 5:
								transform.forward = new Vector3(0, 0, -1);
								_planeIndex = 5;
								break;
						}
						
						// Only slot 0 is refreshed, so the next spawning phase uses the new axis
						// there while the other slots keep their StartSpawn aims.
						_spawnForwards[0] = SpawnPoint.forward;
						_spawnDirections[0] = transform.forward;
					}
				}
			}
		}
	}

	/// <summary>
	/// Draws a code from the weighted list, instantiates a random prefab from the matching pool,
	/// places and aims it, and starts it moving at once. With an empty list nothing spawns, but the
	/// timer is still refilled, so the caller waits a full interval before trying again.
	/// </summary>
	void OnSpawnSimple(Vector3 position, Vector3 spawnForward)
	{
		if (_objectRandomList.Count > 0)
		{
			Transform trans;
			SpaceObjectScript spaceObj;
			GameObject go;
			
			// Codes are 1 asteroid, 2 bonus, 3 bomb, 4 rocket, 5 crystal and 6 bone, one higher
			// than the InitRank flag indices.
			int r = _objectRandomList[Random.Range(0, _objectRandomList.Count)];
			
			if (r == 2)
			{
				go = Instantiate(_availableBonuses[Random.Range(0, _availableBonuses.Count)], Vector3.zero, Quaternion.identity) as GameObject;
				
				trans = go.transform;
			
				// The parent is set before localPosition, so the position computed in this
				// spawner's parent space is applied as a local position under Belka's parent.
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
			
				trans.forward = spawnForward;
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
			
				spaceObj.Appear();
			
				spaceObj.Move(_distance, _currentSpeed);
			
				// Objects spawned during slow motion are slowed from the start, like those already
				// notified by OnSlowMoActivated.
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				_currentBonuses.Add(go);
			}
			else if (r == 3)
			{
				go = Instantiate(_availableBombs[Random.Range(0, _availableBombs.Count)], Vector3.zero, Quaternion.identity) as GameObject;
			
				trans = go.transform;
			
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
			
				trans.forward = spawnForward;
			
				if (_balloonsFlag)
				{
					go.GetComponent<BombScript>().OnBalloonsActivated();
				}
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
				spaceObj.Appear();
				spaceObj.Move(_distance, _currentSpeed);
			
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				_currentBombs.Add(go);
			}
			else if (r == 4)
			{
				go = Instantiate(_availableRockets[Random.Range(0, _availableRockets.Count)], Vector3.zero, Quaternion.identity) as GameObject;
			
				trans = go.transform;
			
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
				
				trans.forward = spawnForward;
				
				if (_balloonsFlag)
				{
					go.GetComponent<RocketScript>().OnBalloonsActivated();
				}
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
				spaceObj.Appear();
				// Rockets use the Move overload without a speed argument.
				spaceObj.Move(_distance);
			
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				_currentRockets.Add(go);
			}
			else if (r == 5)
			{
				go = Instantiate(Crystals[Random.Range(0, Crystals.Length)], Vector3.zero, Quaternion.identity) as GameObject;
			
				trans = go.transform;
			
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
			
				trans.forward = spawnForward;
			
				if (_balloonsFlag)
				{
					go.GetComponent<CrystalScript>().OnBalloonsActivated();
				}
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
				spaceObj.Appear();
				spaceObj.Move(_distance, _currentSpeed);
			
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				_currentCrystals.Add(go);
			}
			else if (r == 6)
			{
				go = Instantiate(Bones[Random.Range(0, Bones.Length)], Vector3.zero, Quaternion.identity) as GameObject;
			
				trans = go.transform;
			
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
			
				trans.forward = spawnForward;
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
				spaceObj.Appear();
				spaceObj.Move(_distance, _currentSpeed);
			
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				if (_balloonsFlag)
				{
					go.GetComponent<BoneScript>().OnBalloonsActivated();
				}
			
				// Magnet and anti-magnet are exclusive here; if both flags are set, magnet wins.
				if (_magnetFlag)
				{
					int powerLevel = 0;
					// TryGetValue leaves powerLevel at 0 when no upgrade is stored, giving a
					// strength of 1; level 2 gives 3. Bones already in play when the magnet
					// switched on received a strength of 2 from OnMagnetSwitchState.
					LogHandler.instance.CurrentBonusUpgrades.TryGetValue(ShopItemType.MAGNETUPDATE_POWER, out powerLevel);
					
					go.GetComponent<BoneScript>().OnMagnetSwitchedState(true, 2 + powerLevel - 1);
				}
				else if (_antiMagnetFlag)
				{
					go.GetComponent<BoneScript>().OnAntiMagnetSwitchedState(true);
				}
			
				if (_scoreMultiplierFlag)
				{
					go.GetComponent<BoneScript>().OnScoreMultiplierActivated(GameHandler.Instance.ScoreMultiplier);
				}
			
				_currentBones.Add(go);
			}
			else if (r == 1)
			{
				go = Instantiate(Asteroids[Random.Range(0, Asteroids.Length)], Vector3.zero, Quaternion.identity) as GameObject;
			
				trans = go.transform;
			
				trans.parent = GameHandler.Instance.Belka.transform.parent;
				trans.localPosition = position;
			
				trans.forward = spawnForward;
			
				if (_balloonsFlag)
				{
					go.GetComponent<AsteroidScript>().OnBalloonsActivated();
				}
			
				spaceObj = go.GetComponent<SpaceObjectScript>();
				spaceObj.Appear();
				spaceObj.Move(_distance, _currentSpeed);
			
				if (_slowMoFlag)
				{
					spaceObj.OnSlowMoActivated();
				}
			
				_currentAsteroids.Add(go);
			}
			else
			{
				return;
			}
		
			// Every spawn is added to both shared lists as well as its per-type list, which is why
			// each Delete method removes from all three.
			_existingSpaceObjects.Add(go);
			_currentSpaceObjects.Add(go);
		}
		
		// Refilled once per call, so with _multiplier 3 it is set three times in the same frame,
		// still giving a single interval before the next tick.
		_respawnTimer = _respawnTime;
	}

	/// <summary>
	/// Cycles through three steps: wait _pauseSpawnTime, build a still wave in
	/// _currentPauseSpawnObjects until it holds _currentSpawnCount * _multiplier objects, then
	/// release the whole wave and wait again. _isPauseSpawning starts false, so the first wave is
	/// built at once using StartSpawn's aims.
	/// </summary>
	public void SpawnPause()
	{
		Vector3 position = Vector3.zero;
		// The wait counts down only while no wave is held. When it expires, it picks a new random
		// aim, plus a new _rowTurn for ROW, for the next wave.
		if (IsSpawning && _isPauseSpawning && _currentPauseSpawnObjects.Count == 0)
		{
			_pauseSpawnTimer -= Time.deltaTime;
			if (_pauseSpawnTimer <= 0)
			{
				transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
			
				if (CurrentSpawnType == SpawnType.ROW)
				{
					_rowTurn =	new Vector3(Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5),
				                       	Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5),
				                       	Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5));
				}
			
				_spawnForward = SpawnPoint.forward;
			
				_isPauseSpawning = false;
				_pauseSpawnTimer = _pauseSpawnTime;
			}
		}
		
		// Building ignores IsSpawning, so a wave begun before StopSpawn is still completed and
		// released. For example, _currentSpawnCount 5 and _multiplier 2 hold 10 objects, added 2
		// per tick.
		if (!_isPauseSpawning && _currentPauseSpawnObjects.Count < _currentSpawnCount * _multiplier)
		{
			_respawnTimer -= Time.deltaTime;
			
			if (_respawnTimer <= 0)
			{
				for (int j = 0; j < _multiplier; j++)
				{
					transform.forward = _spawnDirections[j];
					
					switch (CurrentSpawnType)
				    {
				         case SpawnType.PLANE:
				               // In PAUSE, the PLANE scatter always uses the 1.8 by 1.0 rectangle,
				               // whatever _planeIndex is.
				               position = transform.parent.InverseTransformPoint(transform.TransformPoint(SpawnPoint.localPosition + new Vector3(Random.Range(-0.9f, 0.9f), Random.Range(-0.5f, 0.5f), 0)));
				               break;
				         case SpawnType.ROW:
				              transform.Rotate(transform.right, _rowTurn.x);
				              transform.Rotate(transform.up, _rowTurn.y);
				              transform.Rotate(transform.forward, _rowTurn.z);
					
				              _spawnDirections[j] = transform.forward;
				              position = transform.parent.InverseTransformPoint(SpawnPoint.position);
				              _spawnForwards[j] = SpawnPoint.forward;
					
				              break;
				         case SpawnType.CHAOTIC:
				               transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				               position = transform.parent.InverseTransformPoint(SpawnPoint.position);
				               _spawnForwards[j] = SpawnPoint.forward;
				              break;
				         case SpawnType.SUPERCHAOTIC:
				              transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				              position = transform.parent.InverseTransformPoint(SpawnPoint.position);
				              _spawnForwards[j] = SpawnPoint.forward;
				              _spawnForwards[j] += new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
				              break;
				    }
					
					OnSpawnPause(position, _spawnForwards[j]);
				}
			}
		}
		else
		{
			// Release step. It also runs on every waiting frame, where the held list is already
			// empty, so only the flag and the session clear take effect. Each held object starts
			// moving: rockets without a speed, others at speed 1. Entries destroyed while held
			// compare equal to null and are dropped.
			float speed = 1;
			for (int i = 0; i < _currentPauseSpawnObjects.Count; i++)
			{
				if (_currentPauseSpawnObjects[i] != null)
				{
					if (_currentPauseSpawnObjects[i].GetComponent<RocketScript>() != null)
					{
						_currentPauseSpawnObjects[i].GetComponent<SpaceObjectScript>().Move(_distance);
					}
					else
					{
						_currentPauseSpawnObjects[i].GetComponent<SpaceObjectScript>().Move(_distance, speed);
					}
				
					if (_slowMoFlag)
					{
						_currentPauseSpawnObjects[i].GetComponent<SpaceObjectScript>().OnSlowMoActivated();
					}
				}
				else
				{
					_currentPauseSpawnObjects.RemoveAt(i);
					i--;
				}
			}
		
			_currentPauseSpawnObjects.Clear();
		
			_isPauseSpawning = true;
		
			// For PAUSE, StopSpawn leaves _currentSpaceObjects intact, so the session count stays
			// above zero until the held wave is released here.
			if (!IsSpawning)
			{
				_currentSpaceObjects.Clear();
			}
		}
	}

	/// <summary>
	/// Like OnSpawnSimple, except the object only appears; movement and slow motion are applied
	/// when SpawnPause releases the wave. Bones also get Init here. Each object is added to
	/// _currentPauseSpawnObjects, whose size ends the build step.
	/// </summary>
	void OnSpawnPause(Vector3 position, Vector3 spawnForward)
	{
		if (_objectRandomList.Count > 0)
		{
			int powerLevel;
			GameObject go;
			
			int r = _objectRandomList[Random.Range(0, _objectRandomList.Count)];

			if (r == 2)
			{
				go = Instantiate(_availableBonuses[Random.Range(0, _availableBonuses.Count)], Vector3.zero, Quaternion.identity) as GameObject;

				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
				
				go.GetComponent<SpaceObjectScript>().Appear();
				
				_currentBonuses.Add(go);
			}
			else if (r == 3)
			{
				go = Instantiate(_availableBombs[Random.Range(0, _availableBombs.Count)], Vector3.zero, Quaternion.identity) as GameObject;

				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
			
				go.GetComponent<SpaceObjectScript>().Appear();
				if (_balloonsFlag)
				{
					go.GetComponent<BombScript>().OnBalloonsActivated();
				}
				
				_currentBombs.Add(go);
			}
			else if (r == 4)
			{
				go = Instantiate(_availableRockets[Random.Range(0, _availableRockets.Count)], Vector3.zero, Quaternion.identity) as GameObject;
			
				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
			
				go.GetComponent<SpaceObjectScript>().Appear();
				if (_balloonsFlag)
				{
					go.GetComponent<RocketScript>().OnBalloonsActivated();
				}
				
				_currentRockets.Add(go);
			}
			else if (r == 5)
			{
				go = Instantiate(Crystals[Random.Range(0, Crystals.Length)], Vector3.zero, Quaternion.identity) as GameObject;
			
				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
			
				go.GetComponent<SpaceObjectScript>().Appear();
				if (_balloonsFlag)
				{
					go.GetComponent<CrystalScript>().OnBalloonsActivated();
				}
				
				_currentCrystals.Add(go);
			}
			else if (r == 6)
			{
				go = Instantiate(Bones[Random.Range(0, Bones.Length)], Vector3.zero, Quaternion.identity) as GameObject;
				
				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
			
				go.GetComponent<SpaceObjectScript>().Appear();
				go.GetComponent<BoneScript>().Init();
				if (_balloonsFlag)
				{
					go.GetComponent<BoneScript>().OnBalloonsActivated();
				}
			
				if (_magnetFlag)
				{
					// Same strength formula as in OnSpawnSimple: 2 + level - 1.
					LogHandler.instance.CurrentBonusUpgrades.TryGetValue(ShopItemType.MAGNETUPDATE_POWER, out powerLevel);
					
					go.GetComponent<BoneScript>().OnMagnetSwitchedState(true, 2 + powerLevel - 1);
				}
				else if (_antiMagnetFlag)
				{
					go.GetComponent<BoneScript>().OnAntiMagnetSwitchedState(true);
				}
			
				if (_scoreMultiplierFlag)
				{
					go.GetComponent<BoneScript>().OnScoreMultiplierActivated(GameHandler.Instance.ScoreMultiplier);
				}
				
				_currentBones.Add(go);
			}
			else if (r == 1)
			{
				go = Instantiate(Asteroids[Random.Range(0, Asteroids.Length)], Vector3.zero, Quaternion.identity) as GameObject;
			
				go.transform.parent = GameHandler.Instance.Belka.transform.parent;
				go.transform.localPosition = position;
				
				go.transform.forward = spawnForward;
			
				go.GetComponent<SpaceObjectScript>().Appear();
				if (_balloonsFlag)
				{
					go.GetComponent<AsteroidScript>().OnBalloonsActivated();
				}
			
				_currentAsteroids.Add(go);
			}
			else
			{
				return;
			}
			
			_existingSpaceObjects.Add(go);
			_currentSpaceObjects.Add(go);
			_currentPauseSpawnObjects.Add(go);
		}
		
		// Refilled even when the list is empty, as in OnSpawnSimple.
		_respawnTimer = _respawnTime;
	}

	/// <summary>
	/// On each tick, fires one object along every stored direction at speed 0, so repeated ticks
	/// lay down straight lines of objects. It relies on StartSpawn having sized the arrays for
	/// LINES, since i runs to _currentSpawnCount * _multiplier - 1.
	/// </summary>
	void SpawnLines()
	{
		if (IsSpawning)
		{
			int count = _currentSpawnCount * _multiplier;
			
			_respawnTimer -= Time.deltaTime;
			
			if (_respawnTimer <= 0)
			{
				Vector3 position = Vector3.zero;
				for (int i = 0; i < count; i++)
				{
					transform.forward = _spawnDirections[i];
					
					position = transform.parent.InverseTransformPoint(SpawnPoint.position);
					_spawnForwards[i] = SpawnPoint.forward;
					
					_currentSpeed = 0;
					
					OnSpawnSimple(position, _spawnForwards[i]);
					
					// With the sweep on, the aim turns by _rowTurn after each shot and is stored
					// back, so every line bends one step per tick.
					if (_moveLineSpawnerFlag)
					{
						transform.Rotate(transform.right, _rowTurn.x);
						transform.Rotate(transform.up, _rowTurn.y);
						transform.Rotate(transform.forward, _rowTurn.z);
						
						_spawnDirections[i] = transform.forward;
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets up one session: wave size, aim slots, row turn, timers and the weighted pick list. It
	/// then sets the shoot and spawn types that Update reads. InitRank must have run first, because
	/// _availableSpawnObjects and _minRespawnSpeed are read here.
	/// </summary>
	public void StartSpawn(Color color, SpawnMultiplierType spawnMultiplierType, SpawnShootType spawnShootType, SpawnType spawnType, int dirCount)
	{
       	IsSpawning = true;
		_directionsCount = dirCount;
		_spawnColor = color;
		// Integer Random.Range excludes the upper bound, so _currentMaxSpawnCount 6 gives 3 to 6.
		// The maximum must be at least 4 for the count to stay above zero.
		_currentSpawnCount = Random.Range(_currentMaxSpawnCount - 3, _currentMaxSpawnCount +1);
		
		// Each session starts from the local position recorded in Awake.
		transform.localPosition = _initialPosition;

		if (spawnMultiplierType == SpawnMultiplierType.X3)
		{
			_multiplier = 3;
		}
		else if (spawnMultiplierType == SpawnMultiplierType.X2)
		{
			_multiplier = 2;
		}
		else
		{
			_multiplier = 1;
		}
		
		if (spawnShootType == SpawnShootType.LINES)
		{
			// LINES uses one random aim per line, with the SpawnPoint forward captured right after
			// each aim.
			_spawnDirections = new Vector3[_multiplier * _currentSpawnCount];
			_spawnForwards = new Vector3[_multiplier * _currentSpawnCount];

			for (int i = 0; i < _spawnDirections.Length; i++)
			{
				transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));

				_spawnDirections[i] = transform.forward;
				_spawnForwards[i] = SpawnPoint.forward;
			}
			
			transform.forward = _spawnDirections[0];
		}
		else
		{
			_spawnDirections = new Vector3[_multiplier];
			_spawnForwards = new Vector3[_multiplier];
		
			for (int i = 0; i < _spawnDirections.Length; i++)
			{
				// ROW and PAUSE start every slot from a random aim; the other combinations use
				// axis aims.
				if (spawnType == SpawnType.ROW || spawnShootType == SpawnShootType.PAUSE)
				{
					transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
				}
				else
				{
					if (_directionsCount == 0)
					{
						// Each slot gets a random axis with a random sign, and _planeIndex ends as
						// the last slot's axis: 0 for X, 1 for Y, 2 for Z.
						int planeIndex = Random.Range(0, 3);
						switch (planeIndex)
						{
							case 0:
								transform.forward = new Vector3(Random.Range(0, 2) != 0 ? -1 : 1, 0, 0);
								_planeIndex = 0;
								break;
							case 1:
								transform.forward = new Vector3(0, Random.Range(0, 2) != 0 ? -1 : 1, 0);
								_planeIndex = 1;
								break;
							case 2:
								transform.forward = new Vector3(0, 0, Random.Range(0, 2) != 0 ? -1 : 1);
								_planeIndex = 2;
								break;
						}
					}
					else
					{
						// Fixed axes by slot: with _multiplier 3, slots 0, 1 and 2 face +Z, +Y and
						// +X.
						int planeIndex = i % 6;
						switch (planeIndex)
						{
							case 0:
								transform.forward = new Vector3(0, 0, 1);
								_planeIndex = 0;
								break;
							case 1:
								transform.forward = new Vector3(0, 1, 0);
								_planeIndex = 1;
								break;
							case 2:
								transform.forward = new Vector3(1, 0, 0);
								_planeIndex = 2;
								break;
							case 3:
								transform.forward = new Vector3(-1, 0, 0);
								_planeIndex = 3;
								break;
							case 4:
								transform.forward = new Vector3(0, -1, 0);
								_planeIndex = 4;
								break;
							case 5:
								transform.forward = new Vector3(0, 0, -1);
								_planeIndex = 5;
								break;
						}
					}		
				}
				
				// Read after aiming, so it reflects the slot's new orientation.
				_spawnForwards[i] = SpawnPoint.forward;
							
				_spawnDirections[i] = transform.forward;
			}
			
			// Leaves the transform on slot 0's aim.
			transform.forward = _spawnDirections[0];
		}

		
		if (spawnType == SpawnType.ROW || spawnShootType == SpawnShootType.PAUSE || spawnShootType == SpawnShootType.LINES)
		{
			// Each angle is 5 to 29 or -30 to -6 degrees, with even odds of sign, for example (12,
			// -20, 7). _currentSpeed 1 is what ROW later passes to Move.
			_rowTurn =	new Vector3(Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5),
				                       	Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5),
				                       	Random.Range(0, 2) != 0 ? Random.Range(5, 30) : Random.Range(-30, -5));
			_currentSpeed = 1;
		}

		_respawnTime = _minRespawnSpeed;
		_respawnTimer = _respawnTime;

		// Float Random.Range includes both ends, so a minimum of 2 gives 2 to 5 seconds. A timer
		// of 0 makes the first PAUSE wait end on its first tick.
		_pauseSpawnTime = Random.Range(_minPauseSpawnSpeed, _minPauseSpawnSpeed + 3);
		_pauseSpawnTimer = 0;

		_spawnAsteroidFlag = _availableSpawnObjects[0];
		_spawnBonusFlag = _availableSpawnObjects[1];
		_spawnBombFlag = _availableSpawnObjects[2];
		_spawnRocketFlag =  _availableSpawnObjects[3];
		_spawnCrystalFlag =  _availableSpawnObjects[4];
		_spawnBoneFlag =  _availableSpawnObjects[5];

		// With all six types enabled the list holds 23 codes, so an asteroid is drawn with chance
		// 6/23 and a bonus with 2/23. With none enabled the list is empty and nothing spawns.
		_objectRandomList.Clear();

		if (_spawnAsteroidFlag)
		{
			_objectRandomList.AddRange(new List<int>{1, 1, 1, 1, 1, 1});
		}

		if (_spawnBonusFlag)
		{
			_objectRandomList.AddRange(new List<int>{2, 2});
		}

		if (_spawnBombFlag)
		{
			_objectRandomList.AddRange(new List<int>{3, 3, 3, 3});
		}

		if (_spawnRocketFlag)
		{
			_objectRandomList.AddRange(new List<int>{4, 4, 4});
		}
		
		if (_spawnCrystalFlag)
		{
			_objectRandomList.AddRange(new List<int>{5, 5, 5, 5, 5});
		}
		
		if (_spawnBoneFlag)
		{
			_objectRandomList.AddRange(new List<int>{6, 6, 6});
		}

		CurrentSpawnShootType = spawnShootType;
		CurrentSpawnType = spawnType;

		// The LINES sweep is chosen with even odds.
		if (CurrentSpawnShootType == SpawnShootType.LINES && Random.Range(0, 2) == 1)
		{
			_moveLineSpawnerFlag = true;
		}
		else
		{
			_moveLineSpawnerFlag = false;
		}
	}

	/// <summary>
	/// Only stops new spawning; spawned objects stay in play and in _existingSpaceObjects. For
	/// PAUSE, _currentSpaceObjects is kept until SpawnPause releases the held wave.
	/// </summary>
	public void StopSpawn()
	{
        IsSpawning = false;

		if (CurrentSpawnShootType != SpawnShootType.PAUSE)
		{
			_currentSpaceObjects.Clear();
		}
	}

	/// <summary>
	/// Asks each live asteroid, bomb, rocket and crystal to blow up and drops entries that are
	/// already destroyed. Bones and bonuses are not touched.
	/// </summary>
	public void BlowUpEverything()
	{
		for (int i = _currentAsteroids.Count - 1; i >= 0; i--)
		{
			if (_currentAsteroids[i] != null)
			{
				_currentAsteroids[i].GetComponent<AsteroidScript>().BlowUp();
			}
			else
			{
				// Walking back from the end, neither this removal nor BlowUp's own skips an entry.
				_currentAsteroids.Remove(_currentAsteroids[i]);
			}
		}
		
		for (int i = _currentBombs.Count - 1; i >= 0; i--)
		{
			if (_currentBombs[i] != null)
			{
				_currentBombs[i].GetComponent<BombScript>().BlowUp(true);
			}
			else
			{
				_currentBombs.Remove(_currentBombs[i]);
			}
		
		}
		
		for (int i = _currentRockets.Count - 1; i >= 0; i--)
		{
			if (_currentRockets[i] != null)
			{
				_currentRockets[i].GetComponent<RocketScript>().BlowUp();
			}
			else
			{
				_currentRockets.Remove(_currentRockets[i]);
			}
		}
		
		for (int i = _currentCrystals.Count - 1; i >= 0; i--)
		{
			if (_currentCrystals[i] != null)
			{
				_currentCrystals[i].GetComponent<CrystalScript>().BlowUp();
			}
			else
			{
				_currentCrystals.Remove(_currentCrystals[i]);
			}
		}
	}
	
	/// <summary>
	/// Destroys every tracked object, including ones held in a pause wave, and empties the shared
	/// and per-type lists, so the bonus switches find no destroyed entries.
	/// </summary>
	public void ClearSpaceObjects()
	{
		// Destroy takes effect at the end of the frame, while the lists are emptied at once.
		for (int i = 0; i < _existingSpaceObjects.Count; i++)
		{
			Destroy(_existingSpaceObjects[i]);
		}
		
        _currentSpaceObjects.Clear();
        _existingSpaceObjects.Clear();
        _currentBones.Clear();
        _currentAsteroids.Clear();
        _currentCrystals.Clear();
        _currentBonuses.Clear();
        _currentBombs.Clear();
        _currentRockets.Clear();
    }

	/// <summary>
	/// Each Delete method removes an object from both shared lists and its per-type list. An object
	/// that is not present is ignored, so a repeated call has no effect.
	/// </summary>
	public void DeleteBone(GameObject b)
	{
        _existingSpaceObjects.Remove(b);
        _currentSpaceObjects.Remove(b);
        _currentBones.Remove(b);
	}

	public void DeleteBonusObject(GameObject b)
	{
        _existingSpaceObjects.Remove(b);
        _currentSpaceObjects.Remove(b);
        _currentBonuses.Remove(b);
	}
	
	public void DeleteAsteroid(GameObject a)
	{
        _existingSpaceObjects.Remove(a);
        _currentSpaceObjects.Remove(a);
        _currentAsteroids.Remove(a);
	}
	
	public void DeleteBomb(GameObject a)
	{
        _existingSpaceObjects.Remove(a);
        _currentSpaceObjects.Remove(a);
        _currentBombs.Remove(a);
	}

	public void DeleteRocket(GameObject a)
	{
        _existingSpaceObjects.Remove(a);
        _currentSpaceObjects.Remove(a);
        _currentRockets.Remove(a);
	}
	
	public void DeleteCrystal(GameObject a)
	{
        _existingSpaceObjects.Remove(a);
        _currentSpaceObjects.Remove(a);
        _currentCrystals.Remove(a);
	}

	/// <summary>
	/// The flag makes later spawns start slowed. Existing objects are called without a null check,
	/// so destroyed objects must already have been removed through a Delete method.
	/// </summary>
	public void OnSlowMoActivated()
	{
		_slowMoFlag = true;
		foreach (GameObject a in _existingSpaceObjects)
		{
            a.GetComponent<SpaceObjectScript>().OnSlowMoActivated();
		}
	}

	public void OnSlowMoDeactivated()
	{
		_slowMoFlag = false;
		foreach (GameObject a in _existingSpaceObjects)
		{
            a.GetComponent<SpaceObjectScript>().OnSlowMoDeactivated();
		}
	}

	/// <summary>
	/// Destroyed entries are skipped. Bonuses are never given balloons, either here or at spawn.
	/// </summary>
	public void OnBalloonsActivated()
	{
		_balloonsFlag = true;

		foreach (GameObject a in _currentAsteroids)
		{
			if (a != null)
			{
                a.GetComponent<AsteroidScript>().OnBalloonsActivated();
			}
		}

		foreach (GameObject a in _currentBombs)
		{
			if (a != null)
			{
                a.GetComponent<BombScript>().OnBalloonsActivated();
			}
		}

		foreach (GameObject a in _currentRockets)
		{
			if (a != null)
			{
                a.GetComponent<RocketScript>().OnBalloonsActivated();
			}
		}

		foreach (GameObject a in _currentBones)
		{
			if (a != null)
			{
                a.GetComponent<BoneScript>().OnBalloonsActivated();
			}
		}
		
		foreach (GameObject a in _currentCrystals)
		{
			if (a != null)
			{
                a.GetComponent<CrystalScript>().OnBalloonsActivated();
			}
		}
    }

	public void OnBalloonsDeactivated()
	{
		_balloonsFlag = false;

		foreach (GameObject a in _currentAsteroids)
		{
			if (a != null)
			{
                a.GetComponent<AsteroidScript>().OnBalloonsDeactivated();
			}
		}

		foreach (GameObject a in _currentBombs)
		{
			if (a != null)
			{
                a.GetComponent<BombScript>().OnBalloonsDeactivated();
			}
		}

		foreach (GameObject a in _currentRockets)
		{
			if (a != null)
			{
                a.GetComponent<RocketScript>().OnBalloonsDeactivated();
			}
		}

		foreach (GameObject a in _currentBones)
		{
			if (a != null)
			{
                a.GetComponent<BoneScript>().OnBalloonsDeactivated();
			}
		}
		
		foreach (GameObject a in _currentCrystals)
		{
			if (a != null)
			{
                a.GetComponent<CrystalScript>().OnBalloonsDeactivated();
			}
		}
	}
	
	/// <summary>
	/// Bones already in play get strength 2 whatever the upgrade level, while bones spawned later
	/// use 2 + level - 1. There is no null check, so the bone list must contain only live objects.
	/// </summary>
	public void OnMagnetSwitchState(bool state)
	{
		_magnetFlag = state;

		foreach (GameObject a in _currentBones)
		{
            a.GetComponent<BoneScript>().OnMagnetSwitchedState(state, 2);
		}
	}
	
	public void OnAntiMagnetSwitchState(bool state)
	{
		_antiMagnetFlag = state;
		
		foreach (GameObject a in _currentBones)
		{
            a.GetComponent<BoneScript>().OnAntiMagnetSwitchedState(state);
		}
	}
	
	/// <summary>
	/// Bones already in play get the multiplier value current at switch time; later bones get the
	/// value current when they spawn.
	/// </summary>
	public void OnScoreMultiplierSwitchState(bool state)
	{
		_scoreMultiplierFlag = state;
		if (state)
		{
			foreach (GameObject a in _currentBones)
			{
				a.GetComponent<BoneScript>().OnScoreMultiplierActivated(GameHandler.Instance.ScoreMultiplier);
			}
		}
		else
		{
			foreach (GameObject a in _currentBones)
			{
				a.GetComponent<BoneScript>().OnScoreMultiplierDeactivated();
			}	
		}
	}
	
	/// <summary>
	/// Counts the session's objects. After StopSpawn this drops to 0, except for PAUSE, where it
	/// waits for the held wave's release.
	/// </summary>
	public int CheckSpaceObjectsCount()
	{
		return _currentSpaceObjects.Count;
	}
	
	/// <summary>
	/// True only when the current session can draw rockets, that is, when the rocket flag was
	/// enabled at StartSpawn.
	/// </summary>
	public bool CheckForRockets()
	{
		if (_objectRandomList.Contains(4))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

    public int GetExistingSpaceObjectsCount()
    {
        return _existingSpaceObjects.Count;
    }

	/// <summary>
	/// Finds the object nearest Belka by linear scan, with ties keeping the earliest, and places
	/// eight corner segments around its screen position. Nothing is updated when no object exists.
	/// </summary>
	public void CheckNearestSpaceObject()
	{
		if (_existingSpaceObjects.Count > 0)
		{
			float d;
			float minDistance = Mathf.Infinity;
			int index = 0;
			for (int i = 0; i < _existingSpaceObjects.Count; i++)
			{
				d = Vector3.Distance(GameHandler.Instance.Belka.transform.position, _existingSpaceObjects[i].transform.position);
				if (d < minDistance)
				{
					minDistance = d;
					index = i;
				}
			}
		
		
			// The half-size shrinks with depth: Screen.height 1080, _frameSize 80 and depth 400
			// give s = 216. The box then spans 432 pixels, and each corner segment is 108 pixels
			// long.
			float s = Screen.height * _frameSize / Camera.main.transform.InverseTransformPoint(_existingSpaceObjects[index].transform.position).z;
			Vector3 c = Camera.main.WorldToScreenPoint(_existingSpaceObjects[index].transform.position);
			// Screen coordinates grow upward, so c.y + s is the top edge.
			Rect r = new Rect(c.x - s, c.y + s, s * 2, s * 2);
			_frame.MakeRect(r);
			
			// Pairs [0,1] mark the top-left corner, [2,3] top-right, [4,5] bottom-left and [6,7]
			// bottom-right. In each pair the first segment runs horizontally inward and the second
			// vertically inward, each half a side long.
			_frameLines[0].points2 = new Vector2[2] {new Vector2(c.x - s, c.y + s), new Vector2(c.x - s + s / 2, c.y + s)};
			_frameLines[1].points2 = new Vector2[2] {new Vector2(c.x - s, c.y + s), new Vector2(c.x - s, c.y + s - s / 2)};
			
			_frameLines[2].points2 = new Vector2[2] {new Vector2(c.x + s, c.y + s), new Vector2(c.x + s - s / 2, c.y + s)};
			_frameLines[3].points2 = new Vector2[2] {new Vector2(c.x + s, c.y + s), new Vector2(c.x + s, c.y + s - s / 2)};
			
			_frameLines[4].points2 = new Vector2[2] {new Vector2(c.x - s, c.y - s), new Vector2(c.x - s + s / 2, c.y - s)};
			_frameLines[5].points2 = new Vector2[2] {new Vector2(c.x - s, c.y - s), new Vector2(c.x - s, c.y - s + s / 2)};
			
			_frameLines[6].points2 = new Vector2[2] {new Vector2(c.x + s, c.y - s), new Vector2(c.x + s - s / 2, c.y - s)};
			_frameLines[7].points2 = new Vector2[2] {new Vector2(c.x + s, c.y - s), new Vector2(c.x + s, c.y - s + s / 2)};
			
			foreach (VectorLine line in _frameLines)
			{
				line.Draw();
			}
		}
	}
	
	/// <summary>
	/// Shows or hides only the eight corner segments; _frame is not changed.
	/// </summary>
	public void SetFrameActive(bool state)
	{
		bool actv;

		if (state)
		{
			actv = true;
		}
		else
		{
			actv = false;
		}
		
		foreach (VectorLine line in _frameLines)
		{
			line.active = actv;
		}
	}

	/// <summary>
	/// Spawns a single rocket, with a siren, outside the pick list and regardless of IsSpawning,
	/// but only while _currentRockets is empty. A rocket blocks the next one until DeleteRocket or
	/// ClearSpaceObjects removes it. Aiming and jitter match SUPERCHAOTIC.
	/// </summary>
	public void SpawnRocket()
	{
		if (_currentRockets.Count == 0)
		{
			AudioManager.instance.PlaySFX(SFXClips.Siren);
			
			transform.forward = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
			Vector3 position = transform.parent.InverseTransformPoint(SpawnPoint.position);		
			Vector3 spawnForward = SpawnPoint.forward;
			spawnForward += new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f), Random.Range(-0.4f, 0.4f));
								
			GameObject go = Instantiate(_availableRockets[Random.Range(0, _availableRockets.Count)], Vector3.zero, Quaternion.identity) as GameObject;
			
			Transform trans = go.transform;
			
			trans.parent = GameHandler.Instance.Belka.transform.parent;
			trans.localPosition = position;
			
			trans.forward = spawnForward;
			
			if (_balloonsFlag)
			{
				go.GetComponent<RocketScript>().OnBalloonsActivated();
			}
			
			SpaceObjectScript spaceObj = go.GetComponent<SpaceObjectScript>();
			spaceObj.Appear();
			// Like the other rocket spawns, this uses Move without a speed argument.
			spaceObj.Move(_distance);
			
			if (_slowMoFlag)
			{
				spaceObj.OnSlowMoActivated();
			}
			
			_currentRockets.Add(go);
			_existingSpaceObjects.Add(go);
			_currentSpaceObjects.Add(go);
		}
	}
}
