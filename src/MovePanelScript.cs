/*
 * Slides the first child widget in or out by changing its four anchor offsets while keeping each
 * relative anchor factor. Awake records the offsets set in the editor, Appear zeroes them so the
 * widget fits its anchor targets, and Disappear restores the recorded values.
 */
using UnityEngine;

public class MovePanelScript : MonoBehaviour
{
    /// <summary>
    /// Recorded absolute offsets packed as left, right, bottom and top in x, y, z and w.
    /// </summary>
    private Vector4 _initialAnchors;
    private UIWidget _container;



    private void Awake()
    {
        _container = transform.GetChild(0).GetComponent<UIWidget>();

        _initialAnchors.x = _container.leftAnchor.absolute;
        _initialAnchors.y = _container.rightAnchor.absolute;
        _initialAnchors.z = _container.bottomAnchor.absolute;
        _initialAnchors.w = _container.topAnchor.absolute;
    }

    public void Appear()
    {
        _container = transform.GetChild(0).GetComponent<UIWidget>();

        _container.leftAnchor.Set(_container.leftAnchor.relative, 0);
        _container.rightAnchor.Set(_container.rightAnchor.relative, 0);
        _container.bottomAnchor.Set(_container.bottomAnchor.relative, 0);
        _container.topAnchor.Set(_container.topAnchor.relative, 0);
    }

    public void Disappear()
    {
        _container.leftAnchor.Set(_container.leftAnchor.relative, _initialAnchors.x);
        _container.rightAnchor.Set(_container.rightAnchor.relative, _initialAnchors.y);
        _container.bottomAnchor.Set(_container.bottomAnchor.relative, _initialAnchors.z);
        _container.topAnchor.Set(_container.topAnchor.relative, _initialAnchors.w);
    }
}
