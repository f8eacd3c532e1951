// Stand-in for the NGUI UI kit: the drawable parts (UIRect, UIWidget, UILabel, UISprite,
// UISpriteData, UIPanel, UIStretch, UIProgressBar). Nothing is drawn; the values are kept.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: alpha and the four anchors.</summary>
public abstract partial class UIRect : MonoBehaviour
{
	[System.Serializable]
	public partial class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public abstract float alpha { get; set; }

	public Transform cachedTransform { get { return transform; } }
	public GameObject cachedGameObject { get { return gameObject; } }
}

public partial class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
}

public partial class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }
}

public partial class UISpriteData
{
	public string name = "Sprite";
	public int x, y, width, height;
}

public partial class UISprite : UIWidget
{
	public string spriteName;
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// <summary>There is no atlas art: the sprite's data is its name at the widget's current size.</summary>
	public UISpriteData GetAtlasSprite()
	{
		UISpriteData d = new UISpriteData();
		d.name = spriteName;
		d.width = width;
		d.height = height;
		return d;
	}
}

public partial class UIPanel : UIRect
{
	float mAlpha = 1f;
	float mWidth, mHeight;

	/// <summary>Offset of the clipped area, moved by scroll views.</summary>
	public Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>Size of the panel's area; unless set, the screen's size.</summary>
	public float width { get { return mWidth > 0f ? mWidth : Screen.width; } set { mWidth = value; } }
	public float height { get { return mHeight > 0f ? mHeight : Screen.height; } set { mHeight = value; } }

	/// <summary>Corners of the area in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = clipOffset.x - width * 0.5f, x1 = clipOffset.x + width * 0.5f;
			float y0 = clipOffset.y - height * 0.5f, y1 = clipOffset.y + height * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}
}

/// <summary>Sizes this object's widget from the container's widget or panel when a style is set.</summary>
public partial class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both }

	public GameObject container;
	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	void Update()
	{
		if (style == Style.None || container == null) return;
		UIWidget w = GetComponent<UIWidget>();
		if (w == null) return;
		UIWidget cw = container.GetComponent<UIWidget>();
		UIPanel cp = container.GetComponent<UIPanel>();
		float cwidth = cw != null ? cw.width : cp != null ? cp.width : Screen.width;
		float cheight = cw != null ? cw.height : cp != null ? cp.height : Screen.height;
		if (style != Style.Vertical) w.width = Mathf.RoundToInt(cwidth * relativeSize.x);
		if (style != Style.Horizontal) w.height = Mathf.RoundToInt(cheight * relativeSize.y);
	}
}

/// <summary>A 0..1 bar; a UISprite foreground shows the value as its fillAmount.</summary>
public partial class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			ForceUpdate();
			UIProgressBar before = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = before;
		}
	}

	public void ForceUpdate()
	{
		UISprite s = foregroundWidget as UISprite;
		if (s != null) s.fillAmount = mValue;
	}
}
