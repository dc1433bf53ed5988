/*
 * Holds a package object reference, a package name and a preview stream. CommitObjectData writes
 * these to the persistence context as an object reference, a scalar and binary data.
 * LoadObjectData restores none of them, so after loading the properties keep whatever values they
 * already had. MasterPackageInfo builds on this by calling both base methods before its own entry.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel {
	using System;
	using System.IO;

	internal class PackageInfo : PersistableObject {
		#region Private Fields
		
		private PersistableObject _Package;
		private string _PackageName;
		private Stream _Preview;
		
		#endregion

		#region Public Constructors

		public PackageInfo(PersistableDocument doc) : base(doc) {}
		public PackageInfo(PersistableDocument doc, Guid id) : base(doc, id) {}
		
		#endregion

		#region Public Properties

		public override string TypeName {
			get { return "Quaratia:PackageInfo"; }
		}

		public PersistableObject Package {
			get { return _Package; }
			set { _Package = value; }
		}

		public string PackageName {
			get { return _PackageName; }
			set { _PackageName = value; }
		}

		/// <summary>
		/// The preview for this object.
		/// </summary>
		public Stream Preview {
			get { return _Preview; }
			set { _Preview = value; }
		}
		
		#endregion

		#region Public Methods

		public override void LoadObjectData() {
			// Nothing to do here
		}

		public override void CommitObjectData() {
			// All three entries are written even when the values are null. The package is saved by
			// reference, not as embedded data.
			AssociatedContext.SaveEntry("package-id", new Saving.ObjectReference(_Package, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("package-name", new Saving.Scalar(_PackageName, AssociatedContext.DocumentContext));
			// The preview Stream is only wrapped here; BinaryData keeps the same reference without
			// reading it.
			AssociatedContext.SaveEntry("preview", new Saving.BinaryData(_Preview, AssociatedContext.DocumentContext));
		}		
		#endregion
	}
}
