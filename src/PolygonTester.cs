using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PolygonTester  {
	public static Mesh Polygon(Vector3[] vertices){
		Vector2[] points2D = new Vector2[vertices.Length];
		Vector3[] normals = new Vector3[vertices.Length];

		for (int i = 0; i < vertices.Length; i++) {
			points2D [i] = new Vector2 (vertices[i].x,vertices[i].z);
			normals [i] = Vector3.up;
		}
		Triangulator triangulator = new Triangulator(points2D);
		int[] indices = triangulator.Triangulate();
		Mesh msh= new Mesh(){ vertices = vertices, triangles = indices,
			normals = normals};
		msh.RecalculateBounds ();
		return msh;
}
}
