/*
 * Cross-fades a layer of cloud sprites whenever the segment color changes. OnSegmentChange spawns
 * CloudsCount fresh clouds in the new color at zero alpha and starts the fade; Update then lowers
 * the old clouds' tint alpha and raises the new ones' by the same step each frame. When the old
 * alpha reaches zero the old clouds are destroyed and the new set becomes current; on the first
 * change, with no old set, the fade ends once the new alpha reaches 0.05.
 */
using System.Collections.Generic;
using UnityEngine;

public class CloudPlaneScript : MonoBehaviour
{
    public int CloudsCount;
    public GameObject Cloud;
    private Color _oldColor;
    private Color _currentColor;
    private Color _endColor;
    /// <summary>
    /// Alpha change per second; at 0.02 a fade between 0 and the 0.05 target takes 2.5 seconds.
    /// </summary>
    private float _changeSpeed = 0.02f;

    private float _oldAlpha;
    private float _currentAlpha;
    /// <summary>
    /// Set by OnSegmentChange and cleared when a fade finishes; Update does nothing while it is
    /// false.
    /// </summary>
    private bool _changeColorFlag;

    /// <summary>
    /// The visible set that fades out; _newClouds is the set fading in, merged into this list when
    /// a fade ends.
    /// </summary>
    private List<GameObject> _currentClouds;
    private List<GameObject> _newClouds; 

	void Awake()
	{
        _currentClouds = new List<GameObject>();
	    _newClouds = new List<GameObject>();
	}

	void Update()
	{
	    if (_changeColorFlag)
	    {
            // Both alphas move by the same step, so the old set fades out exactly as fast as the
            // new one fades in; only the alpha channel is rebuilt, keeping each set's own color.
            _oldAlpha = _oldColor.a - _changeSpeed*Time.deltaTime;
            _currentAlpha = _currentColor.a + _changeSpeed * Time.deltaTime;
            
            // With no old set, the end is decided by the new alpha alone; below 0.05 control falls
            // through to the shared step at the bottom.
            if (_currentClouds.Count == 0)
            {
                if (_currentAlpha >= .05f)
                {
                    _changeColorFlag = false;
                    // Clamped so the stored alpha is exactly 0.05 even when the step overshoots.
                    _currentAlpha = .05f;
                    
                    _oldColor = new Color(_oldColor.r, _oldColor.g, _oldColor.b, _oldAlpha);
                    _currentColor = new Color(_currentColor.r, _currentColor.g, _currentColor.b, _currentAlpha);

                    
                    foreach (var cloud in _currentClouds)
                    {
                        cloud.renderer.material.SetColor("_TintColor", _oldColor);
                    }
                    foreach (var cloud in _newClouds)
                    {
                        cloud.renderer.material.SetColor("_TintColor", _currentColor);
                    }

                    _currentClouds.AddRange(_newClouds);
                    _newClouds.Clear();
                    return;
                }

            }
            else if (_oldAlpha <= 0)
            {
                // The old set is fully transparent: starting from 0.05 this happens after about
                // 2.5 seconds, when the new alpha is near 0.05 and is snapped to it.
                _changeColorFlag = false;
                _oldAlpha = 0;
                _currentAlpha = .05f;

                _oldColor = new Color(_oldColor.r, _oldColor.g, _oldColor.b, _oldAlpha);
                _currentColor = new Color(_currentColor.r, _currentColor.g, _currentColor.b, _currentAlpha);

                foreach (var cloud in _currentClouds)
                {
                    cloud.renderer.material.SetColor("_TintColor", _oldColor);
                }
                foreach (var cloud in _newClouds)
                {
                    cloud.renderer.material.SetColor("_TintColor", _currentColor);
                }

                // Old clouds are destroyed before the lists swap, so _currentClouds then holds
                // only the new set.
                for (int i = 0; i < _currentClouds.Count; i++)
                {
                    Destroy(_currentClouds[i].gameObject);
                }
                _currentClouds.Clear();
                _currentClouds.AddRange(_newClouds);
                _newClouds.Clear();

                return;
            }

            // Mid-fade step: writing the alphas back into the colors makes the next frame continue
            // from here.
            _oldColor = new Color(_oldColor.r, _oldColor.g, _oldColor.b, _oldAlpha);
            _currentColor = new Color(_currentColor.r, _currentColor.g, _currentColor.b, _currentAlpha);

            foreach (var cloud in _currentClouds)
            {
                cloud.renderer.material.SetColor("_TintColor", _oldColor);
            }
            foreach (var cloud in _newClouds)
            {
                cloud.renderer.material.SetColor("_TintColor", _currentColor);
            }
	    }
	}

    public void OnSegmentChange(Color color)
    {
        _oldColor = _currentColor;
        // New clouds start invisible at alpha 0 and fade in from Update.
        _currentColor = new Color(color.r, color.g, color.b, 0);
        _changeColorFlag = true;
        for (var i = 0; i < CloudsCount; i++)
        {
            var newCloud = Instantiate(Cloud, Vector3.zero, Quaternion.identity) as GameObject;
            newCloud.transform.parent = transform;
            // Random placement in the plane's local space: x from -1 to 1, z from -0.5 to 2.5, y
            // at 0.
            newCloud.transform.localPosition = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-0.5f, 2.5f));
            var scale = Random.Range(1f, 5f);
            // Zero z scale keeps the sprite flat; x and y share one random factor from 1 to 5.
            newCloud.transform.localScale = new Vector3(scale, scale, 0);
            // Tilted 90 degrees about x with a random angle about y, so clouds lie on the plane at
            // varied angles.
            newCloud.transform.localEulerAngles = new Vector3(90,Random.Range(0, 360), 0);
            
            // Tint is applied at once at alpha 0, so a new cloud stays invisible until Update
            // raises it.
            newCloud.renderer.material.SetColor("_TintColor", _currentColor);
                _newClouds.Add(newCloud);
        }
    }
}
