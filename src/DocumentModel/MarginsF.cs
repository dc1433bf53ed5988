/*
 * A mutable value type that holds four float margins with no unit or range rule of its own.
 * Because it is a struct, each copy can be changed independently.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal struct MarginsF
	{
		public MarginsF(float left, float right, float top, float bottom)
		{
			_Left = left;
			_Right = right;
            _Top = top;
			_Bottom = bottom;
		}

		// Public members

		public float Left { get { return _Left; } set { _Left = value; } }
		public float Right { get { return _Right; } set { _Right = value; } }
		public float Top { get { return _Top; } set { _Top = value; } }
        public float Bottom { get { return _Bottom; } set { _Bottom = value; } }

		// Private members

        private float _Left, _Right, _Top, _Bottom;
	}
}
