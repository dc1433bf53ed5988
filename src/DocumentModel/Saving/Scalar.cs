/*
 * Scalar wraps one typed value (double, float, int, string or Guid) for the persistence layer and
 * exposes it as its key; OrderedList keeps saveable entries in insertion order. Scalars are made
 * either from a typed value or from text plus a ScalarType, the latter parsing the text into the
 * matching type.
 */
using System;
namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	/// <summary>
	/// Summary description for Scalar.
	/// </summary>
	internal class Scalar : Keyable
	{
		private object _Value;
		private ScalarType _Type;
		
		public Scalar(ScalarType type, string val, DocumentPersistenceContext ctx) : base(ctx) 
		{
			_Type = type;
			// Numbers are parsed with the current culture's format, and an unknown ScalarType
			// throws InvalidOperationException; for example, (Integer, "3") stores a boxed int 3.
			switch(type)
			{
				case ScalarType.Double:
					_Value = Double.Parse(val);
					break;
				case ScalarType.Single:
					_Value = Single.Parse(val);
					break;
				case ScalarType.Integer:
					_Value = Int32.Parse(val);
					break;
				case ScalarType.String:
					_Value = val;
					break;
				case ScalarType.Guid:
					_Value = new Guid(val);
					break;
				default:
					throw new InvalidOperationException("Invalid Scalar Type used.");
			}
		}
		public Scalar(Object val, DocumentPersistenceContext ctx) : base(ctx)
		{
			// The type is taken from the runtime type of val; null matches no branch and throws,
			// as does any other type such as long.
			if(val is double)
			{
				_Type = ScalarType.Double;
			}
			else if(val is float)
			{
				_Type = ScalarType.Single;
			}
			else if(val is string)
			{
				if(val == null)
					val = "";
				_Type = ScalarType.String;
			}
			else if(val is int)
			{
				_Type = ScalarType.Integer;
			}
			else if(val is Guid)
			{
				_Type = ScalarType.Guid;
			}
			else
				throw new Exception(@"Unrecognized scalar type");
			_Value = val;
		}
		public Scalar(string val, DocumentPersistenceContext ctx) : base(ctx) 
		{
			_Type = ScalarType.String;
			// Null becomes an empty string, so Value is never null for a string scalar built by
			// this constructor.
			_Value = (val == null ? "" : val);
		}
		public Scalar(int val, DocumentPersistenceContext ctx) : base(ctx)
		{
			_Type = ScalarType.Integer;
			_Value = val;
		}
		public Scalar(float val, DocumentPersistenceContext ctx) : base(ctx)
		{
			_Type = ScalarType.Single;
			_Value = val;
		}
		public Scalar(double val, DocumentPersistenceContext ctx) : base(ctx)
		{
			_Type = ScalarType.Double;
			_Value = val;
		}
		public Scalar(Guid val, DocumentPersistenceContext ctx) : base(ctx)
		{
			_Type = ScalarType.Guid;
			_Value = val;
		}
		protected override object KeyValue
		{
			get { return this.Value; }
		}
		public object Value
		{
			get { return _Value; }
		}
		public ScalarType Type
		{
			get { return _Type; }
		}
	}
	internal class OrderedList : Saveable
	{
		System.Collections.ArrayList _internalList = new System.Collections.ArrayList();
		public OrderedList(DocumentPersistenceContext ctx) : base(ctx)
		{ }
		public void SaveEntry(Saveable s)
		{
			_internalList.Add(s);
		}
		public void RemoveAt(int i)
		{
			_internalList.RemoveAt(i);
		}
		public Saveable[] Entries
		{
			// Returns a new array on each call, so changes to it do not affect the list.
			get { return (Saveable[])_internalList.ToArray(typeof(Saveable)); }
		}
		public int Count
		{
			get
			{
				return _internalList.Count;
			}
		}
	}
}
