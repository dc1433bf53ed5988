/*
 * Saves and loads a set of annotation field views together with a document property key, using the
 * document's saving context. A new set builds its key from the string "Quaratia:PageFragment",
 * while the id constructor leaves the key for LoadObjectData to read. CommitObjectData writes a
 * name scalar, a reference to the key and an ordered list of view references. LoadObjectData reads
 * them back and, when a "property-keys" dictionary is present, copies it into the hash that
 * SetPropertyKeyHash can replace.
 */
#region Using directives

using System;
using System.Collections;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class AnnotationFieldSet : PersistableObject
	{
		public AnnotationFieldSet( PersistableDocument doc ) :
			base( doc )
		{
			_PropertyKey = new DocumentPropertyKey( doc, "Quaratia:PageFragment" );
		}

		public AnnotationFieldSet( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
		}

		/// <summary>
		/// Replaces the table that LoadObjectData fills, so entries loaded after this call go into
		/// the caller's table.
		/// </summary>
		public void SetPropertyKeyHash( Hashtable propertyKeyHash )
		{
			_PropertyKeyHash = propertyKeyHash;
		}

		public DocumentPropertyKey PropertyKey
		{
			get
			{
				return _PropertyKey;
			}
			set
			{
				_PropertyKey = value;
			}
		}

		public void AddView( AnnotationFieldView view )
		{
			_AnnotationFieldViews.Add( view );
		}

		public override string TypeName
		{
		    get
		    {
		        return "Quaratia:AnnotationFieldSet";
		    }
		}
		public override void CommitObjectData()
		{
			// The name is always written as an empty scalar, and LoadObjectData does not read it
			// back.
			AssociatedContext.SaveEntry( "name", new Scalar( "", AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "property-key", new ObjectReference( _PropertyKey, AssociatedContext.DocumentContext ) );

			// Views are written in the order they were added, and LoadObjectData restores them in
			// that list order.
			OrderedList views = new OrderedList( AssociatedContext.DocumentContext );
			AssociatedContext.SaveEntry( "annotation-field-views", views );

			foreach ( AnnotationFieldView view in _AnnotationFieldViews )
			{
				views.SaveEntry( new ObjectReference( view, AssociatedContext.DocumentContext ) );
			}
		}

		/// <summary>
		/// Reads the property key and the views that CommitObjectData writes, and fills the hash
		/// from the string keys of a "property-keys" entry where there is one.
		/// </summary>
		public override void LoadObjectData()
		{
			_PropertyKey = (DocumentPropertyKey)((ObjectReference)AssociatedContext.GetEntry( "property-key" )).ReferredObject;
			foreach ( ObjectReference view in ((OrderedList)AssociatedContext.GetEntry( "annotation-field-views" )).Entries )
			{
				_AnnotationFieldViews.Add( view.ReferredObject );
			}

			KeyedDictionary propertyKeys = (KeyedDictionary)AssociatedContext.GetEntry( "property-keys" );

			String propertyString;
			ObjectReference reference;
			// When there is no "property-keys" entry, the loop runs over an empty array and does
			// not touch the null dictionary.
			foreach ( Keyable key in (propertyKeys == null) ? new Keyable[0] : propertyKeys.Keys )
			{
				propertyString = (string)((Scalar)key).Value;
				reference = propertyKeys.GetEntry( key ) as ObjectReference;
				_PropertyKeyHash[ propertyString ] = reference.ReferredObject;
			}
		}

		private DocumentPropertyKey _PropertyKey;
		private Hashtable _PropertyKeyHash = new Hashtable();

		private ArrayList _AnnotationFieldViews = new ArrayList();
	}
}
