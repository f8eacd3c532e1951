// Stand-in for the NGUI UI kit: input and interaction (UICamera, UIButton, UIEventTrigger,
// UIJoystick, UIScrollView, UIGrid, NGUITools). There is no raycasting of the screen: a host or a
// test says which object is touched (UICamera.Press/Drag/Release/Tap), and the object receives the
// OnPress/OnDrag/OnClick messages that NGUI's UICamera would send it.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public partial class UICamera : MonoBehaviour
{
	/// <summary>The state of one finger (or the mouse).</summary>
	public partial class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject pressed;
		public bool dragStarted;
	}

	static Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	/// <summary>Id of the touch being handled (or last handled).</summary>
	public static int currentTouchID = -1;
	/// <summary>The touch being handled (or last handled).</summary>
	public static MouseOrTouch currentTouch;
	/// <summary>Where the last press hit; Tap and Press set its point to the touched object's position.</summary>
	public static RaycastHit lastHit;
	public static Vector2 lastTouchPosition;
	/// <summary>A release sends OnClick only if the touch moved less than this (screen pixels) in all.</summary>
	public static float dragThreshold = 10f;

	/// <summary>The touch with this id, created at (0,0) if unknown. Its pos is settable input.</summary>
	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch t;
		if (!mTouches.TryGetValue(id, out t)) { t = new MouseOrTouch(); mTouches[id] = t; }
		return t;
	}

	public static void RemoveTouch(int id) { mTouches.Remove(id); }

	static MouseOrTouch Begin(int touchID)
	{
		currentTouchID = touchID;
		currentTouch = GetTouch(touchID);
		return currentTouch;
	}

	/// <summary>True if a touch could hit go: active, collider (if any) enabled, UIButton (if any) enabled.</summary>
	public static bool IsTouchable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider c = go.GetComponent<Collider>();
		if (c != null && !c.enabled) return false;
		UIButton b = go.GetComponent<UIButton>();
		return b == null || b.isEnabled;
	}

	/// <summary>Finger touchID goes down on go at screen position pos: sends OnPress(true).
	/// Returns false (and sends nothing) if go cannot be touched.</summary>
	public static bool Press(GameObject go, Vector2 pos, int touchID = 0)
	{
		MouseOrTouch t = Begin(touchID);
		t.pos = t.lastPos = lastTouchPosition = pos;
		t.delta = t.totalDelta = Vector2.zero;
		t.dragStarted = false;
		t.pressed = null;
		if (!IsTouchable(go)) return false;
		t.pressed = go;
		RaycastHit hit = new RaycastHit();
		hit.point = go.transform.position;
		lastHit = hit;
		Notify(go, "OnPress", true);
		return true;
	}

	/// <summary>Finger touchID moves to pos: updates the touch and sends OnDrag(delta) to the pressed object.</summary>
	public static void Drag(Vector2 pos, int touchID = 0)
	{
		MouseOrTouch t = Begin(touchID);
		t.lastPos = t.pos;
		t.pos = lastTouchPosition = pos;
		t.delta = t.pos - t.lastPos;
		t.totalDelta += t.delta;
		if (t.totalDelta.magnitude >= dragThreshold) t.dragStarted = true;
		if (t.pressed != null && t.delta != Vector2.zero) Notify(t.pressed, "OnDrag", t.delta);
	}

	/// <summary>Finger touchID lifts: sends OnPress(false), then OnClick unless the touch was dragged.</summary>
	public static void Release(int touchID = 0)
	{
		MouseOrTouch t = Begin(touchID);
		GameObject go = t.pressed;
		t.pressed = null;
		t.delta = Vector2.zero;
		if (go == null) return;
		Notify(go, "OnPress", false);
		if (!t.dragStarted && IsTouchable(go)) Notify(go, "OnClick", null);
	}

	/// <summary>A tap on go: Press then Release at the touch's current position. Returns false if go cannot be touched.</summary>
	public static bool Tap(GameObject go, int touchID = 0) { return Tap(go, GetTouch(touchID).pos, touchID); }

	public static bool Tap(GameObject go, Vector2 pos, int touchID = 0)
	{
		if (!Press(go, pos, touchID)) return false;
		Release(touchID);
		return true;
	}

	/// <summary>Calls the method funcName on every script of an active go, as Unity's SendMessage does:
	/// with arg when the method takes one parameter, else with none.</summary>
	public static void Notify(GameObject go, string funcName, object arg)
	{
		if (!NGUITools.GetActive(go)) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = FindMessage(mb.GetType(), funcName, arg);
			if (m == null) continue;
			try { m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { arg } : null); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	static MethodInfo FindMessage(Type type, string name, object arg)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in t.GetMethods(flags))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
				if (ps.Length == 0) none = m;
			}
			if (none != null) return none;
		}
		return null;
	}
}

