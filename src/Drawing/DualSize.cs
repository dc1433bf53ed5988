/*
 * Wraps a floating-point SizeF so sizes can pass between float and integer forms. Conversions from
 * SizeF and Size, and to SizeF, are implicit. Conversion to Size is explicit because it rounds
 * each dimension up with Math.Ceiling, so 10.2 by 3.0 becomes 11 by 3. Addition, subtraction and
 * equality work on each dimension of the inner SizeF.
 */
using System;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.Drawing
{
	internal struct DualSize
	{
		private SizeF _InnerSize;

		public DualSize(float width, float height)
		{
			_InnerSize = new SizeF(width, height);
		}
		public DualSize(Size s) : this(s.Width, s.Height)
		{}
		
		public float Height
		{
			get { return _InnerSize.Height; }
			set { _InnerSize.Height = value; }
		}

		public float Width
		{
			get { return _InnerSize.Width; }
			set { _InnerSize.Width = value; }
		}

		public bool IsEmpty
		{
			get { return _InnerSize.IsEmpty; }
		}

		public static DualSize Empty
		{
			// Goes through the implicit conversion from SizeF, giving zero width and height.
			get { return SizeF.Empty; }
		}

		public override string ToString()
		{
			return _InnerSize.ToString();
		}

		public static implicit operator SizeF(DualSize p)
		{
			return p._InnerSize;
		}

		public static implicit operator DualSize(SizeF s)
		{
			return new DualSize(s.Width, s.Height);
		}

		public static explicit operator Size(DualSize s)
		{
			return new Size((int)Math.Ceiling(s.Width), (int)Math.Ceiling(s.Height));
		}
		public static implicit operator DualSize(Size s)
		{
			return new DualSize(s);
		}

		public static DualSize operator +(DualSize p1, DualSize p2)
		{
			return new DualSize(p1.Width + p2.Width, p1.Height + p2.Height);
		}

		public static DualSize operator -(DualSize p1, DualSize p2)
		{
			return new DualSize(p1.Width - p2.Width, p1.Height - p2.Height);
		}

		public override int GetHashCode()
		{
			return _InnerSize.GetHashCode();
		}

		public override bool Equals(object o)
		{
			try
			{
				// The cast throws for null or any other type, including a boxed SizeF, and the
				// catch turns that into false.
				DualSize other = (DualSize) o;
				return (this._InnerSize == other._InnerSize);
			}
			catch
			{
				return false;
			}
		}

		public static bool operator ==(DualSize s1, DualSize s2)
		{
			return (s1._InnerSize == s2._InnerSize);
		}

		public static bool operator !=(DualSize s1, DualSize s2)
		{
			return (s1._InnerSize != s2._InnerSize);
		}
	}
}
