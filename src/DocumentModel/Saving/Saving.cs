/*
 * Support code for persistence. ScalarTypeFunctions maps ScalarType values to and from their
 * names. Keyable gives saveable objects equality by key, and ObjectReference points at another
 * persisted object through its Guid. The key of an ObjectReference is the stored Guid, so two
 * references to the same object are equal and hash the same, whatever their reference type.
 * Resolving a reference goes through the document context, which may remap the id through a table
 * of new ids.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving {

	internal class ScalarTypeFunctions {
		private ScalarTypeFunctions() {}

		/// <summary>
		/// Each name is the enum member's own name, and GetScalarType is the inverse:
		/// GetScalarType(GetString(ScalarType.Double)) returns Double. Any value not listed throws.
		/// </summary>
		public static string GetString(ScalarType s) {
			switch(s) {
				case ScalarType.String:
					return "String";
				case ScalarType.Integer:
					return "Integer";
				case ScalarType.Single:
					return "Single";
				case ScalarType.Double:
					return "Double";
				case ScalarType.Guid:
					return "Guid";
				default:
					break;
			}
			throw new Exception("Invalid enum value.");
		}

		/// <summary>
		/// Matching is case-sensitive, so "string" throws instead of mapping to String.
		/// </summary>
		public static ScalarType GetScalarType(string s) {
			switch (s) {
				case "String":
					return ScalarType.String;
				case "Integer":
					return ScalarType.Integer;
				case "Single":
					return ScalarType.Single;
				case "Double":
					return ScalarType.Double;
				case "Guid":
					return ScalarType.Guid;
				default:
					break;
			}
			throw new Exception("Invalid enum value.");
		}
	}

	// Saveable which can be persisted and whose identity can be determined using a key
	internal abstract class Keyable : Saveable {
		public Keyable(DocumentPersistenceContext ctx) : base(ctx) {}

		/// <summary>
		/// The concrete type is ignored: any two Keyable objects with equal keys compare equal. A
		/// null or non-Keyable argument gives false.
		/// </summary>
		public override bool Equals(object o) {
			Keyable k = o as Keyable;
			if (k == null)
				return false;
			return k.KeyValue.Equals(KeyValue);
		}

		public override int GetHashCode() {
			return KeyValue.GetHashCode();
		}

		protected abstract object KeyValue {
			get;
		}
	}

	internal class ObjectReference : Keyable {
		private Guid _ReferredObjectId;

		private ObjectReferenceType _Type;

		/// <summary>
		/// A null object is stored as Guid.Empty, which IsNull treats as no reference. The type
		/// defaults to Strong.
		/// </summary>
		public ObjectReference(PersistableObject uio, DocumentPersistenceContext ctx) : this(ObjectReferenceType.Strong, ctx) {
			_ReferredObjectId = (uio != null) ? uio.UniqueIdentifier : Guid.Empty;
		}

		public ObjectReference(PersistableObject uio, ObjectReferenceType type, DocumentPersistenceContext ctx) : this(type, ctx) {
			_ReferredObjectId = (uio != null) ? uio.UniqueIdentifier : Guid.Empty;
		}

		public ObjectReference(Guid objId, ObjectReferenceType type, DocumentPersistenceContext ctx) : this(type, ctx) {
			_ReferredObjectId = objId;
		}

		public ObjectReference(Guid objId, DocumentPersistenceContext ctx) : this(ObjectReferenceType.Strong, ctx) {
			_ReferredObjectId = objId;
		}

		private ObjectReference(ObjectReferenceType refType, DocumentPersistenceContext ctx) : base(ctx) {
			_Type = refType;
		}

		protected override object KeyValue {
			get { return _ReferredObjectId; }
		}

		public ObjectReferenceType Type {
			get { return _Type; }
		}

		public PersistableObject ReferredObject {
			get { return (IsNull) ? null : PersistableObject.GetObject(DocumentContext.Document, ReferredObjectId); }
		}

		/// <summary>
		/// When ResetIds is set, the stored id is looked up in NewIdTable and the mapped id is
		/// returned. Equality and IsNull still use the stored id.
		/// </summary>
		public Guid ReferredObjectId {
			get { return (DocumentContext.ResetIds) ? (Guid)DocumentContext.NewIdTable[_ReferredObjectId]
					: _ReferredObjectId; }
		}

		public bool IsNull {
			get { return _ReferredObjectId == Guid.Empty; }
		}
	}
}