/// <summary>A button: OnClick (sent by a tap) runs the onClick list while the button is enabled.</summary>
public partial class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mDisabled;

	/// <summary>Setting it also switches the collider, as NGUI does, so taps stop reaching the button.</summary>
	public bool isEnabled
	{
		get { return enabled && !mDisabled; }
		set
		{
			mDisabled = !value;
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
		}
	}

	public void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>Runs its onClick list on OnClick (sent by a tap).</summary>
public partial class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public void OnClick()
	{
		if (current != null) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>A touch joystick. position is the stick's deflection, within the unit circle: the
/// touch's offset from where it went down divided by radius. Set it directly, or press/drag the
/// joystick's object with UICamera. A tap (no drag) raises OnJoystickClicked; a release re-centres.</summary>
public partial class UIJoystick : MonoBehaviour
{
	public Vector2 position;
	/// <summary>Touch offset in screen pixels that gives full deflection.</summary>
	public float radius = 100f;

	public event Action OnJoystickClicked;

	bool mPressed;
	int mTouchID;
	Vector2 mStart;

	void OnPress(bool isDown)
	{
		if (isDown)
		{
			mPressed = true;
			mTouchID = UICamera.currentTouchID;
			mStart = UICamera.GetTouch(mTouchID).pos;
		}
		else Reset();
	}

	void OnDrag(Vector2 delta)
	{
		if (!mPressed) return;
		Vector2 off = (UICamera.GetTouch(mTouchID).pos - mStart) / radius;
		position = off.magnitude > 1f ? off.normalized : off;
	}

	void OnClick()
	{
		if (OnJoystickClicked != null) OnJoystickClicked();
	}

	public void Reset()
	{
		mPressed = false;
		position = Vector2.zero;
	}
}

/// <summary>A scrolled area: moves its UIPanel's transform and shifts the panel's clipOffset back,
/// so the content moves inside a fixed view. One screen pixel of drag is one unit.</summary>
public partial class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	/// <summary>Units moved per unit of scroll-wheel delta.</summary>
	public float scrollWheelFactor = 100f;

	UIPanel mPanel;
	bool mStartKnown;
	Vector3 mStartPos;
	Vector2 mStartClip;
	bool mPressed;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) { mPanel = GetComponent<UIPanel>(); if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>(); }
			return mPanel;
		}
	}

	public bool canMoveHorizontally { get { return movement != Movement.Vertical; } }
	public bool canMoveVertically { get { return movement != Movement.Horizontal; } }
	public bool isDragging { get { return mPressed; } }

	void RememberStart()
	{
		if (mStartKnown) return;
		mStartKnown = true;
		mStartPos = panel.cachedTransform.localPosition;
		mStartClip = panel.clipOffset;
	}

	/// <summary>Back to where the view first was.</summary>
	public void ResetPosition()
	{
		RememberStart();
		panel.cachedTransform.localPosition = mStartPos;
		panel.clipOffset = mStartClip;
	}

	public void MoveRelative(Vector3 relative)
	{
		RememberStart();
		panel.cachedTransform.localPosition += relative;
		Vector2 co = panel.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		panel.clipOffset = co;
	}

	public void Press(bool pressed)
	{
		if (pressed && !(enabled && NGUITools.GetActive(gameObject))) return;
		mPressed = pressed;
	}

	/// <summary>Moves by the current touch's last delta (UICamera.currentTouch) along the allowed axes.</summary>
	public void Drag()
	{
		if (!mPressed || !enabled || UICamera.currentTouch == null) return;
		Vector2 d = UICamera.currentTouch.delta;
		MoveRelative(new Vector3(canMoveHorizontally ? d.x : 0f, canMoveVertically ? d.y : 0f, 0f));
	}

	public void Scroll(float delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		float d = delta * scrollWheelFactor;
		MoveRelative(canMoveHorizontally ? new Vector3(d, 0f, 0f) : new Vector3(0f, d, 0f));
	}
}

/// <summary>Lays out its (active) children in cells, in child order.</summary>
public partial class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	void Start() { Reposition(); }

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		Transform t = transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			Transform c = t.GetChild(i);
			if (!hideInactive || c.gameObject.activeSelf) list.Add(c);
		}
		return list;
	}

	/// <summary>Parents the transform to the grid as its last child.</summary>
	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		trans.SetAsLastSibling();
	}

	public void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList())
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

public static partial class NGUITools
{
	/// <summary>Instantiates prefab under parent with local position 0, no rotation, scale 1 and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Unparents a GameObject at once (so it leaves its parent's children now) and destroys it.</summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	/// <summary>A random int from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return UnityEngine.Random.Range(min, max + 1);
	}
}
