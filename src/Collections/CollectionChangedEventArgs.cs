/*
 * Holds the index and value of a changed collection entry as a read-only pair that is fixed at
 * construction.
 */
#region Using directives

using System;

#endregion

namespace Quaratia.Legacy.Version3_1.Collections
{
	internal class CollectionChangedEventArgs
	{
		public CollectionChangedEventArgs( int index, Object val )
		{
			_Index = index;
			_Value = val;
		}

		public int Index
		{
			get
			{
				return _Index;
			}
		}

		public Object Value
		{
			get
			{
				return _Value;
			}
		}

		private int _Index;
		private Object _Value;
	}
}
