/*
 * Records a generator's configuration when the object is committed. It saves an empty "name"
 * scalar and two keyed dictionaries, each mapping a property name identifier to its name text. The
 * first dictionary comes from the document's diagram-object annotation field set and the second
 * from its page-fragment annotation field set. Two sorted lists collect each mapping before it is
 * written out.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Generators
{
	/// <summary>
	/// This class holds all of the configuation for a generator
	/// </summary>
	internal class GeneratorConfiguration : PersistableObject
	{
		#region Constructors
			public GeneratorConfiguration( PersistableDocument doc) : base( doc)
			{
			}
			public GeneratorConfiguration( PersistableDocument doc, Guid id) : base( doc, id)
			{
			}
		#endregion

		#region MISPLACED Variables

			/// <summary>
			/// Keyed by property name identifier; because the list is sorted, the entries are
			/// written in key order.
			/// </summary>
			private SortedList _AnnotationPropertyNameIdToNameText;
			private SortedList _NotesPropertyNameIdToNameText;
		#endregion

		#region Overrides
			public override string TypeName
			{
				get
				{
					return "Quaratia:GeneratorConfiguration";
				}
			}

			public override void CommitObjectData()
			{
				// Save the name
				AssociatedContext.SaveEntry( "name", new Scalar( "", AssociatedContext.DocumentContext));

				// Super Set Attributes

				// / -Annotations
				_AnnotationPropertyNameIdToNameText = new SortedList();
				// Both lists are rebuilt on every commit, so no mapping from an earlier commit
				// carries over.
				_NotesPropertyNameIdToNameText = new SortedList();
				foreach( PropertyName propertyName in this.ContainingDocument.DiagramObjectAnnotationFieldSet.PropertyKey.PropertyNames)
				{
					// Assigning through the indexer means a repeated identifier replaces the
					// earlier name instead of throwing.
					this._AnnotationPropertyNameIdToNameText[ propertyName.PropertyNameId] = propertyName.Name;
				}

				// / -Annotations
				KeyedDictionary annotationList = new KeyedDictionary( AssociatedContext.DocumentContext);
				
				this.AssociatedContext.SaveEntry( "annotation-property-name-id-to-name-text", annotationList);

				// for each item
				foreach( Guid key in _AnnotationPropertyNameIdToNameText.Keys)
				{
					// The identifier is saved in its string form as the key, and the name text is
					// wrapped in a Scalar.
					annotationList.SaveEntry( key.ToString(),
						new Scalar( this._AnnotationPropertyNameIdToNameText[ key].ToString(),
						AssociatedContext.DocumentContext));
				}

				foreach( PropertyName propertyName in this.ContainingDocument.PageFragmentAnnotationFieldSet.PropertyKey.PropertyNames)
				{
					this._NotesPropertyNameIdToNameText[ propertyName.PropertyNameId] = propertyName.Name;
				}

				// / -Annotations
				annotationList = new KeyedDictionary( AssociatedContext.DocumentContext);
				
				this.AssociatedContext.SaveEntry( "notes-property-name-id-to-name-text", annotationList);

				// for each item
				foreach( Guid key in _NotesPropertyNameIdToNameText.Keys)
				{
					// Same shape as the annotation entries, under the notes key.
					annotationList.SaveEntry( key.ToString(),
						new Scalar( this._NotesPropertyNameIdToNameText[ key].ToString(),
						AssociatedContext.DocumentContext));
				}
			}

			public override void LoadObjectData()
			{
			}
		#endregion
	}
}
