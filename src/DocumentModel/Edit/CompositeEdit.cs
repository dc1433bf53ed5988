using Quaratia.Legacy.Version3_1.DocumentModel;


namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
	/// <summary>
	/// Summary description for CompositeEdit.
	/// </summary>
	internal class CompositeEdit : DocumentEdit
	{
		private DocumentEdit[] _Edits;

		/// <summary>
		/// The array is cloned here and in the getter, so callers cannot change which edits the
		/// group holds.
		/// </summary>
		public CompositeEdit(DocumentEdit[] edits)
		{
			_Edits = (DocumentEdit[]) edits.Clone();
		}

		public DocumentEdit[] Edits
		{
			get
			{
				return (DocumentEdit[]) _Edits.Clone();
			}
		}

		public override void Commit()
		{
			// Children commit in array order, and the group's own Commit runs after them.
			foreach(DocumentEdit de in _Edits)
			{
				de.Commit();
			}
			base.Commit ();
		}

		public override void RollBack()
		{
			// Children roll back in the reverse of the Commit order, then the base runs.
			for(int i = _Edits.Length - 1; i >= 0; i--)
			{
				_Edits[i].RollBack();
			}
			base.RollBack ();
		}
	}
}
