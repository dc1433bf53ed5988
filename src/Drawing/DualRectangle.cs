/*
 * A value-type rectangle stored as a DualPoint location plus a DualSize size. Left, Top, Right and
 * Bottom are derived from those two parts. It converts implicitly to and from RectangleF, and from
 * Rectangle. The conversion to Rectangle is explicit and rounds outward.
 */
using System;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.Drawing
{
	internal struct DualRectangle
	{
		private DualPoint _InnerLocation;
		private DualSize _InnerSize;

		/// <summary>
		/// The PointF and SizeF arguments are stored through implicit conversions to DualPoint and
		/// DualSize.
		/// </summary>
		public DualRectangle(PointF loc, SizeF size)
		{
			_InnerLocation = loc;
			_InnerSize = size;
		}

		public DualRectangle(float x, float y, float width, float height)
		{
			_InnerLocation = new DualPoint(x, y);
			_InnerSize = new DualSize(width, height);
		}

		public DualPoint Location
		{
			get { return _InnerLocation;  }
			set { _InnerLocation = value; }
		}

		public DualSize Size
		{
			get { return _InnerSize; }
			set { _InnerSize = value; }
		}

		public float X
		{
			get { return _InnerLocation.X;  }
			set { _InnerLocation.X = value; }
		}

		public float Y
		{
			get { return _InnerLocation.Y;  }
			set { _InnerLocation.Y = value; }
		}

		public float Width
		{
			get { return _InnerSize.Width;  }
			set { _InnerSize.Width = value; }
		}

		public float Height
		{
			get { return _InnerSize.Height; }
			set { _InnerSize.Height = value; }
		}

		public float Left
		{
			get { return X; }
		}

		/// <summary>
		/// With a negative Width, Right is less than Left.
		/// </summary>
		public float Right
		{
			get { return X+Width; }
		}

		public float Top
		{
			get { return Y; }
		}

		public float Bottom
		{
			get { return Y+Height; }
		}

		public void Offset( float x, float y )
		{
			// Moves only the location; the size is unchanged.
			_InnerLocation += new DualPoint(x, y);
		}

		/// <summary>
		/// Zero location and zero size. Intersection and Union return it for a degenerate result.
		/// </summary>
		public static DualRectangle Empty
		{
			get 
			{
				return new DualRectangle(PointF.Empty, SizeF.Empty);
			}
		}

		public override string ToString()
		{
			return new RectangleF(_InnerLocation, _InnerSize).ToString();
		}

		public static implicit operator RectangleF(DualRectangle r)
		{
			return new RectangleF(r._InnerLocation, r._InnerSize);
		}

		public static implicit operator DualRectangle(RectangleF r)
		{
			return new DualRectangle(r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// Floors the top-left corner and ceils the bottom-right corner, so the integer rectangle
		/// covers the float one. For example, (0.5,0.5,2,2) becomes (0,0,3,3).
		/// </summary>
		public static explicit operator Rectangle(DualRectangle r)
		{
			Point topLeft = new Point((int) Math.Floor(r.X), (int) Math.Floor(r.Y));
			return new Rectangle(topLeft, new Size((int) Math.Ceiling(r.Right)-topLeft.X, (int) Math.Ceiling(r.Bottom)-topLeft.Y));
		}

		public static implicit operator DualRectangle(Rectangle r)
		{
			return new DualRectangle(r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// A null argument or one of another type makes the unboxing cast throw, which is caught
		/// and reported as false.
		/// </summary>
		public override bool Equals(object o)
		{
			try
			{
				DualRectangle that = (DualRectangle)o;
				return this == that;
			}
			catch
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return new RectangleF(_InnerLocation, _InnerSize).GetHashCode();
		}

		/// <summary>
		/// Equal only when the location and size compare equal through their own == operators.
		/// </summary>
		public static bool operator == (DualRectangle r1, DualRectangle r2)
		{
			return r1._InnerLocation == r2._InnerLocation && r1._InnerSize == r2._InnerSize;
		}

		public static bool operator != (DualRectangle r1, DualRectangle r2)
		{
			return r1._InnerLocation != r2._InnerLocation || r1._InnerSize != r2._InnerSize;
		}
	}
}
