/*
 * Stops and clears this object's particle system while its renderer is seen by no camera, and
 * plays it again once it becomes visible. RendererIsOff records the current state, so each change
 * of visibility acts only once. The object needs both a renderer and a particle system.
 */
using UnityEngine;

public class TurnOffRendererScript : MonoBehaviour
{
    public bool RendererIsOff;
    Renderer _renderer;
    ParticleSystem _psystem;
    // Use this for initialization
    void Awake()
    {
        RendererIsOff = false;
        _renderer = renderer;
        _psystem = particleSystem;
    }

    // Update is called once per frame
    void Update()
    {
        if (!RendererIsOff && !_renderer.isVisible)
        {
            RendererIsOff = true;
            _psystem.Stop();
            _psystem.Clear();
        }
        else if (RendererIsOff && _renderer.isVisible)
        {
            RendererIsOff = false;
            _psystem.Play();
        }
    }
}
