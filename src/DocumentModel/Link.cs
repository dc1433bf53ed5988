/*
 * Links one persistable object to an ordered list of Target objects and raises FirstTargetChanged
 * whenever the target at index 0 may have changed or its text changes. Every target that is added,
 * copied or loaded gets its TextChanged event wired to Target_TextChanged, which checks whether
 * the sender is the first target. AddTarget, RemoveTarget and MoveTarget keep the list and the
 * event in step. Copy and the persistence methods rebuild the list, either in a new document or
 * from saved references.
 */
#region Using directives

using System;
using System.Collections;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class Link : PersistableObject
	{
		protected void OnFirstTargetChanged( EventArgs e )
		{
			if ( FirstTargetChanged != null )
			{
				FirstTargetChanged( this, e );
			}
		}

		public Link( PersistableDocument doc, PersistableObject linkingObject ) :
			base( doc )
		{
			_LinkingObject = linkingObject;
			_TargetArray = new ArrayList();
		}

		public Link( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
			_TargetArray = new ArrayList();
		}

		public Link Copy( PersistableDocument newDoc, PersistableObject linkingObject )
		{
			// After the base copy, the target list is replaced with a new list of copied targets,
			// and each copy is hooked to the new link's handler rather than this one.
			Link returnVal = ( CopyToDocument( newDoc ) ) as Link;
			returnVal._LinkingObject = linkingObject;

			returnVal._TargetArray = new ArrayList();

			Target newTarget;
			foreach ( Target currentTarget in _TargetArray )
			{
				newTarget = currentTarget.Copy( newDoc );
				returnVal._TargetArray.Add( newTarget );
				newTarget.TextChanged += new EventHandler( returnVal.Target_TextChanged );
			}

			return returnVal;
		}

		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry( "linking-object",
				new ObjectReference( _LinkingObject, AssociatedContext.DocumentContext ) );

			OrderedList targets = new OrderedList( AssociatedContext.DocumentContext );
			AssociatedContext.SaveEntry( "targets", targets );

			foreach ( Target target in _TargetArray )
			{
				targets.SaveEntry( new ObjectReference( target, AssociatedContext.DocumentContext ) );
			}
		}

		public override void LoadObjectData()
		{
			_LinkingObject = ( (ObjectReference)AssociatedContext.GetEntry( "linking-object" ) ).ReferredObject;

			OrderedList targets = (OrderedList)AssociatedContext.GetEntry( "targets" );
			Target target;
			foreach ( Saveable entry in targets.Entries )
			{
				ObjectReference reference = (ObjectReference)entry;
				target = (Target)reference.ReferredObject;
				_TargetArray.Add( target );
				// Hooking each loaded target lets edits to the first target's text raise
				// FirstTargetChanged.
				target.TextChanged += new EventHandler( Target_TextChanged );
			}
			
		}

		public override String TypeName
		{
			get
			{
				return "Quaratia:Link";
			}
		}

		public PersistableObject LinkingObject 
		{
			get
			{
				return _LinkingObject;
			}
		}

		/// <summary>
		/// ToArray builds a new array on each call, so changing the returned array does not alter
		/// the link's list.
		/// </summary>
		public Target[] Targets
		{
			get
			{
				return (Target[])_TargetArray.ToArray( typeof( Target ) );
			}
		}
		
		public Target AddTarget()
		{
			Target returnVal = new Target( ContainingDocument );
			_TargetArray.Add( returnVal );
			returnVal.TextChanged += new EventHandler( Target_TextChanged );
			// Only a target added to an empty list becomes the new first target.
			if ( _TargetArray.Count == 1 )
			{
				OnFirstTargetChanged( EventArgs.Empty );
			}
			return returnVal;
		}

		public void RemoveTarget( Target target )
		{
			bool firstChanged = false;
			// The check runs before the removal, because once the target is removed index 0 holds
			// the next target. The list must not be empty.
			if ( _TargetArray[ 0 ].Equals( target ) )
			{
				firstChanged = true;
			}
			_TargetArray.Remove( target );
			if ( firstChanged )
			{
				OnFirstTargetChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Moves a target by delta places, where index + delta counts positions in the list after
		/// the removal. For example, moving index 1 by -1 puts that target first and raises the
		/// event. Both positions must be in range.
		/// </summary>
		public void MoveTarget( int index, int delta )
		{
			Target target = (Target)_TargetArray[ index ];
			_TargetArray.RemoveAt( index );
			_TargetArray.Insert( index + delta, target );

			if ( index == 0 || ( index + delta) == 0 )
			{
				OnFirstTargetChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Text changes matter here only for the first target, because that is what
		/// FirstTargetChanged reports.
		/// </summary>
		private void Target_TextChanged( Object sender, EventArgs e )
		{
			Target target = (Target)sender;
			if ( _TargetArray[ 0 ].Equals( target ) )
			{
				OnFirstTargetChanged( EventArgs.Empty );
			}
		}

		public event EventHandler FirstTargetChanged;

		private PersistableObject _LinkingObject;

		private ArrayList _TargetArray;
	}
}
