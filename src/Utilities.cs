using UnityEngine;
using System.Collections.Generic;

namespace Utilities
{
	public static class Utilities
	{
		/// <summary>
		/// Separating-axis test: the rectangles overlap unless their corners, projected on one of
		/// the four edge normals, fall in disjoint intervals. Rectangles that only touch do not
		/// overlap.
		/// </summary>
		public static bool intersectingRects(RotableRect a, RotableRect b)
		{
			Vector2[] ca = a.corners;
			Vector2[] cb = b.corners;
			foreach(Vector2[] c in new Vector2[][] { ca, cb })
			{
				// Two adjacent edges give both axes of a rectangle.
				for(int i = 0; i < 2; i++)
				{
					Vector2 edge = c[i + 1] - c[i];
					Vector2 axis = new Vector2(-edge.y, edge.x);
					float minA, maxA, minB, maxB;
					project(ca, axis, out minA, out maxA);
					project(cb, axis, out minB, out maxB);
					if(maxA <= minB || maxB <= minA)
					{
						return false;
					}
				}
			}
			return true;
		}

		private static void project(Vector2[] corners, Vector2 axis, out float min, out float max)
		{
			min = max = Vector2.Dot(corners[0], axis);
			for(int i = 1; i < corners.Length; i++)
			{
				float p = Vector2.Dot(corners[i], axis);
				min = Mathf.Min(min, p);
				max = Mathf.Max(max, p);
			}
		}

		/// <summary>
		/// The box's footprint on the ground plane (x, z): its local x and z sides taken to world
		/// space, so position, rotation about the vertical and scale all count.
		/// </summary>
		public static RotableRect flat(this BoxCollider c)
		{
			Transform t = c.transform;
			Vector3 center = t.TransformPoint(c.center);
			Vector3 x = t.TransformVector(new Vector3(c.size.x, 0, 0));
			Vector3 z = t.TransformVector(new Vector3(0, 0, c.size.z));
			Vector2 flatX = new Vector2(x.x, x.z);
			Vector2 flatZ = new Vector2(z.x, z.z);
			return new RotableRect(new Vector2(center.x, center.z),
				new Vector2(flatX.magnitude, flatZ.magnitude) / 2,
				Mathf.Atan2(flatX.y, flatX.x) * Mathf.Rad2Deg);
		}

		public static T getChild<T>(this GameObject g)
		{
			return g.GetComponentInChildren<T>();
		}

		public static List<T> getChildren<T>(this GameObject g)
		{
			return new List<T>(g.GetComponentsInChildren<T>());
		}
	}
}
