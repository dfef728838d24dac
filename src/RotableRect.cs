using UnityEngine;

namespace Utilities
{
	/// <summary>
	/// A rectangle on the ground plane turned by angle degrees about its center; extents are the
	/// half sizes along its own axes.
	/// </summary>
	public struct RotableRect
	{
		public Vector2 center;
		public Vector2 extents;
		public float angle;

		public RotableRect(Vector2 center, Vector2 extents, float angle)
		{
			this.center = center;
			this.extents = extents;
			this.angle = angle;
		}

		/// <summary>
		/// The four corners in order around the rectangle, so consecutive corners share an edge.
		/// </summary>
		public Vector2[] corners
		{
			get
			{
				float a = angle * Mathf.Deg2Rad;
				Vector2 u = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * extents.x;
				Vector2 v = new Vector2(-Mathf.Sin(a), Mathf.Cos(a)) * extents.y;
				return new Vector2[] { center + u + v, center - u + v, center - u - v, center + u - v };
			}
		}
	}
}
