/*
 * A float-precision point that wraps PointF and converts implicitly to and from PointF and from
 * Point, so it can stand in for either in drawing calls. Converting to the integer Point is
 * explicit because the fractional part is lost. Arithmetic and equality act on both coordinates.
 */
using System;
using System.Drawing;


namespace Quaratia.Legacy.Version3_1.Drawing
{
	internal struct DualPoint
	{
		private PointF _InnerPoint;

		public DualPoint( float x, float y )
		{
			_InnerPoint = new PointF(x, y);
		}

		public DualPoint( Point p)
			: this(p.X, p.Y)
		{
		}

		public bool IsEmpty
		{
			get { return _InnerPoint.IsEmpty; }
		}

		public float X
		{
			get { return _InnerPoint.X; }
			set { _InnerPoint.X = value; }
		}

		public float Y
		{
			get { return _InnerPoint.Y; }
			set { _InnerPoint.Y = value; }
		}

		public static DualPoint Empty
		{
			get {return (DualPoint) PointF.Empty;}
		}

		public override string ToString()
		{
			return _InnerPoint.ToString();
		}

		public static implicit operator PointF(DualPoint p)
		{
			return p._InnerPoint;
		}

		public static implicit operator DualPoint( PointF p)
		{
			return new DualPoint(p.X, p.Y);
		}

		public static explicit operator Point( DualPoint p )
		{
			// Floor rounds toward negative infinity: (2.7, -2.3) becomes (2, -3), where a plain
			// cast would give (2, -2).
			return new Point( (int) Math.Floor(p._InnerPoint.X), (int) Math.Floor(p._InnerPoint.Y));
		}

		public static implicit operator DualPoint( Point p)
		{
			return new DualPoint(p);
		}

		public static DualPoint operator + ( DualPoint p1, DualPoint p2)
		{
			return new DualPoint(p1.X + p2.X, p1.Y + p2.Y);
		}

		public static DualPoint operator - ( DualPoint p1, DualPoint p2)
		{
			return new DualPoint(p1.X - p2.X, p1.Y - p2.Y);
		}



		public override bool Equals(object o)
		{
			try
			{
				// Unboxing throws for null or for any type other than DualPoint, so a boxed PointF
				// with the same coordinates still compares false here.
				DualPoint other = (DualPoint) o;
				return ( this._InnerPoint == other._InnerPoint);
			}
			catch
			{
				return false;
			}		
		}

		public override int GetHashCode()
		{
			return this._InnerPoint.GetHashCode();
		}
		
		public static bool operator == ( DualPoint p1, DualPoint p2)
		{
			return p1._InnerPoint == p2._InnerPoint;
		}

		public static bool operator != ( DualPoint p1, DualPoint p2)
		{
			return p1._InnerPoint != p2._InnerPoint;
		}
	}
}
