/*
 * Base for document edits. Commit, RollBack and Expire only raise the matching event. Subclasses
 * override them to do their work and then call the base, so listeners hear about the change after
 * it has been made.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
	internal abstract class DocumentEdit
	{
		public event EventHandler Committed;
		public event EventHandler RolledBack;
		public event EventHandler Expired;

		protected virtual void OnCommitted(EventArgs e)
		{
			if (Committed != null)
				Committed(this, e);
		}

		protected virtual void OnRolledBack(EventArgs e)
		{
			if (RolledBack != null)
				RolledBack(this, e);
		}

		protected virtual void OnExpired(EventArgs e)
		{
			if (Expired != null)
				Expired(this, e);
		}

		public virtual void Commit()
		{
			OnCommitted(EventArgs.Empty);
		}

		public virtual void RollBack()
		{
			OnRolledBack(EventArgs.Empty);
		}

		public virtual void Expire()
		{
			OnExpired(EventArgs.Empty);
		}
	}
}
