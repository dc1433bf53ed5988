/*
 * Turns CollectionBase's before-and-after hooks into public events for clear, insert and remove,
 * passing the index and item for inserts and removes. CollectionBase calls OnInsert and OnRemove
 * before it changes the list, so an exception thrown by an Inserting or Removing handler cancels
 * the change. Replacing an item through List[index] raises none of these events, since OnSet is
 * not overridden.
 */
using System;
using System.Collections;

namespace Quaratia.Legacy.Version3_1.Collections
{
	internal class CollectionWithEvents : CollectionBase
	{
		public event EventHandler Clearing;
		public event EventHandler Cleared;
		public event CollectionChangedEventHandler Inserting;
		public event CollectionChangedEventHandler Inserted;
		public event CollectionChangedEventHandler Removing;
		public event CollectionChangedEventHandler Removed;

		protected override void OnClear()
		{
			if ( Clearing != null ) 
				Clearing(this, new EventArgs());
		}

		protected override void OnClearComplete()
		{
			if ( Cleared != null ) 
				Cleared(this, new EventArgs());
		}

		protected override void OnInsert(int index, object val)
		{
			if( Inserting != null ) 
				Inserting(this, new CollectionChangedEventArgs(index, val));
		}

		protected override void OnInsertComplete(int index, object val)
		{
			if( Inserted != null )
				Inserted(this, new CollectionChangedEventArgs(index, val));
		}

		protected override void OnRemove(int index, object val)
		{
			if( Removing != null ) 
				Removing(this, new CollectionChangedEventArgs(index, val));
		}
    
		protected override void OnRemoveComplete(int index, object val)
		{
			if( Removed != null )
				Removed(this, new CollectionChangedEventArgs(index, val));
		}
	}
}
