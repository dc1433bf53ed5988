/*
 * Event arguments that carry one persistable object. The object is given to the constructor and
 * can only be read afterwards.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class AnnotationEventArgs : EventArgs
	{
		private PersistableObject _Object;

		public AnnotationEventArgs(PersistableObject c)
		{
			_Object = c;
		}

		public PersistableObject Object
		{
			get{return _Object;}
		}
	}
}
