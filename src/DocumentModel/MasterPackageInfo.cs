/*
 * Adds a MasterMode setting to PackageInfo and persists it as an integer Scalar under
 * "master-mode". Both CommitObjectData and LoadObjectData call the base method first and then
 * handle only this one entry.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel {
	using System;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

	internal class MasterPackageInfo : PackageInfo {

		#region Private Fields

		private MasterMode _MasterMode;

		#endregion
		
		#region Public Constructors

		public MasterPackageInfo(PersistableDocument doc) : base(doc) {}
		public MasterPackageInfo(PersistableDocument doc, Guid id) : base(doc, id) {}
		
		#endregion

		#region Public Properties

		public override string TypeName {
			get { return "Quaratia:MasterPackageInfo"; }
		}

		public MasterMode Mode {
			get { return _MasterMode; }
			set { _MasterMode = value; }
		}
		
		#endregion

		#region Public Methods

		public override void CommitObjectData() {
			base.CommitObjectData();

			// The enum is stored as its underlying int, so renumbering MasterMode members would
			// change what saved values mean.
			AssociatedContext.SaveEntry("master-mode",
				new Saving.Scalar((int)_MasterMode, AssociatedContext.DocumentContext));
		}


		public override void LoadObjectData() {
			base.LoadObjectData();

			// The stored value must be a boxed int, since unboxing to int fails for any other
			// type. The int is then cast to MasterMode without checking that the value is defined.
			_MasterMode = (MasterMode)(int)((Scalar)AssociatedContext.GetEntry("master-mode")).Value;
		}
		
		#endregion
	}
}
