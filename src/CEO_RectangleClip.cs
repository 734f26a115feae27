using System;
using System.Drawing;

namespace ProTitration
{
	/// <summary>
	/// Clips the segments DisplayedCurve draws or adds to peak paths to the clipped rectangle, so
	/// huge zoomed coordinates never reach GDI+. A segment wholly outside comes back as one point
	/// on the border (the callers always draw or add the result, and the peak boundaries must stay
	/// closed; two points would draw a line along the border).
	/// </summary>
	public class CEO_RectangleClip
	{
		public enum enum_GetClippedLineToDraw_Usages
		{
			Generics,
			BaseLineSection_Left,	// point0 is the baseline handle
			BaseLineSection_Right	// point1 is the baseline handle
		}

		public float left, top, right, bottom;

		public CEO_RectangleClip(int left, int top, int width, int height)
		{
			this.left = left;
			this.top = top;
			this.right = left + width;
			this.bottom = top + height;
		}

		/// <summary>
		/// Liang-Barsky clipping of point0-point1. Returns false, and sets toEndDrawing, when the
		/// segment lies wholly outside; both ends then become the border point nearest the handle
		/// end (point1 for Generics). For the BaseLineSection usages the handle end is put on the
		/// border point nearest to it, not moved along the line.
		/// </summary>
		public bool GetClippedLineToDraw(ref PointF point0, ref PointF point1, ref bool toEndDrawing, ref PointF pointTemp, enum_GetClippedLineToDraw_Usages usage)
		{
			PointF handle = (usage == enum_GetClippedLineToDraw_Usages.BaseLineSection_Left) ? point0 : point1;
			float dx = point1.X - point0.X, dy = point1.Y - point0.Y;
			float[] p = { -dx, dx, -dy, dy };
			float[] q = { point0.X - left, right - point0.X, point0.Y - top, bottom - point0.Y };
			float t0 = 0f, t1 = 1f;
			bool inside = true;
			for (int i = 0; i < 4 && inside; i++)
			{
				if (p[i] == 0f)
				{
					inside = q[i] >= 0f;
				}
				else if (p[i] < 0f)
				{
					if (q[i] / p[i] > t1) inside = false; else t0 = Math.Max(t0, q[i] / p[i]);
				}
				else
				{
					if (q[i] / p[i] < t0) inside = false; else t1 = Math.Min(t1, q[i] / p[i]);
				}
			}
			if (inside)
			{
				pointTemp = point0;
				point0 = Clamp(new PointF(pointTemp.X + t0 * dx, pointTemp.Y + t0 * dy));
				point1 = Clamp(new PointF(pointTemp.X + t1 * dx, pointTemp.Y + t1 * dy));
			}
			else
			{
				point0 = point1 = Clamp(handle);
			}
			if (usage == enum_GetClippedLineToDraw_Usages.BaseLineSection_Left) point0 = Clamp(handle);
			if (usage == enum_GetClippedLineToDraw_Usages.BaseLineSection_Right) point1 = Clamp(handle);
			toEndDrawing = !inside;
			return inside;
		}

		// Nearest point of the rectangle; NaN goes to the left/top border.
		private PointF Clamp(PointF point)
		{
			return new PointF(!(point.X >= left) ? left : Math.Min(point.X, right),
				!(point.Y >= top) ? top : Math.Min(point.Y, bottom));
		}
	} // class CEO_RectangleClip
} // namespace ProTitration
