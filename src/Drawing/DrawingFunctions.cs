/*
 * Static geometry helpers for rectangles, points and sizes: intersection, union, bounding boxes,
 * hit tests, distances, and point-to-twip conversion. Mapping between coordinate spaces goes
 * through a Graphics object's TransformPoints. Screen DPI is measured once and cached in static
 * fields. The private constructor keeps the class from being instantiated.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Quaratia.Legacy.Version3_1.Drawing
{
	internal class DrawingFunctions
	{
		private static int _SCREEN_DPIX, _SCREEN_DPIY;

        private DrawingFunctions()
		{
		}

		/// <summary>
		/// Overlap box from the larger near edges and the smaller far edges. For example,
		/// (0,0,10,10) with (5,5,10,10) gives (5,5,5,5). Disjoint or edge-touching rectangles give
		/// non-positive width or height, so the result is Empty.
		/// </summary>
		public static DualRectangle Intersection(DualRectangle r1, DualRectangle r2)
		{
			float left = Math.Max(r1.Left, r2.Left), 
				  top = Math.Max(r1.Top, r2.Top),
				  right = Math.Min(r1.Right, r2.Right),
				  bottom = Math.Min(r1.Bottom, r2.Bottom);

			DualRectangle result = new DualRectangle(left, top, right-left, bottom-top);

			if(result.Width > 0 && result.Height > 0)
				return result;
			else
				return DualRectangle.Empty;
		}

		/// <summary>
		/// Smallest box covering both. For example, (0,0,1,1) with (5,5,1,1) gives (0,0,6,6). A
		/// result with zero width or height, such as two flat lines on one row, comes back as
		/// Empty.
		/// </summary>
		public static DualRectangle Union(DualRectangle r1, DualRectangle r2)
		{
			float left = Math.Min(r1.Left, r2.Left),
				  top = Math.Min(r1.Top, r2.Top),
				  right = Math.Max(r1.Right, r2.Right),
				  bottom = Math.Max(r1.Bottom, r2.Bottom);

			DualRectangle result = new DualRectangle(left, top, right-left, bottom-top);

			if(result.Width > 0 && result.Height > 0)
				return result;
			else
				return DualRectangle.Empty;
		}

		/// <summary>
		/// A zero X value means "not yet measured". The DPI is read once from a throwaway 1x1
		/// bitmap's Graphics, then both objects are disposed.
		/// </summary>
		private static void SetScreenDpi()
		{
			if(_SCREEN_DPIX == 0)
			{
				// calculate DPI for screen
				Bitmap bmp = new Bitmap(1,1);
				Graphics gfx = Graphics.FromImage(bmp);
			
				_SCREEN_DPIX = (int)gfx.DpiX;
				_SCREEN_DPIY = (int)gfx.DpiY;

				gfx.Dispose();
				bmp.Dispose();			
			}
		}

		public static int ScreenDpiX
		{
			get
			{
				SetScreenDpi(); 
				return _SCREEN_DPIX;
			}
		}

		public static int ScreenDpiY
		{
			get
			{
				SetScreenDpi(); 
				return _SCREEN_DPIY;
			}
		}

		public static PointF ToPointF(Point p)
		{
			return new PointF(p.X, p.Y);
		}

		/// <summary>
		/// Builds a rectangle from two opposite corners in any order. For example, (5,2) and (1,8)
		/// give (1,2,4,6).
		/// </summary>
		public static DualRectangle GetRectangle(DualPoint p1, DualPoint p2)
		{
			DualRectangle r = DualRectangle.Empty;
	        
			r.X      = Math.Min(p1.X, p2.X);
			r.Y      = Math.Min(p1.Y, p2.Y);

			r.Width  = Math.Abs(p2.X - p1.X);
			r.Height = Math.Abs(p2.Y - p1.Y);
			return r;
		}

		/// <summary>
		/// Maps only the top-left and bottom-right corners. A transform that flips an axis
		/// therefore yields a negative width or height.
		/// </summary>
		public static DualRectangle TransformRectangle(CoordinateSpace dest, CoordinateSpace src, DualRectangle rect, Graphics gfx)
		{
			PointF[] pts = {
							  rect.Location,
							  new PointF(rect.Right, rect.Bottom)
						   };
			gfx.TransformPoints(dest, src, pts);
			return new DualRectangle(pts[0], new SizeF(pts[1].X - pts[0].X, pts[1].Y-pts[0].Y));
		}

		/// <summary>
		/// Maps the origin and (width,height) and takes their difference, so translation cancels
		/// and only scale and rotation affect the size.
		/// </summary>
		public static DualSize TransformSize(CoordinateSpace dest, CoordinateSpace src, DualSize size, Graphics gfx)
		{
			PointF[] pts = {
							   new PointF(0, 0),
							   new PointF(size.Width, size.Height)
						   };
			gfx.TransformPoints(dest, src, pts);
			return new DualSize(pts[1].X - pts[0].X, pts[1].Y-pts[0].Y);
		}

		public static DualPoint TransformPoint(CoordinateSpace dest, CoordinateSpace src, DualPoint point, Graphics gfx)
		{
			PointF[] pts = { point };
			gfx.TransformPoints(dest, src, pts);
			return pts[0];
		}

		/// <summary>
		/// Replaces each array element in place.
		/// </summary>
		public static void TransformRectangles(CoordinateSpace dest, CoordinateSpace src, DualRectangle[] rect, Graphics gfx)
		{
			for(int i = 0; i < rect.Length; ++i)
				rect[i] = TransformRectangle(dest, src, rect[i], gfx);
		}

		/// <summary>
		/// The region is centred on loc1 and sized by the system double-click area. For a 4x4 area,
		/// loc2 must lie within 2 units of loc1 on each axis, edges included.
		/// </summary>
		public static bool IsClickInDoubleRegion(PointF loc1, PointF loc2)
		{
			Size doubleClickSize = SystemInformation.DoubleClickSize;
			RectangleF doubleClickRegion = new RectangleF(loc1.X-doubleClickSize.Width/2f,
				loc1.Y-doubleClickSize.Height/2f,
				doubleClickSize.Width,
				doubleClickSize.Height);
			return ContainsPoint( doubleClickRegion, loc2);
		}

		/// <summary>
		/// Euclidean distance, computed in double and narrowed to float. CalculateDistance uses the
		/// same formula for PointF.
		/// </summary>
		public static float DistanceBetween(DualPoint p1, DualPoint p2)
		{
			return (float)Math.Sqrt(Math.Pow(p1.X-p2.X, 2) + Math.Pow(p1.Y-p2.Y, 2));
		}

		public static DualRectangle GetBoundingRectangle(DualRectangle[] rects)
		{
			// An empty array gives Empty. A null array throws on Length.
			if(rects.Length == 0)
				return DualRectangle.Empty;

            // all to float.MaxValue or MinValue
			float minx = Single.MaxValue,
				  miny = Single.MaxValue,
				  maxx = Single.MinValue,
				  maxy = Single.MinValue;

			// Because the bounds start at the extremes, the first rectangle sets all four bounds.
			foreach(DualRectangle rect in rects)
			{
				if(rect.X < minx)
					minx = rect.X;

				if(rect.Y < miny)
					miny = rect.Y;

				if(rect.Right > maxx)
					maxx = rect.Right;
					
				if(rect.Bottom > maxy)
					maxy = rect.Bottom;
			}

			return new DualRectangle(minx, miny, maxx-minx, maxy-miny);
		}

		/// <summary>
		/// Edges count as inside, so a point on the right or bottom edge is contained.
		/// </summary>
		public static bool ContainsPoint(DualRectangle rectangle, DualPoint pointToCheck)
		{
			return pointToCheck.X >= rectangle.Left &&
				   pointToCheck.X <= rectangle.Right &&
				   pointToCheck.Y >= rectangle.Top &&
				   pointToCheck.Y <= rectangle.Bottom;
		}

		public static float CalculateDistance(PointF p1, PointF p2)
		{
			return (float)Math.Sqrt(Math.Pow(p1.X-p2.X, 2) + Math.Pow(p1.Y-p2.Y, 2));
		}

		public static SizeF GetOffset(PointF p1, PointF p2)
		{
			return new SizeF(p2.X - p1.X, p2.Y - p1.Y);
		}

		public static PointF OffsetPoint(PointF p, SizeF s)
		{
			return new PointF(p.X + s.Width, p.Y + s.Height);
		}

		/// <summary>
		/// 20 twips per point, e.g. 12 points gives 240 twips.
		/// </summary>
		public static float PointsToTwips(float point)
		{
			return point * 20;
		}

		public static float TwipsToPoints(float twips)
		{
			return twips / 20;
		}

	}
}
