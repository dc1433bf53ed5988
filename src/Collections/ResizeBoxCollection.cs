/*
 * Holds ResizeBox items and keeps each box's back-reference to its owning collection in step
 * through SetCollection when boxes are added, inserted or removed. Boxes can be found by list
 * index, by fixed position, or, for free-floating boxes, by name.
 */
using Quaratia.Legacy.Version3_1.DocumentModel;

namespace Quaratia.Legacy.Version3_1.Collections
{
	internal class ResizeBoxCollection : CollectionWithEvents
	{
		public ResizeBoxCollection()
		{

		}
    
		public int Add(ResizeBox val)
		{
			val.SetCollection(this);
			return List.Add(val);
		}


		public void Remove(ResizeBox val)
		{
			val.SetCollection(null);
			List.Remove(val);
		}

		public void Insert(int index, ResizeBox val)
		{
			val.SetCollection(this);
			List.Insert(index, val);
		}

		public bool Contains(ResizeBox val)
		{
			return List.Contains(val);
		}

		/// <summary>
		/// Copies each box against newDoc in the current order; the new collection starts with no
		/// event handlers attached.
		/// </summary>
		public ResizeBoxCollection DeepCopy( PersistableDocument newDoc )
		{
			ResizeBoxCollection targ = new ResizeBoxCollection();

			ResizeBox temp ;

			foreach( ResizeBox elem in this )
			{
				temp = elem.Copy( newDoc );
				temp.SetCollection(targ);

				targ.Add( temp );
			}
			return targ;
		}

		public ResizeBox this[ ResizeBoxPosition pos ]
		{
			get
			{
				// Only the first box at a position is returned, or null if there is none; free
				// boxes are looked up by name through the string indexer instead.
				if( pos == ResizeBoxPosition.Free )
					throw new System.InvalidOperationException("You can't get a free resize box with this operator");

				foreach( ResizeBox elem in this )
				{
					if( elem.Position == pos )
						return elem;
				}
				return null;
			}
		}

		public ResizeBox this[ string name ]
		{
			get
			{
				foreach( ResizeBox elem in this )
				{
					// Boxes at fixed positions are skipped even when their name matches.
					if( elem.Position == ResizeBoxPosition.Free
						&& elem.Name.Equals( name )
						)
						return elem;
				}
				return null;
			}
		}


		public ResizeBox this[int index] 
		{
			get {return List[index] as ResizeBox;}
		}
	}
}
