using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Names the type-name key under which a persistable class is saved; the class's TypeName
	/// must equal it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal class QuaratiaSaveableAttribute : Attribute
	{
		private string _TypeName;

		public QuaratiaSaveableAttribute(string typeName)
		{
			_TypeName = typeName;
		}

		public string TypeName
		{
			get { return _TypeName; }
		}
	}
}
