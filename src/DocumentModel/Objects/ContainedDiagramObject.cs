/*
 * An abstract rectangular diagram object that can sit inside another diagram object. The container
 * starts as null and is only readable from outside; subclasses announce a change through
 * OnContainerChanged.
 */
using System;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal abstract class ContainedDiagramObject : RectangularDiagramObject
	{
		/// <summary>
		///		The container of this ContainedDiagramObject.
		/// </summary>
		private DiagramObject _Container = null;
		/// <summary>
		///		Raised when the Container property is changed.
		/// </summary>
		public event EventHandler ContainerChanged;
		protected void OnContainerChanged( EventArgs e)
		{
			// The null check skips raising the event when nothing is subscribed.
			if( ContainerChanged != null) ContainerChanged(this, e);
		}
		
		public DiagramObject Container { get { return _Container; } }
		
		#region Constructors
			public ContainedDiagramObject(PersistableDocument doc) : base( doc){}
			public ContainedDiagramObject(PersistableDocument doc, Guid id) : base ( doc, id ){}
		#endregion

	}
}
