/*
 * Builds a receding line of wave prefabs under this object: one in Start, then one after each
 * random 0.01–0.1 s delay, until 20 exist.
 */
using UnityEngine;

public class PortalEffectScript : MonoBehaviour 
{
	public GameObject WavePrefab;

	private int _count = 20;
	private float _timer, _distance;
	private Vector3 _lastWavePosition;
	private int _currentCount;

	void Start () 
	{
		_lastWavePosition = Vector3.zero;

		SpawnWave();
	}

	void Update () 
	{
		if(_currentCount<_count)
		{
			// Every spawn sets a positive timer, so each wave schedules the next until the count
			// limit stops the chain.
			if(_timer>0)
			{
				_timer -= Time.deltaTime;
				
				if(_timer<=0)
				{
					SpawnWave();
				}
			}
		}
	}

	private void SpawnWave()
	{
		_currentCount++;

		_timer = Random.Range(0.01f, 0.1f);
		_distance = Random.Range(10f, 20f);
		
		GameObject go = Instantiate(WavePrefab) as GameObject;
		go.transform.parent = transform;
		// Each wave is offset from the previous one, not from the origin; e.g. distances 12 then
		// 15 place waves 12 and 27 units back.
		go.transform.localPosition = _lastWavePosition - transform.forward * _distance;
		_lastWavePosition = go.transform.localPosition;
	}
}
