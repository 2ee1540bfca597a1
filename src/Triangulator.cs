/*
 * Triangulates a simple 2D polygon by ear clipping. The vertex order is first made
 * counterclockwise by signed area, then convex corners with no other remaining vertex inside are
 * cut off one at a time until three vertices remain. The result is a flat list of indices into the
 * input points, three per triangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
	private List<Vector2> m_points = new List<Vector2>();

	public Triangulator (Vector2[] points) {
		m_points = new List<Vector2>(points);
	}

	public int[] Triangulate() {
		List<int> indices = new List<int>();

		int n = m_points.Count;
		if (n < 3)
			return indices.ToArray();

		int[] V = new int[n];
		// Shoelace area is positive for counterclockwise input; reversing V otherwise lets Snip
		// assume counterclockwise turns.
		if (Area() > 0) {
			for (int v = 0; v < n; v++)
				V [v] = v;
		}
		else {
			for (int v = 0; v < n; v++)
				V [v] = (n - 1) - v;
		}

		int nv = n;
		int count = 2 * nv;
		int xv = 0;
		int m = nv-1;
		while (nv > 2) {
			// If 2*nv tries pass without cutting an ear, as with a self-crossing or degenerate
			// outline, only the triangles found so far are returned.
			if ((count--) <= 0)
				return indices.ToArray();

			int u = m;
			if (nv <= u)
				u = 0;
			m = u + 1;
			if (nv <= m)
				m = 0;
			int w = m + 1;
			if (nv <= w)
				w = 0;

			if (Snip(u,m,w,nv,V)) {
				int a,b,c,s,t;
				a = V [u];
				b = V [m];
				c = V [w];
				indices.Add(a);
				indices.Add(b);
				indices.Add(c);
				xv++;
				s = m;
				// Shifting the tail left drops the ear tip m from V. For the square
				// (0,0),(1,0),(1,1),(0,1) the first ear is 3,0,1, V becomes 1,2,3, and that is the
				// last ear.
				for (t = m + 1; t < nv; t++) {
					V [s] = V [t];
					s++;
				}
				nv--;
				count = 2 * nv;
			}
		}

		// Reversing the flat list flips every triangle's winding, so the square gives 3,2,1,1,0,3.
		indices.Reverse();
		return indices.ToArray();
	}

	private float Area ()
	{
		int n = m_points.Count;
		float A = 0.0f;
		int p = n - 1;
		int q = 0;
		while (q < n) {
			Vector2 pval = m_points [p];
			Vector2 qval = m_points [q];
			A += pval.x * qval.y - qval.x * pval.y;
			p = q++;
		}
		return (A * 0.5f);
	}

	private bool Snip (int u, int v, int w, int n, int[] V)
	{
		int p;
		Vector2 A = m_points [V [u]];
		Vector2 B = m_points [V [v]];
		Vector2 C = m_points [V [w]];
		// A cross product at or below Epsilon means a reflex or collinear corner, which is never
		// cut.
		if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
			return false;
		for (p = 0; p < n; p++) {
			if ((p == u) || (p == v) || (p == w))
				continue;
			Vector2 P = m_points [V [p]];
			if (InsideTriangle (A, B, C, P))
				return false;
		}
		return true;
	}

	private bool InsideTriangle (Vector2 A, Vector2 B, Vector2 C, Vector2 P)
	{
		float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
		float cCROSSap, bCROSScp, aCROSSbp;

		ax = C.x - B.x;
		ay = C.y - B.y;
		bx = A.x - C.x;
		by = A.y - C.y;
		cx = B.x - A.x;
		cy = B.y - A.y;
		apx = P.x - A.x;
		apy = P.y - A.y;
		bpx = P.x - B.x;
		bpy = P.y - B.y;
		cpx = P.x - C.x;
		cpy = P.y - C.y;

		aCROSSbp = ax * bpy - ay * bpx;
		cCROSSap = cx * apy - cy * apx;
		bCROSScp = bx * cpy - by * cpx;

		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
	}
}
