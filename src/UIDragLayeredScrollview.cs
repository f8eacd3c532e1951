using UnityEngine;

/// <summary>
/// Attaching this script to a child of scroll views will make the scroll views draggable by that object.
/// </summary>

public class UIDragLayeredScrollview : MonoBehaviour
{
    /// <summary>
    /// Every listed scroll view receives the same press, drag and scroll, so they move as layers
    /// together.
    /// </summary>
    public UIScrollView[] ScrollViews;
    
	Transform mTrans;
	UIScrollView mScroll;
	bool mAutoFind = false;
	bool mStarted = false;

	void OnEnable () { mTrans = transform; }

	void Start () {
		mStarted = true;
	}

	/// <summary>
	/// Start the drag event.
	/// </summary>

	void OnPress (bool pressed) {
        foreach (var scrollView in ScrollViews) {
            // Null entries are skipped, and presses are ignored while this component is disabled
            // or inactive.
            if (scrollView && enabled && NGUITools.GetActive(gameObject))
                scrollView.Press(pressed);
        }
	}

	/// <summary>
	/// Forward the drag to the scroll views.
	/// </summary>

	void OnDrag (Vector2 delta) {
        foreach (var scrollView in ScrollViews) {
            // Drag reads the current touch from the scroll view itself, so delta is not passed on.
            if (scrollView && NGUITools.GetActive(this))
                scrollView.Drag();
        }
	}

	void OnScroll (float delta) {
        foreach (var scrollView in ScrollViews) {
            if (scrollView && NGUITools.GetActive(this))
                scrollView.Scroll(delta);
        }
    }
}
