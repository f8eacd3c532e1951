// Stand-in for Vectrosity (the line-drawing add-on): a VectorLine keeps its name, points, material,
// width, colour and active flag, and owns a GameObject (vectorObject) with a MeshRenderer carrying
// the material. There is no screen, so the Draw calls are no-ops.
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public enum Joins { Fill, Weld, None }

    public partial class VectorLine
    {
        public string name;
        public Vector2[] points2;
        public Vector3[] points3;
        public Material material;
        public float lineWidth;
        public LineType lineType;
        public Joins joins = Joins.None;
        public float capLength;
        public Color color = Color.white;
        public GameObject vectorObject;

        bool activeValue = true;
        public bool active
        {
            get => activeValue;
            set { activeValue = value; if (vectorObject != null) vectorObject.SetActive(value); }
        }

        public VectorLine(string name, Vector2[] points, Material material, float width)
            : this(name, points, material, width, LineType.Discrete) { }

        public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType)
        {
            points2 = points;
            Init(name, material, width, lineType);
        }

        public VectorLine(string name, Vector3[] points, Material material, float width)
            : this(name, points, material, width, LineType.Discrete) { }

        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
        {
            points3 = points;
            Init(name, material, width, lineType);
        }

        void Init(string name, Material material, float width, LineType lineType)
        {
            this.name = name;
            this.material = material;
            lineWidth = width;
            this.lineType = lineType;
            vectorObject = new GameObject("Vector " + name);
            var r = vectorObject.AddComponent<MeshRenderer>();
            if (material != null) r.material = material;
        }

        /// <summary>Sets the 2D points to the rectangle's outline (four corners, closed), as a segment list.</summary>
        public void MakeRect(Rect rect)
        {
            var a = new Vector2(rect.xMin, rect.yMin);
            var b = new Vector2(rect.xMax, rect.yMin);
            var c = new Vector2(rect.xMax, rect.yMax);
            var d = new Vector2(rect.xMin, rect.yMax);
            var pts = new[] { a, b, b, c, c, d, d, a };
            if (points2 != null && points2.Length == pts.Length) pts.CopyTo(points2, 0);
            else points2 = pts;
        }

        public void Draw() { }
        public void Draw3D() { }
        /// <summary>
        /// Vectrosity's Draw3DAuto makes the line redraw itself every frame from then on; this stub
        /// registers nothing, so no later frame draws it either.
        /// </summary>
        public void Draw3DAuto() { }

        public static void Destroy(ref VectorLine line)
        {
            if (line != null && line.vectorObject != null) Object.Destroy(line.vectorObject);
            line = null;
        }
    }
}
