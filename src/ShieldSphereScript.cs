/*
 * Builds a shield sphere mesh by subdividing an icosahedron and runs a timed show-then-blink
 * cycle. Init adds a MeshFilter and builds the mesh, sized to the SphereCollider radius. TurnOn
 * shows the shield for a given time; after three quarters of it, Update toggles the renderer every
 * 0.5 s, and after five toggles it hides the object and invokes the callback. E.g. time 8 gives 6
 * s solid, then 2.5 s of blinking.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ShieldSphereScript : MonoBehaviour 
{
	public MeshRenderer MainRenderer;

	private bool _isTurningOff;
	private int _count;
	private float _timer;
	private Action _callback;
	private float _turnOffTime;

	/// <summary>
	/// Shares one midpoint per edge: the smaller index goes in the high 32 bits and the larger in
	/// the low bits, so edges (5,11) and (11,5) give the same key and the vertex is created once.
	/// </summary>
	private int getMiddlePoint(int p1, int p2, ref List<Vector3> vertices, ref Dictionary<long, int> cache, float radius)
	{
		bool firstIsSmaller = p1 < p2;
		long smallerIndex = firstIsSmaller ? p1 : p2;
		long greaterIndex = firstIsSmaller ? p2 : p1;
		long key = (smallerIndex << 32) + greaterIndex;
		
		int ret;
		if (cache.TryGetValue(key, out ret))
		{
			return ret;
		}
		
		Vector3 point1 = vertices[p1];
		Vector3 point2 = vertices[p2];
		Vector3 middle = new Vector3
		(
			(point1.x + point2.x) / 2f, 
			(point1.y + point2.y) / 2f, 
			(point1.z + point2.z) / 2f
			);
		
		int i = vertices.Count;
		// The midpoint lies inside the sphere, so it is normalised and scaled back out to the
		// radius.
		vertices.Add(middle.normalized * radius);
		
		cache.Add(key, i);
		
		return i;
	}

	private void Create()
	{
		MeshFilter filter = gameObject.AddComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		mesh.Clear();
		
		List<Vector3> vertList = new List<Vector3>();
		Dictionary<long, int> middlePointIndexCache = new Dictionary<long, int>();
		
		int recursionLevel = 2;
		float radius = GetComponent<SphereCollider>().radius;
		// t is the golden ratio (about 1.618); the 12 points below are the corners of three
		// perpendicular golden rectangles, which form a regular icosahedron once normalised to the
		// radius.
		float t = (1f + Mathf.Sqrt(5f)) / 2f;
		
		vertList.Add(new Vector3(-1f, t,  0f).normalized * radius);
		vertList.Add(new Vector3( 1f, t,  0f).normalized * radius);
		vertList.Add(new Vector3(-1f,-t,  0f).normalized * radius);
		vertList.Add(new Vector3( 1f,-t,  0f).normalized * radius);

		vertList.Add(new Vector3( 0f,-1f,  t).normalized * radius);
		vertList.Add(new Vector3( 0f, 1f,  t).normalized * radius);
		vertList.Add(new Vector3( 0f,-1f, -t).normalized * radius);
		vertList.Add(new Vector3( 0f, 1f, -t).normalized * radius);

		vertList.Add(new Vector3( t, 0f, -1f).normalized * radius);
		vertList.Add(new Vector3( t, 0f,  1f).normalized * radius);
		vertList.Add(new Vector3(-t, 0f, -1f).normalized * radius);
		vertList.Add(new Vector3(-t, 0f,  1f).normalized * radius);
		
		// The 20 faces are five around vertex 0, five next to them, five around vertex 3 and five
		// next to those.
		List<TriangleIndices> faces = new List<TriangleIndices>();
		
		faces.Add(new TriangleIndices(0, 11, 5));
		faces.Add(new TriangleIndices(0, 5, 1));
		faces.Add(new TriangleIndices(0, 1, 7));
		faces.Add(new TriangleIndices(0, 7, 10));
		faces.Add(new TriangleIndices(0, 10, 11));

		
		faces.Add(new TriangleIndices(1, 5, 9));
		faces.Add(new TriangleIndices(5, 11, 4));
		faces.Add(new TriangleIndices(11, 10, 2));
		faces.Add(new TriangleIndices(10, 7, 6));
		faces.Add(new TriangleIndices(7, 1, 8));
		
		faces.Add(new TriangleIndices(3, 9, 4));
		faces.Add(new TriangleIndices(3, 4, 2));
		faces.Add(new TriangleIndices(3, 2, 6));
		faces.Add(new TriangleIndices(3, 6, 8));
		faces.Add(new TriangleIndices(3, 8, 9));
		
		faces.Add(new TriangleIndices(4, 9, 5));
		faces.Add(new TriangleIndices(2, 4, 11));
		faces.Add(new TriangleIndices(6, 2, 10));
		faces.Add(new TriangleIndices(8, 6, 7));
		faces.Add(new TriangleIndices(9, 8, 1));
		
		
		// Each pass splits every triangle into four: two passes give 20 → 80 → 320 faces and 12 →
		// 42 → 162 vertices.
		for (int i = 0; i < recursionLevel; i++)
		{
			var faces2 = new List<TriangleIndices>();
			foreach (var tri in faces)
			{
				int a = getMiddlePoint(tri.v1, tri.v2, ref vertList, ref middlePointIndexCache, radius);
				int b = getMiddlePoint(tri.v2, tri.v3, ref vertList, ref middlePointIndexCache, radius);
				int c = getMiddlePoint(tri.v3, tri.v1, ref vertList, ref middlePointIndexCache, radius);

				// Each child triangle keeps its parent's vertex order, so all faces keep the same
				// winding and face the same side.
				faces2.Add(new TriangleIndices(tri.v1, a, c));
				faces2.Add(new TriangleIndices(tri.v2, b, a));
				faces2.Add(new TriangleIndices(tri.v3, c, b));
				faces2.Add(new TriangleIndices(a, b, c));
			}
			faces = faces2;
		}
		
		mesh.vertices = vertList.ToArray();
		
		List<int> triangles = new List<int>();
		for (int i = 0; i < faces.Count; i++)
		{
			triangles.Add(faces[i].v1);
			triangles.Add(faces[i].v2);
			triangles.Add(faces[i].v3);
		}
		mesh.triangles = triangles.ToArray();
		// The UVs are all zero, so texture coordinates carry no mapping.
		mesh.uv = new Vector2[mesh.vertices.Length];
		
		// Normalised positions are valid normals only because every vertex lies on a sphere
		// centred at the origin.
		Vector3[] normales = new Vector3[vertList.Count];
		for (int i = 0; i < normales.Length; i++)
			normales[i] = vertList[i].normalized;
		
		mesh.normals = normales;
		
		mesh.RecalculateBounds();
		mesh.Optimize();
	}
	
	/// <summary>
	/// Three vertex indices of one triangle, stored in winding order.
	/// </summary>
	private struct TriangleIndices
	{
		public int v1;
		public int v2;
		public int v3;

		public TriangleIndices(int v1, int v2, int v3)
		{
			this.v1 = v1;
			this.v2 = v2;
			this.v3 = v3;
		}
	}

	void Update()
	{
		if(_isTurningOff)
		{
			_timer-= Time.deltaTime;
			
			if(_timer<=0)
			{
				// Every 0.5 s the renderer flips; from enabled, five flips end on disabled, and
				// the object is then deactivated.
				_timer = 0.5f;

				MainRenderer.enabled = !MainRenderer.enabled;
				_count ++;
				
				if(_count == 5)
				{
					_isTurningOff = false;
					gameObject.SetActive(false);
					// The callback passed to TurnOn must be non-null, since it is invoked here
					// without a check.
					_callback();
				}
			}
		}
		else
		{
			_timer -= Time.deltaTime;

			// Blinking starts once the countdown falls to a quarter of the original time; _count
			// is reset here, not in TurnOn.
			if(_timer <= _turnOffTime)
			{
				_isTurningOff = true;
				_timer = 0.5f;
				_count = 0;
			}
		}
	}

	public void Init()
	{
		Create();
	}

	/// <summary>
	/// Calling TurnOn again during blinking restarts the full cycle with the new callback and time.
	/// </summary>
	public void TurnOn(Action callback, float time)
	{
		_callback = callback;
		_timer = time;

		_turnOffTime = time/4;

		_isTurningOff = false;

		MainRenderer.enabled = true;
		gameObject.SetActive(true);
	}
}
