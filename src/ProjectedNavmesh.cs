/*
 * Turns a hand-edited 2D polygon into a navmesh mesh: Triangulate ear-clips the polygon, and
 * GenerateNavMesh projects each corner through PlaneProj.ScreenToNavmesh onto the flat navmesh
 * plane and writes the result to the MeshFilter. Without a NavMeshSurface on the object, the mesh
 * becomes a slab of the given height with a top, an oppositely wound bottom and side walls.
 * IsUnder tests a point against the same polygon. Start can bake a grey copy of the generated
 * mesh, lifted back to world space, for viewing in play mode, so the MeshFilter must already hold
 * a generated mesh.
 */
using System;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;
using Debug = UnityEngine.Debug;
using Math = System.Math;
using Random = UnityEngine.Random;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class ProjectedNavmesh : MonoBehaviour, IPickable
{
	[SerializeField]
	private float height = 0.5f;
	private static Material _visualizerMaterial;
	private Mesh _projectedNavMesh;

	[SerializeField]
	[ListDrawerSettings(ShowIndexLabels = true)]
	private List<Vector2> vertices;

	[SerializeField]
	private bool _showIngame;

	private void Start()
	{
		if (_showIngame && Application.isPlaying)
		{
			BakeVisualizationMesh();
		}
	}

	private void BakeVisualizationMesh()
	{
		var meshFilter = GetComponent<MeshFilter>();
		_projectedNavMesh = new Mesh();
		// Reads the generated mesh's local vertices, moves them to world space and lifts each y
		// back from its z with NavmeshToWorld.
		var vertices = meshFilter.sharedMesh.vertices;
		var projectance = PlaneProj.Instance;

		for (var i = 0; i < vertices.Length; i++)
		{
			vertices[i] = projectance.NavmeshToWorld(transform.TransformPoint(vertices[i]));
		}

		_projectedNavMesh.vertices = vertices;
		_projectedNavMesh.triangles = meshFilter.sharedMesh.triangles;
		_projectedNavMesh.RecalculateNormals();

		GameObject childObject = new GameObject();
		childObject.transform.SetParent( transform );
		childObject.transform.position = Vector3.zero;
		MeshFilter childMeshFilter = childObject.AddComponent<MeshFilter>();
		childMeshFilter.mesh = _projectedNavMesh;

		// Materials
		if (_visualizerMaterial == null)
		{
			// Created once and shared by every instance's visualizer.
			_visualizerMaterial =
				new Material(Shader.Find("Unlit/Color"))
				{
					color = Color.grey
				};
		}

		childObject.AddComponent<MeshRenderer>().material = _visualizerMaterial;
	}

	public bool IsUnder(Vector2 point)
	{
		int i, j;
		var nvert = vertices.Count;
		var c = false;

		// Works in local space, the same space as vertices; the Vector3 result converts back to
		// Vector2 by dropping z.
		point = transform.InverseTransformPoint(point);

		for (i = 0, j = nvert - 1; i < nvert; j = i++)
		{
			var vertI = vertices[i];
			var vertJ = vertices[j];
			
			// Crossing-number test with a ray toward +x: each edge that straddles point.y and
			// crosses at or right of the point toggles c, so an odd count means inside. The
			// straddle check guarantees vertJ.y != vertI.y, so the division is never by zero. An
			// empty list returns false.
			if ((vertI.y >= point.y) != (vertJ.y >= point.y))
				c = c ^ (point.x <= (vertJ.x - vertI.x) * (point.y - vertI.y) / (vertJ.y - vertI.y) + vertI.x);
		}

		return c;
	}

	public void GenerateNavMesh(LDSharedSettings ldSharedSettings, GameObject fitToThisGameObject)
	{
		var meshFilter = GetComponent<MeshFilter>();
		var generateTwoSidedMesh = GetComponent<NavMeshSurface>() == null;

		var points = this.vertices.ToArray();

		var triangles = Triangulate(points);
		foreach (var triangle in triangles)
		{
			// Each triangle's indices are looked up in points; a false return is only logged, and
			// the mesh is still built.
			if (!triangle.SetIndices(points))
			{
				Debug.LogError("Not all points were found");
			}
		}

		#region Create Mesh

		var vertexCount = 0;
		var indexCount = 0;
		if (generateTwoSidedMesh)
		{
			vertexCount = this.vertices.Count * 2;
			// Two-sided: a top and a bottom copy of every triangle, plus two triangles per polygon
			// edge. A square (4 corners, 2 triangles) gives 8 vertices and (2 + 4) * 2 * 3 = 36
			// indices.
			indexCount = (triangles.Count + this.vertices.Count) * 2 * 3;
		}
		else
		{
			vertexCount = this.vertices.Count;
			indexCount = triangles.Count * 3;
		}

		var vertices = new Vector3[vertexCount];
		var indices = new int[indexCount];

		var projectance = PlaneProj.Instance;
		// With no PlaneProj instance, every vertex is left at the origin.
		if (projectance != null)
		{
			for (var i = 0; i < this.vertices.Count; ++i)
			{
				// Local 2D corner to world, then onto the navmesh plane through PlaneProj, then
				// back to local space.
				var v = projectance.ScreenToNavmesh(transform.TransformPoint(this.vertices[i]));
				if (generateTwoSidedMesh)
				{
					// The top ring sits height/2 above the plane in slots 0..n-1, and the bottom
					// ring height/2 below it in slots n..2n-1.
					v.y += height * 0.5f;
				}
				vertices[i] = transform.InverseTransformPoint(v);

				if( generateTwoSidedMesh )
				{
					v.y -= height;
					vertices[i + this.vertices.Count] = transform.InverseTransformPoint(v);
				}
			}
		}

		var indice = 0;
		foreach (var triangle in triangles)
		{
			// Top faces wind A, C, B and bottom faces A, B, C, so the two sides face opposite
			// ways.
			indices[indice++] = triangle.A;
			indices[indice++] = triangle.C;
			indices[indice++] = triangle.B;


			if (generateTwoSidedMesh)
			{
				indices[indice++] = triangle.A + this.vertices.Count;
				indices[indice++] = triangle.B + this.vertices.Count;
				indices[indice++] = triangle.C + this.vertices.Count;
			}
		}

		if (generateTwoSidedMesh)
		{
			var maxIndex = this.vertices.Count - 1;
			// Each edge i to i+1 becomes a quad of two triangles joining the top and bottom rings;
			// the pair after the loop closes the edge from the last corner back to 0.
			for (var i = 0; i < maxIndex; ++i)
			{
				indices[indice++] = i;
				indices[indice++] = i + 1;
				indices[indice++] = i + 1 + this.vertices.Count;
				
				indices[indice++] = i;
				indices[indice++] = i + 1 + this.vertices.Count;
				indices[indice++] = i + this.vertices.Count;
			}
			
			indices[indice++] = maxIndex;
			indices[indice++] = 0;
			indices[indice++] = this.vertices.Count;
			
			indices[indice++] = maxIndex;
			indices[indice++] = this.vertices.Count;
			indices[indice++] = maxIndex + this.vertices.Count;
		}

		var mesh = new Mesh
		{
			vertices = vertices,
			triangles = indices,
		};

		mesh.RecalculateNormals();
		mesh.RecalculateBounds();

		meshFilter.sharedMesh = mesh;
		meshFilter.mesh = mesh;
		#endregion
	}

	void FindEar(ref int A, ref int B, ref int C, Vector2[] Points)
	{
		var n = Points.Length;
		for (A = 0; A < n; A++)
		{
			// Scans from index 0 and stops at the first consecutive triple that FormsEar accepts.
			B = (A + 1) % n;
			C = (B + 1) % n;
			if (FormsEar(Points, A, B, C))
			{
				break;
			}
		}
	}

	static float DotProduct(float Ax, float Ay, float Bx, float By, float Cx, float Cy)
	{
		var BAx = Ax - Bx;
		var BAy = Ay - By;
		var BCx = Cx - Bx;
		var BCy = Cy - By;

		return (BAx * BCx + BAy * BCy);
	}

	public static float CrossProductLength(float Ax, float Ay,
	                                       float Bx, float By,
	                                       float Cx, float Cy)
	{
		var BAx = Ax - Bx;
		var BAy = Ay - By;
		var BCx = Cx - Bx;
		var BCy = Cy - By;

		return (BAx * BCy - BAy * BCx);
	}

	public static float GetAngle(float Ax, float Ay,
	                             float Bx, float By,
	                             float Cx, float Cy)
	{
		var dotProduct = DotProduct(Ax, Ay, Bx, By, Cx, Cy);
		var crossProduct = CrossProductLength(Ax, Ay, Bx, By, Cx, Cy);

		return (float) Math.Atan2(crossProduct, dotProduct);
	}

	static bool FormsEar(Vector2[] points, int A, int B, int C)
	{
		var angle = GetAngle(points[A].x, points[A].y, points[B].x, points[B].y, points[C].x, points[C].y);
		// A positive signed angle at B rejects the corner; otherwise no other polygon point may
		// lie inside triangle A, B, C.
		if (angle > 0)
		{
			return false;
		}

		var triangle = new Triangle(points[A], points[B], points[C]);

		for (var i = 0; i < points.Length; i++)
		{
			if (i != A && i != B && i != C && triangle.PointInPolygon(points[i].x, points[i].y))
				return false;
		}

		return true;
	}

	void RemoveEar(List<Triangle> triangles, ref Vector2[] Points)
	{
		var a = 0;
		var b = 0;
		var c = 0;

		FindEar(ref a, ref b, ref c, Points);

		triangles.Add(new Triangle(Points[a], Points[b], Points[c]));

		//remove b from the points
		RemoveVector2romArray(b, ref Points);
	}

	void RemoveVector2romArray(int target, ref Vector2[] Points)
	{
		// Example: with length 5 and target 2, slots 0..1 are copied as they are, then 3..4 move
		// into 2..3.
		var NewPoints = new Vector2[Points.Length - 1];
		Array.Copy(Points, 0, NewPoints, 0, target);
		Array.Copy(Points, target + 1, NewPoints, target, Points.Length - target - 1);
		Points = NewPoints;
	}

	public List<Triangle> Triangulate(Vector2[] Points)
	{
		//create a copy of the polygon we are triangulating
		var points = new Vector2[Points.Length];
		// Polygon is given a copy, so the caller's array is never passed to it.
		Array.Copy(Points, points, Points.Length);


		var polygon = new Polygon(points);
		//making sure the points are oriented in the correct direction
		polygon.OrientPolygonClockwise();

		var triangles = new List<Triangle>();

		// Clipping continues until three points remain; those form the final triangle.
		while (polygon.Points.Length > 3)
		{
			polygon.RemoveEar(triangles);
		}

		//finally we want to add the last triangle left
		triangles.Add(new Triangle(polygon.Points[0], polygon.Points[1], polygon.Points[2]));
		return triangles;
	}
}
